// Stand-in for TextMesh Pro's TMPro_EventManager and FastAction: the text-changed event raised by every text component.
using System;
using System.Collections.Generic;

namespace TMPro
{
    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public class FastAction<A>
    {
        private readonly List<Action<A>> handlers = new List<Action<A>>();

        public void Add(Action<A> rhs)
        {
            if (!handlers.Contains(rhs))
            {
                handlers.Add(rhs);
            }
        }

        public void Remove(Action<A> rhs)
        {
            handlers.Remove(rhs);
        }

        public void Call(A a)
        {
            foreach (Action<A> handler in handlers.ToArray())
            {
                handler(a);
            }
        }
    }
}
