/*
 * Maps tutorial modules to arrays of dialogue lines and returns the first matching entry's array,
 * or null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialDialogueData", menuName = "TutorialDialogueData", order = 1)]
public class StaticTutorialDialogueData : ScriptableObject
{
    public List<TutorialDialogueData> list = new List<TutorialDialogueData>();

    /// <summary>
    /// The stored array itself is returned, so changing its elements changes the asset's data.
    /// </summary>
    public string[] GetDialogue(TutorialModule id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == id)
            {
                return list[i].dialogues;
            }
        }
        return null;
    }
}

[System.Serializable]
public class TutorialDialogueData
{
    public TutorialModule id;
    public string[] dialogues;
}
