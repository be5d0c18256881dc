/*
 * Serializable record pairing a condition type and condition ID with a dialogue ID.
 */
using UnityEngine;
[System.Serializable]
public class DialogueCondition
{
    public DialogueConditionType type;
    public string conditionID;
    public string dialogueID;
}
