// Stand-in for Odin's SerializedScriptableObject: a ScriptableObject (Odin's extra serialization is not needed).
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
