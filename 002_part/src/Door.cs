/*
 * An interactive door that opens when used or when something enters its trigger, provided it is
 * unlocked. Init caches the animator, NavMeshObstacle, collider, renderer and outline, and sets
 * obstacle carving from the lock state. Open and Close drive the animator's "Open" bool, toggle
 * the obstacle and tell the room controller whether to block input. Open also raises the open
 * event and plays the linked scripted bridge animation. Changing the lock updates carving and
 * swaps between the locked and unlocked materials.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using cakeslice;

public class Door : MonoBehaviour, ISelectable {

    protected Animator animator;
    protected NavMeshObstacle obstacle;
    protected Renderer rend;
    protected Outline outlineRenderer;
    protected Collider col;
    protected RoomController roomController;

    public BridgeScriptedAnimation bsa;

    /// <summary>
    /// Only Unlock and ToggleDoorLock change this after load; Open and Close never touch it.
    /// </summary>
    [SerializeField] private bool locked;
    public UnityEngine.Events.UnityEvent open;

    [SerializeField] protected Material lockedMaterial;
    [SerializeField] protected Material unlockedMaterial;

    public bool Locked
    {
        get { return locked; }
    }
    public bool SelectionAvailable
    {
        get; set;
    }

	public bool SelectionHeld
	{
		get; set;
	}

	public void Init(RoomController rc)
    {
        roomController = rc;
        animator = GetComponent<Animator>();
        obstacle = GetComponent<NavMeshObstacle>();
        col = GetComponentInChildren<Collider>();
        rend = GetComponentInChildren<Renderer>();
        outlineRenderer = GetComponentInChildren<Outline>();

        SelectionAvailable = true;
        UpdateObstacle();
        if (bsa) bsa.Initialize();
    }

	public void OnHoverEnter()
    {
        // The outline appears only while selection is available; OnHoverExit clears it either way.
        if (!SelectionAvailable) { return; }

        if (outlineRenderer)
        {
            outlineRenderer.enabled = true;
            outlineRenderer.eraseRenderer = false;
        }
    }

	public void OnHoverExit()
    {
        if (outlineRenderer)
        {
            outlineRenderer.enabled = false;
            outlineRenderer.eraseRenderer = true;
        }
    }

    public void OnSelect(InteractionType type)
    {
    }

    public void OnRelease()
    {
    }

    public void OnUse()
    {
        if (!locked)
        {
            Open();
        }
    }

    public SelectableData GetSelectableData()
    {
        SelectableData data = new SelectableData();
        data.id = name;

        // The action offered depends only on the lock: Open when unlocked, Locked otherwise.
        if (!locked)
        {
            data.actionMask = ActionType.Open;
        }
        else
        {
            data.actionMask = ActionType.Locked;
        }

        return data;
    }

    void Open()
    {
        // The event and the bridge animation fire on every Open, including repeated trigger enters
        // while already open.
        open.Invoke();
        if (animator)
        {
            animator.SetBool("Open", true);
        }

        // Disabling the obstacle lets navmesh agents pass through the open doorway.
        if (obstacle)
        {
            obstacle.enabled = false;
        }
        if (roomController)
        {
            // False when opening and true again in Close.
            roomController.UpdateInputBlockerState(false);
        }
        
        if (bsa) bsa.Play();
    }

    void Close()
    {
        if (animator)
        {
            animator.SetBool("Open", false);
        }
        if (obstacle)
        {
            obstacle.enabled = true;
        }
        if (roomController)
        {
            roomController.UpdateInputBlockerState(true);
        }
    }

    public void OnEnter(GameObject go)
    {
        if (!locked)
        {
            Open();
        }
    }

    public void OnExit(GameObject go)
    {
        // Only an unlocked door closes, so a door locked while open stays open.
        if (!locked)
        {
            Close();
        }
    }

    public void Unlock()
    {
        locked = false;
        UpdateObstacle();
        UpdateMaterial();
    }

    /// <summary>
    /// Only ever opens an unlocked door; it never closes one.
    /// </summary>
    public void UpdateOpenState()
    {
        if (!locked)
        {
            Open();
        }
    }

    public void ToggleDoorLock()
    {
        locked = !locked;
        UpdateObstacle();
        UpdateMaterial();
    }

    void UpdateMaterial()
    {
        if (rend)
        {
            rend.material = locked ? lockedMaterial : unlockedMaterial;
        }
    }

    void UpdateObstacle()
    {
        if (obstacle)
        {
            // Carving follows the lock flag only, so a locked door cuts the navmesh and an
            // unlocked one does not.
            obstacle.carving = locked;
        }
    }
}
