/// <summary>
/// Tutorial module ids; ToString() is the save key.
/// </summary>
public enum TutorialModule
{
    /// <summary>
    /// The saved key is the member name, so renaming a member changes its key, while reordering
    /// changes only the ordinal, which runs from 0 for LevelStart to 27 for Tutorial_Complete.
    /// </summary>
    LevelStart,
    InvestigationGuidance,
    EvidenceFound_Prompt,
    EvidenceFound_Complete,
    AskEvidence_Icon,
    AskEvidence_TabSelect,
    PhysicalEvidenceIcon,
    Physicality_Select,
    Physicality_Hover,
    Physicality_HoverComplete,
    Physicality_FinalPresent,
    PsychologicalEvidenceTab,
    Motivation_Hover,
    Motivation_HoverComplete,
    Motivation_ModuleComplete,
    Specificity_Hover,
    Specificity_HoverComplete,
    Specificity_FinalPresent,
    DaemonologyTab,
    TestimonyTimeMarker,
    VerifiedAlibi,
    Gideon_TestimonyDragComplete,
    Accusation_Interrupt,
    Accusation_OpportunityStart,
    Accusation_MeansStart,
    Accusation_MotiveStart,
    Accusation_Complete,
    Tutorial_Complete
}
