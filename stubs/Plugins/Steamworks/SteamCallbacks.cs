// Stand-in for Steamworks.NET's callback types: Callback<T>, the user-stats callback structs, EResult, AppId_t and CGameID.
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        private ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID id)
        {
            return id.m_GameID;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        /// <summary>
        /// A Callback made here stays registered until its Unity target is destroyed; it has no
        /// Unregister or Dispose as Steamworks.NET's Callback&lt;T&gt; has.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        // Handlers of destroyed Unity objects are dropped, as the real wrapper drops callbacks once collected.
        internal static void Raise(T param)
        {
            registered.RemoveAll(c => c.func.Target is UnityEngine.Object && (UnityEngine.Object)c.func.Target == null);
            foreach (Callback<T> callback in registered.ToArray())
            {
                callback.func(param);
            }
        }
    }
}
