// Stand-in for the Unity engine's MonoBehaviour: coroutines, Invoke, print (messages are sent by the frame loop).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's MonoBehaviour, this stub has no StopAllCoroutines, InvokeRepeating or
    /// CancelInvoke.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(routine);
        }

        public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }
}
