/*
 * A piece of evidence the player can hover over and examine once, carrying the knowledge entries
 * it reveals. Awake runs Init, which copies the data out of each KnowledgeDataContainer, hands
 * itself to each EvidenceExamineTrigger and clears highlights. Hovering lights its own outline and
 * each trigger's outline while the object is visible. OnExamine hides the shell objects, marks the
 * evidence used and can deactivate the whole object; after that, SetParticleObjectVisiblity has no
 * effect. GetSelectableData builds a localization term from the level and object names.
 */
using System.Collections.Generic;
using UnityEngine;
using cakeslice;

public class EvidenceController : MonoBehaviour, ISelectable, IExaminable {

	public List<KnowledgeDataContainer> knowledgeDataContainers = new List<KnowledgeDataContainer>();
    public List<EvidenceExamineTrigger> examineTriggers = new List<EvidenceExamineTrigger>();
    /// <summary>
    /// Rebuilt by Init from the containers; GetKnowledgeData returns this same list rather than a
    /// new one.
    /// </summary>
    private List<KnowledgeData> knowledgeList = new List<KnowledgeData>();

    public string displayName;

    [SerializeField] protected bool deactivateGameObjectOnExamine;

    public string sanctumRoomID;
    [HideInInspector] public bool sanctumRoomUnlocked;
    [HideInInspector] public bool sanctumRingShattered;
    public float sanctumRings;

    public GameObject[] shellObjects;

    public Outline outlineRenderer;

    public Vector3 interactionOffset;

    bool alreadyUsed;

    RecordableObjectController recordableObjectController;
    BaseActor actor;

    public bool SelectionAvailable
    {
        get; set;
    }

	public bool SelectionHeld
	{
		get; set;
	}

    public string ID
    {
        get { return name; }
    }

	void Awake()
    {
        Init();
    }

    public void Init()
    {
        outlineRenderer = GetComponentInChildren<Outline>();
        recordableObjectController = GetComponent<RecordableObjectController>();
        actor = GetComponent<BaseActor>();

        SelectionAvailable = true;

        knowledgeList.Clear();
        for (int i = 0; i < knowledgeDataContainers.Count; i++)
        {
            knowledgeList.Add(knowledgeDataContainers[i].data);
        }

        for (int i = 0; i < examineTriggers.Count; i++)
        {
            examineTriggers[i].Init(this);
        }
        
        OnHoverExit();
    }

    protected bool isVisible
    {
        // An actor's flag takes precedence over a recordable controller's; with neither component,
        // the evidence counts as visible.
        get {
            if (actor != null)
            {
                return !actor.invisible;
            }
            else if (recordableObjectController != null)
            {
                return !recordableObjectController.invisible;
            }
            return true;
        }
    }

    public void SetParticleObjectVisiblity(bool val)
    {
        // Once examined, the shell objects stay hidden whatever value is passed.
        if (alreadyUsed)
        {
            return;
        }
        if (shellObjects != null)
        {
            for (int i = 0; i < shellObjects.Length; i++)
            {
                shellObjects[i].SetActive(val);
            }
        }
    }
    public void OnExamine()
    {
        if(alreadyUsed)
        {
            return;
        }
        if (shellObjects != null)
        {
            for (int i = 0; i < shellObjects.Length; i++)
            {
                shellObjects[i].SetActive(false);
            }
        }

        alreadyUsed = true;

        if (deactivateGameObjectOnExamine)
        {
            gameObject.SetActive(false);
        }
    }

    public bool IsExamined()
    {
        return alreadyUsed;
    }
	public void OnHoverEnter()
    {
        if (!SelectionAvailable) { return; }
        // Invisible evidence gets no highlight, even when selection is available.
        if (isVisible)
        {
            

            if (outlineRenderer)
            {
                outlineRenderer.enabled = true;
                outlineRenderer.eraseRenderer = false;
            }

            for (int i = 0; i < examineTriggers.Count; i++)
            {
                if (examineTriggers[i])
                {
                    examineTriggers[i].Highlight();
                }
            }
        }
    }

	public void OnHoverExit()
    {
        if (isVisible)
        {
            if (outlineRenderer != null)
            {
                outlineRenderer.enabled = false;
                outlineRenderer.eraseRenderer = true;
            }
            
            for (int i = 0; i < examineTriggers.Count; i++)
            {
                examineTriggers[i].Unhighlight();
            }
        }
    }

    public void OnSelect(InteractionType type)
    {
    }

    public void OnRelease()
    {
    }

    public SelectableData GetSelectableData()
    {
        SelectableData data = new SelectableData();
        data.id = name;
        // For level "L1" and object "Cup" the term is "L1/EVIDENCE_NAME_Cup"; if that has no
        // translation, "L1/KNOWLEDGE_NAME_Cup" is used instead.
        data.termID = GameManager.CurrentLevelName + "/EVIDENCE_NAME_" + name;
        if (string.IsNullOrEmpty(I2.Loc.LocalizationManager.GetTranslation(data.termID)))
        {
            data.termID = GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + name;
        }
        data.displayName = displayName;
        data.actionMask = ActionType.Examine;
        data.alreadyUsed = alreadyUsed;
        return data;
    }

    public List<KnowledgeData> GetKnowledgeData()
    {
        return knowledgeList;
    }

    public List<string> GetKnowledgeIDs()
    {
        // A new list on each call, with IDs in the same order as the knowledge list.
        List<string> idList = new List<string>();
        for (int i = 0; i < knowledgeList.Count; i++)
        {
            idList.Add(knowledgeList[i].id);
        }
        return idList;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // The offset is added in world space, so the sphere does not turn with the object.
        Gizmos.DrawWireSphere(interactionOffset + transform.position, 0.1f);
    }
}
