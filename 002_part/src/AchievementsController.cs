using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the ids of the unlocked achievements for the save. Platform subclasses send the unlocks on.
/// </summary>
public class AchievementsController : MonoBehaviour
{
    [SerializeField]
    protected bool debug;

    protected KnowledgeController kc;

    public HashSet<string> UnlockedAchievements { get; } = new HashSet<string>();

    public void Initialize(GameManager gm)
    {
        kc = gm.knowledgeController;
    }

    /// <summary>
    /// Adds the saved ids to the ones already unlocked in this session.
    /// </summary>
    public void OnLoadData(string[] achievements)
    {
        if (achievements != null)
        {
            UnlockedAchievements.UnionWith(achievements);
        }
    }

    public virtual void UnlockAchievement(string id)
    {
        UnlockedAchievements.Add(id);
    }

    /// <summary>
    /// "_Investigator" in the Gluttony case gives "Graveyard_Investigator". Other levels leave the
    /// id unchanged.
    /// </summary>
    protected string ApplyLevelPrefix(string id)
    {
        switch (GameManager.CurrentLevelName)
        {
            case Constants.LV_ID_TWO_BROTHERS:
                return Constants.ACHIEVEMENTS_ID_PREFIX_TWO_BROTHERS + id;
            case Constants.LV_ID_GLUTTONY:
                return Constants.ACHIEVEMENTS_ID_PREFIX_GRAVEYARD + id;
            case Constants.LV_ID_CATHEDRAL:
                return Constants.ACHIEVEMENTS_ID_PREFIX_CHAPEL + id;
        }
        return id;
    }
}
