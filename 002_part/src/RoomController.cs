/*
 * Tracks which actors are inside a room, based on its RoomTrigger volumes. When a player or an
 * actor on a primary schedule is inside, the roof and wall segments are hidden, and when none is,
 * they are shown again. LateUpdate calls UpdateRoom every frame once SelfInitialize has run. The
 * class also handles the entrance door and an input blocker that are tied to an unlock ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomController : MonoBehaviour
{
    public List<RoomTrigger> roomTriggers = new List<RoomTrigger>();

    [SerializeField]
    private List<WallSegmentController> wallSegments = new List<WallSegmentController>();

    [SerializeField]
    private Door entranceDoor;
    [SerializeField]
    private string entranceUnlockID;
    [SerializeField]
    private RoofController roof;
    [SerializeField]
    private GameObject inputBlocker;

    protected bool init = false;

    /// <summary>
    /// These are the actors currently counted as inside. An actor is added on its first trigger
    /// entry and removed only when no trigger still lists its GameObject.
    /// </summary>
    private readonly List<BaseActor> characters = new List<BaseActor>();
    /// <summary>
    /// This is set when UpdateRoom changes fadeType, so the next LateUpdate applies the roof fade a
    /// second time.
    /// </summary>
    private bool processFade = false;
    private FadeType fadeType;

    public bool CharacterEntered { get; private set; } = false;
    public bool RoomUnlocked { get; protected set; } = false;

    /// <summary>
    /// Plain initialization leaves the room unlocked, while the overload that takes a level
    /// controller leaves it locked until UpdateEntranceUnlockState matches the unlock ID.
    /// </summary>
    public void Initialize()
    {
        SelfInitialize();
        RoomUnlocked = true;
    }
    public void Initialize(SanctumLevelController slc)
    {
        SelfInitialize();
        RoomUnlocked = false;
    }

    private void SelfInitialize()
    {
        if (init)
            return;
        

        for (int i = 0; i < wallSegments.Count; i++)
        {
            wallSegments[i].AssignRoom(this);
        }

        if (entranceDoor)
            entranceDoor.Init(this);

        if (roof)
        {
            roof.Initialize();
            // The room starts in the hidden-roof state. With nobody inside, the first UpdateRoom
            // then switches to Out and shows the roof and walls.
            fadeType = FadeType.In;
            roof.Fade(FadeType.In);
        }
        init = true;
    }


    public void OnEnter(GameObject _go)
    {
        // GetComponent may return null for objects without a BaseActor.
        var ba = _go.GetComponent<BaseActor>();

        if (!characters.Contains(ba))
        {
            characters.Add(ba);
        }
    }

    public void OnExit(GameObject _go)
    {
        var ba = _go.GetComponent<BaseActor>();

        if (characters.Contains(ba))
        {
            // do not remove if trigger layer is still occupied
            for (int i = 0; i < roomTriggers.Count; i++)
            {
                if (roomTriggers[i].enteredObjects.Contains(_go))
                    return;
            }

            characters.Remove(ba);
        }
    }

    private void LateUpdate()
    {
        if (!init)
            return;

        if (processFade)
        {
            if (roof)
                roof.Fade(fadeType);

            processFade = false;
        }

        UpdateRoom();
    }

    public void UpdateRoom()
    {
        // Work is done only when the state changes. Example: the player enters, CharacterEntered
        // becomes true, and fadeType changes from Out to In, which hides the roof and the walls
        // once. Later frames with the player still inside do nothing.
        CharacterEntered = IsPrimaryCharacterInside();

        if (CharacterEntered)
        {
            if (fadeType != FadeType.In)
            {
                processFade = true;
                fadeType = FadeType.In;

                if (roof)
                    roof.Fade(FadeType.In);

                UpdateWalls(CharacterEntered);
            }
        }
        else
        {
            if (fadeType != FadeType.Out)
            {
                processFade = true;
                fadeType = FadeType.Out;

                if (roof)
                    roof.Fade(FadeType.Out);

                UpdateWalls(CharacterEntered);
            }
        }
    }

    private bool IsPrimaryCharacterInside()
    {
        if (characters.Count == 0)
            return false;

        for (int i = 0; i < characters.Count; i++)
        {
            // Inactive actors are skipped, so disabling a character counts as it leaving.
            if (characters[i].gameObject.activeSelf)
            {
                if (characters[i].IsPlayer)
                    return true;

                if (characters[i].scheduleController.isPrimarySchedule)
                    return true;
            }
        }

        return false;
    }

    private void UpdateWalls(bool hide)
    {
        for (int i = 0; i < wallSegments.Count; i++)
        {
            if (hide)
            {
                wallSegments[i].Hide();
            }
            else
            {
                wallSegments[i].Show();
            }
        }
    }

    public bool UpdateEntranceUnlockState(string id)
    {
        // A non-matching ID leaves the state unchanged but still returns the current unlock state.
        // A room that is already unlocked returns true.
        if (id == entranceUnlockID)
        {
            RoomUnlocked = true;

            if (entranceDoor != null)
            {
                entranceDoor.Unlock();
            }

            if (inputBlocker)
                UpdateInputBlockerState(false);
        }
        return RoomUnlocked;
    }
    public void UpdateEntranceOpenState()
    {
        if (entranceDoor != null)
        {
            entranceDoor.UpdateOpenState();
        }
    }

    public void UpdateInputBlockerState(bool active)
    {
        if (inputBlocker)
            inputBlocker.gameObject.SetActive(active);
    }
}
