// Stand-in for the Steam client's user stats: the app's achievements are kept in memory; callbacks are raised synchronously.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        // The achievements registered for the app (as on the partner site); each display name is its id with spaces.
        private static readonly HashSet<string> registered = new HashSet<string>
        {
            "Two_Brothers_Investigator", "Two_Brothers_Interrogator", "Two_Brothers_Interviewer",
            "Graveyard_Investigator", "Graveyard_Interrogator", "Graveyard_Interviewer",
            "Chapel_Investigator", "Chapel_Interrogator", "Chapel_Interviewer",
            "Age_of_Truth", "Eye_of_Ain_Soph", "Devil_Herb"
        };

        private static readonly HashSet<string> stored = new HashSet<string>();
        private static readonly HashSet<string> achieved = new HashSet<string>();

        // The callbacks carry the running app's game id, as Steam's do.
        private static ulong GameID
        {
            get { return (ulong)new CGameID(SteamUtils.GetAppID()); }
        }

        public static bool RequestCurrentStats()
        {
            UserStatsReceived_t received = new UserStatsReceived_t();
            received.m_nGameID = GameID;
            received.m_eResult = EResult.k_EResultOK;
            Callback<UserStatsReceived_t>.Raise(received);
            return true;
        }

        public static bool GetAchievement(string name, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(name);
            return registered.Contains(name);
        }

        /// <summary>
        /// This and GetAchievement work without a prior RequestCurrentStats, whereas Steam's return
        /// false until the current stats have been received.
        /// </summary>
        public static bool SetAchievement(string name)
        {
            if (!registered.Contains(name))
            {
                return false;
            }
            achieved.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            foreach (string name in achieved)
            {
                if (stored.Add(name))
                {
                    UserAchievementStored_t unlocked = new UserAchievementStored_t();
                    unlocked.m_nGameID = GameID;
                    unlocked.m_rgchAchievementName = name;
                    Callback<UserAchievementStored_t>.Raise(unlocked);
                }
            }
            UserStatsStored_t result = new UserStatsStored_t();
            result.m_nGameID = GameID;
            result.m_eResult = EResult.k_EResultOK;
            Callback<UserStatsStored_t>.Raise(result);
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo)
            {
                stored.Clear();
                achieved.Clear();
            }
            return true;
        }

        /// <summary>
        /// Only the "name" key gives a value here; Steam also answers "desc" and "hidden".
        /// </summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return registered.Contains(pchName) && pchKey == "name" ? pchName.Replace('_', ' ') : "";
        }
    }
}
