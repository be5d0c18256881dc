using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Class representing your mobile assistant in the scene.
/// Just like the player actor, it must perform additional tasks other than a non-player character.
/// </summary>
public class PlayerAssistantActor : NonPlayerActor
{
	[SerializeField]
    string[] hintDialogueIDs;
    int lastHintIndex = 0;
    
    public override string GetIntroDialogue()
    {
        if (hintDialogueIDs == null || hintDialogueIDs.Length == 0)
            return introDialogueID;
        int randomIndex;
        // Redraws until the index differs from the last one, so a hint never repeats back to back.
        // With several hints the first pick is never index 0.
        do
        {
            randomIndex = UnityEngine.Random.Range(0, hintDialogueIDs.Length);
        } while (hintDialogueIDs.Length > 1 && lastHintIndex == randomIndex);

        lastHintIndex = randomIndex;
        return hintDialogueIDs[randomIndex];
    }
}
