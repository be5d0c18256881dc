/*
 * Odin-serialized asset that holds a single DialogueNode as its data.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class StaticDialogueNode : SerializedScriptableObject
{
    public DialogueNode data;
}
