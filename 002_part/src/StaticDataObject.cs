/*
 * Generic ScriptableObject that stores one serialized value of type T.
 */
using UnityEngine;

public class StaticDataObject<T> : ScriptableObject
{
    [SerializeField]
    public T data;
}
