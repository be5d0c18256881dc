/*
 * Non-generic UnityEvent subclass that carries one float argument.
 */
using UnityEngine.Events;

public class FloatEvent : UnityEvent<float>
{
}
