// Stand-in for the Unity engine's coroutines and yield instructions (resumed by the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_YieldFrame;
        internal float m_ResumeTime;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        /// <summary>
        /// Setting this to false has no effect here; in Unity a scene load then holds at progress
        /// 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            m_IsDone = true;
            m_Progress = 1f;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        internal static bool s_InFrame;
        static bool s_InEndOfFrame;

        internal static void Clear() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c) { c.m_Done = true; }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running)
                if (c.m_Owner == (object)owner) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.m_Done = true;
                        ResumeWaiters(c);
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                c.m_YieldFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) c.m_ResumeTime = Time.time + ws.m_Seconds;
                if (y is WaitForEndOfFrame && (!s_InFrame || s_InEndOfFrame)) c.m_YieldFrame = Time.frameCount + 1;
                return;
            }
        }

        // A coroutine that yielded another one resumes as soon as that one ends, as in Unity.
        static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine w in s_Running.ToArray())
                if (!w.m_Done && w.m_Wait == done) Advance(w);
        }

        static bool IsReady(Coroutine c, bool endOfFrame)
        {
            object y = c.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.m_YieldFrame;
            if (endOfFrame) return false;
            Coroutine other = y as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = y as AsyncOperation;
            if (op != null) return op.isDone;
            if (Time.frameCount <= c.m_YieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.m_ResumeTime;
            CustomYieldInstruction cy = y as CustomYieldInstruction;
            if (cy != null) return !cy.keepWaiting;
            return true;
        }

        internal static void Run(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                bool ready;
                try
                {
                    ready = IsReady(c, endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    continue;
                }
                if (ready) Advance(c);
            }
            s_Running.RemoveAll(c => c.m_Done);
            s_InEndOfFrame = false;
        }
    }
}
