// Stand-in for the Chronos plug-in's Timekeeper, with the game's own additions: the scene's keeper of the global clocks, created on first use.
using System.Collections.Generic;
using UnityEngine;

namespace Chronos
{
    public class Timekeeper : MonoBehaviour
    {
        static Timekeeper s_Instance;

        readonly Dictionary<string, Clock> clocks = new Dictionary<string, Clock>();

        public static Timekeeper instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("Timekeeper").AddComponent<Timekeeper>();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// The global clock with this key; every timeline asking for the same key shares it.
        /// </summary>
        public Clock Clock(string key)
        {
            Clock clock;
            if (!clocks.TryGetValue(key, out clock))
            {
                clock = new Clock();
                clocks.Add(key, clock);
            }
            return clock;
        }
    }
}
