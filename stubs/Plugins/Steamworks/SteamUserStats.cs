// Stand-in for the Steam client's user stats: the app's achievements are kept in memory; callbacks are raised synchronously.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        // The achievements registered for the app (as on the partner site): id -> display name.
        private static readonly Dictionary<string, string> registered = new Dictionary<string, string>
        {
            { "Two_Brothers_Investigator", "Two Brothers Investigator" },
            { "Two_Brothers_Interrogator", "Two Brothers Interrogator" },
            { "Two_Brothers_Interviewer", "Two Brothers Interviewer" },
            { "Graveyard_Investigator", "Graveyard Investigator" },
            { "Graveyard_Interrogator", "Graveyard Interrogator" },
            { "Graveyard_Interviewer", "Graveyard Interviewer" },
            { "Chapel_Investigator", "Chapel Investigator" },
            { "Chapel_Interrogator", "Chapel Interrogator" },
            { "Chapel_Interviewer", "Chapel Interviewer" },
            { "Age_of_Truth", "Age of Truth" },
            { "Eye_of_Ain_Soph", "Eye of Ain Soph" },
            { "Devil_Herb", "Devil Herb" }
        };

        private static readonly HashSet<string> stored = new HashSet<string>();
        private static readonly HashSet<string> achieved = new HashSet<string>();

        // The game id the client reports in its callbacks (no app id is known to the stand-in).
        private const ulong GameID = 0;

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
            return registered.ContainsKey(name);
        }

        public static bool SetAchievement(string name)
        {
            if (!registered.ContainsKey(name))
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

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            string displayName;
            if (!registered.TryGetValue(pchName, out displayName))
            {
                return "";
            }
            if (pchKey == "name")
            {
                return displayName;
            }
            return "";
        }
    }
}
