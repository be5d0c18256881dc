/// <summary>
/// Holds shared strings, a delay value and a text list that other game code matches against, so
/// that identifiers like actor IDs, node IDs, level names and panel tab names are kept in one
/// place. In the code shown here, DialogueController compares its arguments with EVENT_ACTOR_ID and
/// EVENT_NODE_OUTRO_ID.
/// </summary>
public static class Constants
{
    /// <summary>
    /// String comparisons are exact, so these IDs, including their spaces and capital letters, must
    /// match the text they are compared with everywhere else.
    /// </summary>
    public const string LV_ID_SPLASH = "main";
    public const string LV_ID_TWO_BROTHERS = "Two Brothers Case";
    public const string LV_ID_GLUTTONY = "Gluttony Case";
    public const string LV_ID_CATHEDRAL = "Cathedral Case";
    public const string LV_ID_CATHEDRAL_END = "Cathedral Case Ending";
    public const string LV_ID_CREDITS = "Credits";

    public const float DIALOGUE_DEFAULT_DELAY = 1.0f;
    public const string KNOWLEDGE_NAME_KEYWORD = "%knowledgeName";
    public const string DIALOGUE_DEFAULT_ANIM = "UpperBody.Gestures.Talking";
    public const string INVESTIGATION_TIMELINE_TAB = "Timeline";
    public const string INVESTIGATION_EVIDENCE_TAB = "Evidence";
    public const string INVESTIGATION_DAEMONOLOGIE_TAB = "Daemonologie";
    public const string INVESTIGATION_EVIDENCE_CHARACTER_TAB = "Character";
    public const string INVESTIGATION_EVIDENCE_PHYSICAL_TAB = "Physical";
    public const string INVESTIGATION_EVIDENCE_PSYCHOLOGICAL_TAB = "Psychological";
    public const string DAEMON_ACTOR_ID = "Daemon";
    public const string PLAYER_ACTOR_ID = "Player";
    public const string EVENT_ACTOR_ID = "Event";
    public const string EVENT_NODE_INTRO_ID = "Event_CaseIntro";
    public const string EVENT_NODE_OUTRO_ID = "Event_CaseOutro";
    public const string CONFESSION_PORTRAIT_ID = "Confession";
    /// <summary>
    /// Achievement IDs are kept as per-case prefixes and role suffixes, and the suffixes carry
    /// their own leading underscore, so joining "Chapel" and "_Investigator" gives
    /// "Chapel_Investigator".
    /// </summary>
    public const string ACHIEVEMENTS_ID_PREFIX_TWO_BROTHERS = "Two_Brothers";
    public const string ACHIEVEMENTS_ID_PREFIX_GRAVEYARD = "Graveyard";
    public const string ACHIEVEMENTS_ID_PREFIX_CHAPEL = "Chapel";
    public const string ACHIEVEMENTS_ID_SUFFIX_INVESTIGATOR = "_Investigator";
    public const string ACHIEVEMENTS_ID_SUFFIX_INTERROGATOR = "_Interrogator";
    public const string ACHIEVEMENTS_ID_SUFFIX_INTERVIEWER = "_Interviewer";
    public const string ACHIEVEMENTS_ID_GAME_COMPLETION = "Age_of_Truth";
    public const string ACHIEVEMENTS_ID_INVESTIGATION_COMPLETION = "Eye_of_Ain_Soph";
    public const string ACHIEVEMENTS_ID_CILANTRO_QUEST = "Devil_Herb";
    public const string CILANTRO_OBJECT_ID = "Cilantro";

    /// <summary>
    /// This is static readonly rather than const because C# allows const only for primitive, enum
    /// and string values, not arrays.
    /// </summary>
    public static readonly string[] LINK_PROPERTY_TEXT = new string[] { "Consumed", "Made", "Took", "Placed", "Read", "Wrote", "Opened", "Closed", "Used", "Contained", "Accessed" };
}
