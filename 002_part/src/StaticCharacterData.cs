/*
 * Asset that stores a single CharacterData value as a ScriptableObject.
 */
using UnityEngine;

public class StaticCharacterData : ScriptableObject
{
    public CharacterData data;
}
