/*
 * Reports achievements to Steam through Steamworks and logs Steam's stats callbacks. OnEnable,
 * when Steam is initialized, records this game's ID and registers three callbacks;
 * UnlockAchievement sets and stores an achievement, then hands the ID to the base class. Store
 * results arrive in OnUserStatsStored and OnAchievementStored, and a stats download fills the
 * local achievement list in OnUserStatsReceived. With debug on, Update maps function keys to test
 * actions.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievementsController : AchievementsController
{
    /// <summary>
    /// Set from the app ID in OnEnable; each callback compares it with the callback's game ID and
    /// ignores other games.
    /// </summary>
    private CGameID m_GameID;

    /// <summary>
    /// Kept in fields so the registrations stay referenced for the component's lifetime.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    private void OnEnable()
    {
        // Without Steam no callbacks are registered and m_GameID keeps its default.
        if (!SteamManager.Initialized)
        {
            return;
        }

        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
    }

    private void Update()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (!debug)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            kc.GainAllPsychologicalEvidence();
        }
        else if (Input.GetKeyDown(KeyCode.F7))
        {
            // Full names are passed, so none match the three suffix-only IDs that
            // UnlockAchievement prefixes.
            UnlockAchievement("Two_Brothers_Investigator");
            UnlockAchievement("Two_Brothers_Interrogator");
            UnlockAchievement("Two_Brothers_Interviewer");
            UnlockAchievement("Graveyard_Investigator");
            UnlockAchievement("Graveyard_Interrogator");
            UnlockAchievement("Graveyard_Interviewer");
            UnlockAchievement("Chapel_Investigator");
            UnlockAchievement("Chapel_Interrogator");
            UnlockAchievement("Chapel_Interviewer");
        }
        else if (Input.GetKeyDown(KeyCode.F8))
        {
            Debug.Log("Attempting to clear achievement");
            // true also clears achievements; the request that follows fetches the reset state and
            // triggers OnUserStatsReceived.
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.RequestCurrentStats();
        }
        else if(Input.GetKeyDown(KeyCode.F9))
        {
            SteamUserStats.RequestCurrentStats();
        }
    }

    public override void UnlockAchievement(string id)
    {
        if (!SteamManager.Initialized || !enabled)
        {
            return;
        }

        // Only these three exact suffix IDs go through ApplyLevelPrefix; any other ID is used as
        // given.
        if (id == "_Investigator" || id == "_Interrogator" || id == "_Interviewer")
        {
            id = ApplyLevelPrefix(id);
        }

        if (debug)
        {
            Debug.Log("Attempting to unlock achievement: " + id);
        }

        // StoreStats sends the change; its outcome comes back later through OnUserStatsStored and
        // OnAchievementStored, while base.UnlockAchievement runs right away.
        SteamUserStats.SetAchievement(id);
        SteamUserStats.StoreStats();
        base.UnlockAchievement(id);
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized || !enabled)
        {
            return;
        }

        // Only callbacks for this game are handled.
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                // Only entries in m_Achievements are refreshed; GetAchievement writes the unlocked
                // flag straight into the entry, and name and description are read only when that
                // call succeeds.
                foreach (Achievement_t ach in m_Achievements)
                {
                    if (SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved))
                    {
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a validation rule set up on the Steam Partner site
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A zero maximum progress marks a full unlock; otherwise the callback reports progress
            // toward it.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Holds one entry; other achievements are still unlocked by ID but get no local state from
    /// OnUserStatsReceived.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[] {
        new Achievement_t("Two_Brothers_Investigator", "Two Brothers Investigator", "")
    };

    /// <summary>
    /// A class rather than a struct, so the foreach in OnUserStatsReceived can write into each
    /// entry's fields.
    /// </summary>
    private class Achievement_t
    {
        public string m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        // Creates an Achievement. You must also mirror the data provided here in
        // https://partner.steamgames.com/apps/achievements/yourappid
        public Achievement_t(string achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }
}
