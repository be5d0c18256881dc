using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's hub, on the object tagged "LevelController". It finds the level's actors, objects,
/// sections, triggers and time-based components and initialises them, answers lookups about them,
/// and saves and loads the player's and the actors' state.
/// </summary>
public class LevelController : MonoBehaviour
{
    public LevelData ld = new LevelData();

    /// <summary>
    /// The world clock at the time line's start and end, as hour and minute; the schedule panel's
    /// marker interval in minutes, its width and its zoom bounds.
    /// </summary>
    public Vector2Int startTime;
    public Vector2Int endTime;
    public int timeMarkerInterval = 5;
    public float timelineWidth;
    public float minZoom = 1f;
    public float maxZoom = 1f;

    public DaemonActor daemonActor;
    /// <summary>
    /// Set in a level that opens straight on this actor's exorcism.
    /// </summary>
    public RecordableActor autoExorcismActor;
    // The sanctum's rooms, opened by the witnesses' unlocked evidence; none in most levels
    public SanctumLevelController sanctum;

    [SerializeField] private Camera levelCamera;
    [SerializeField] private List<LevelSectionController> sections = new List<LevelSectionController>();
    // The level's knowledge that no evidence or actor holds, such as its daemons
    [SerializeField] private List<KnowledgeDataContainer> knowledgeDataContainers = new List<KnowledgeDataContainer>();

    [HideInInspector] public List<EvidenceController> evidenceControllers = new List<EvidenceController>();

    public AudioController AudioController { get; private set; }
    /// <summary>
    /// The 3-D models that act out the dialogue's lines, in a level that has them.
    /// </summary>
    public DialogueModelController DialogueModels { get; private set; }

    private GameManager gm;
    private PlayerActor player;
    private List<BaseActor> actors = new List<BaseActor>();
    private List<RecordableActor> aiActors = new List<RecordableActor>();
    private List<RecordableObjectController> recordableObjects = new List<RecordableObjectController>();
    private List<ActorAttachmentController> attachmentControllers = new List<ActorAttachmentController>();

    public void Initialize(GameManager gm, InputController inputController, UIManager um, RecordingController rc,
                           AudioListenerController alc, KnowledgeController kc, AudioController ac)
    {
        this.gm = gm;
        AudioController = ac;

        // The lists are filled before anything is initialised: the actors' schedule controllers ask
        // for the AI actors, and the footprint controllers add their evidence.
        actors = new List<BaseActor>(FindObjectsOfType<BaseActor>());
        player = actors.Find(a => a is PlayerActor) as PlayerActor;
        aiActors = new List<RecordableActor>(FindObjectsOfType<RecordableActor>());
        recordableObjects = new List<RecordableObjectController>(FindObjectsOfType<RecordableObjectController>());
        evidenceControllers = new List<EvidenceController>(FindObjectsOfType<EvidenceController>());
        attachmentControllers = new List<ActorAttachmentController>(FindObjectsOfType<ActorAttachmentController>());

        // The world-space labels outlive the level, so the previous level's are removed.
        MapLabelPanel mapLabels = um.GetPanel(PanelGroupType.WorldSpace, "maplabel") as MapLabelPanel;
        if (mapLabels) mapLabels.ClearLabels();

        for (int i = 0; i < sections.Count; i++)
        {
            sections[i].Initialize(this);
        }
        if (sanctum) sanctum.Initialize(gm.sceneController);
        DialogueModels = FindObjectOfType<DialogueModelController>();
        if (DialogueModels) DialogueModels.Initialize();

        BridgeController[] bridges = FindObjectsOfType<BridgeController>();
        for (int i = 0; i < bridges.Length; i++)
        {
            bridges[i].Initialize(bridges[i].GetComponentInParent<RoomController>());
        }

        PlayerController pc = gm.playerController;
        for (int i = 0; i < actors.Count; i++)
        {
            RecordableActor ra = actors[i] as RecordableActor;
            if (ra) ra.Initialize(this, player, pc, um, kc, gm.dialogueController, gm.interrogationController, gm.settingsController, rc, GameManager.Mode);
            else actors[i].Initialize(this, pc, um, kc, gm.dialogueController, gm.interrogationController, gm.settingsController);
        }

        // Once every actor has its schedules, each takes its recorded schedules, snapshots and
        // paths: the alibi is built from them in gameplay, so all the witnesses must be ready.
        for (int i = 0; i < aiActors.Count; i++)
        {
            RecordableActor ra = aiActors[i];
            if (!ra.scheduleController || !ra.time) continue;
            if (ra.waypointController) ra.SetWaypointDataList(ra.scheduleController.waypointsList);
            ra.SetScheduleAndSnapshotsList(ra.GetScheduleDataList(), ra.time.snapshotDataList);
            if (ra.simpleAnimation) ra.StartDelayedObjectToggle();
        }

        for (int i = 0; i < recordableObjects.Count; i++)
        {
            recordableObjects[i].Initialize(this);
        }
        // Props not held by a recordable object; the others are already initialised.
        AttachableObject[] attachables = FindObjectsOfType<AttachableObject>();
        for (int i = 0; i < attachables.Length; i++)
        {
            attachables[i].Initialize(this);
        }

        WaypointController[] waypointControllers = FindObjectsOfType<WaypointController>();
        for (int i = 0; i < waypointControllers.Length; i++)
        {
            waypointControllers[i].Initialize(gm, um, pc, rc, waypointControllers[i].colour);
        }

        LevelEventTrigger[] triggers = FindObjectsOfType<LevelEventTrigger>();
        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].Initialize(gm.dialogueController);
        }

        if (alc && player) alc.SetAudioListenerParent(player.transform);
    }

    /// <summary>
    /// Runs once the time line and the audio controller are initialised: the time-based components
    /// start following the time line (the audio controller has already started its own), and the
    /// actors take the time line's state.
    /// </summary>
    public void LevelStartInitialization(AudioController ac)
    {
        TimeBasedComponent[] timeBased = FindObjectsOfType<TimeBasedComponent>();
        for (int i = 0; i < timeBased.Length; i++)
        {
            if (Array.IndexOf(ac.timeBasedComponents, timeBased[i]) < 0) timeBased[i].Initialize(gm);
        }
        TimelineBasedComponent[] timelineBased = FindObjectsOfType<TimelineBasedComponent>();
        for (int i = 0; i < timelineBased.Length; i++)
        {
            timelineBased[i].Initialize(gm);
        }

        for (int i = 0; i < aiActors.Count; i++)
        {
            if (aiActors[i].time && aiActors[i].agent) aiActors[i].UpdateTemporalState();
        }
    }

    /// <summary>
    /// After the introduction: a level set up for an exorcism starts it, any other level opens on
    /// its intro event unless its progress was saved before.
    /// </summary>
    public void TriggerLevelStartEvents(SavedGameData.Level level)
    {
        if (autoExorcismActor)
        {
            gm.exorcismController.StartExorcism(autoExorcismActor);
        }
        else if (level.playerPosition == null || level.playerPosition.Length == 0)
        {
            gm.dialogueController.StartDialogue(Constants.EVENT_ACTOR_ID, Constants.EVENT_NODE_INTRO_ID);
        }
    }

    public void OnLoadData(SavedGameData.Level level, SavedGameData.Settings settings)
    {
        if (level.actors == null) return;
        for (int i = 0; i < level.actors.Length; i++)
        {
            BaseActor actor = GetActor(level.actors[i].ID);
            if (actor) actor.OnLoadData(level.actors[i]);
        }
    }

    /// <summary>
    /// Runs once the knowledge and the testimonies are loaded: the alibis are checked again against
    /// the testimonies seen, the player goes back to the saved place, and the sanctum's rooms of
    /// unlocked evidence are opened.
    /// </summary>
    public void OnLoadDataAfterScheduleDataUpdated(SavedGameData.Level level)
    {
        List<ActorScheduleController> schedules = GetActorScheduleControllers();
        for (int i = 0; i < schedules.Count; i++)
        {
            if (schedules[i].activeTimelineData != null) schedules[i].UpdateVerificationStates();
        }

        if (player && level.playerPosition != null && level.playerRotation != null)
        {
            player.OnLoadData(level.playerPosition, level.playerRotation);
        }

        if (sanctum)
        {
            for (int i = 0; i < aiActors.Count; i++)
            {
                sanctum.UnlockRooms(aiActors[i]);
            }
        }
    }

    public SavedGameData.Level OnSaveData(SavedGameData.Level level)
    {
        if (player)
        {
            Vector3 p = player.transform.position;
            Quaternion r = player.transform.rotation;
            level.playerPosition = new float[] { p.x, p.y, p.z };
            level.playerRotation = new float[] { r.x, r.y, r.z, r.w };
        }

        level.actors = new SavedGameData.Actor[actors.Count];
        for (int i = 0; i < actors.Count; i++)
        {
            level.actors[i] = actors[i].OnSaveData();
        }
        return level;
    }

    /// <summary>
    /// Cloud shadows stay off at the lowest quality level.
    /// </summary>
    public void OnQualityChange()
    {
        EntroPi.CloudShadows[] cloudShadows = FindObjectsOfType<EntroPi.CloudShadows>();
        for (int i = 0; i < cloudShadows.Length; i++)
        {
            cloudShadows[i].enabled = QualitySettings.GetQualityLevel() != 0;
        }
    }

    public void ToggleSectionVisibility(string id)
    {
        LevelSectionController section = sections.Find(s => s.name == id);
        if (section) section.ToggleVisibility();
    }

    #region Queries
    public PlayerActor GetPlayer()
    {
        return player;
    }

    public BaseActor GetActor(string id)
    {
        return actors.Find(a => a.GetID() == id || a.name == id);
    }

    public List<BaseActor> GetActors()
    {
        return actors;
    }

    public RecordableActor GetAIActor(string id)
    {
        return aiActors.Find(a => a.GetID() == id || a.name == id);
    }

    public List<RecordableActor> GetAIActors()
    {
        return aiActors;
    }

    /// <summary>
    /// The AI actors that have a schedule, so a testimony.
    /// </summary>
    public List<RecordableActor> GetSuspects()
    {
        return aiActors.FindAll(a => a.scheduleController);
    }

    public List<ActorScheduleController> GetActorScheduleControllers()
    {
        List<ActorScheduleController> list = new List<ActorScheduleController>();
        for (int i = 0; i < aiActors.Count; i++)
        {
            if (aiActors[i].scheduleController) list.Add(aiActors[i].scheduleController);
        }
        return list;
    }

    /// <summary>
    /// The actors' schedules, then the objects', in the order of GetAIActors and GetRecordableObjects.
    /// </summary>
    public List<ScheduleController> GetAllScheduleControllers()
    {
        List<ScheduleController> list = GetSuspectScheduleControllers();
        for (int i = 0; i < recordableObjects.Count; i++)
        {
            if (recordableObjects[i].scheduleController) list.Add(recordableObjects[i].scheduleController);
        }
        return list;
    }

    /// <summary>
    /// In the order of GetSuspects.
    /// </summary>
    public List<ScheduleController> GetSuspectScheduleControllers()
    {
        return new List<ScheduleController>(GetActorScheduleControllers());
    }

    public List<RecordableObjectController> GetRecordableObjects()
    {
        return recordableObjects;
    }

    public List<EvidenceController> GetEvidence()
    {
        return evidenceControllers;
    }

    public ActorAttachmentController GetAttachmentController(string id)
    {
        return attachmentControllers.Find(a => a.name == id);
    }

    public List<ActorAttachmentController> GetAttachmentControllers()
    {
        return attachmentControllers;
    }

    public List<DialogueGraph> GetAllDialogues()
    {
        List<DialogueGraph> dialogues = new List<DialogueGraph>();
        for (int i = 0; i < actors.Count; i++)
        {
            if (actors[i].dialogueContainer) dialogues.Add(actors[i].dialogueContainer.dialogueGraph);
        }
        return dialogues;
    }

    /// <summary>
    /// The level's own knowledge, then its evidence's and its actors', each entry once.
    /// </summary>
    public List<KnowledgeData> GetAllKnowledge()
    {
        List<KnowledgeData> knowledge = new List<KnowledgeData>();
        for (int i = 0; i < knowledgeDataContainers.Count; i++)
        {
            if (!knowledge.Contains(knowledgeDataContainers[i].data)) knowledge.Add(knowledgeDataContainers[i].data);
        }
        for (int i = 0; i < evidenceControllers.Count; i++)
        {
            AddKnowledge(knowledge, evidenceControllers[i].GetKnowledgeData());
        }
        for (int i = 0; i < actors.Count; i++)
        {
            NonPlayerActor npa = actors[i] as NonPlayerActor;
            if (npa) AddKnowledge(knowledge, npa.GetKnowledgeData());
        }
        return knowledge;
    }

    private void AddKnowledge(List<KnowledgeData> knowledge, List<KnowledgeData> entries)
    {
        if (entries == null) return;
        for (int i = 0; i < entries.Count; i++)
        {
            if (!knowledge.Contains(entries[i])) knowledge.Add(entries[i]);
        }
    }

    public Camera GetCamera()
    {
        return levelCamera;
    }

    public List<LevelSectionController> GetSections()
    {
        return sections;
    }
    #endregion
}
