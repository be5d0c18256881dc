/*
 * Non-generic UnityEvent subclass that carries one string argument.
 */
using UnityEngine.Events;

public class StringEvent : UnityEvent<string>
{
}
