/*
 * Holds a daemon's id, sprite variants and dialogue container, and exposes the dialogue node IDs
 * used for each exorcism step.
 */
using UnityEngine;

public class DaemonActor : MonoBehaviour {

	public string id;

	public Sprite sprite;
	public Sprite sprite_blurred, sprite_1A, sprite_1B, sprite_1C;

	public ActorDialogueContainer dialogues;

	/// <summary>
	/// Each ID is a fixed string, identical for every daemon whatever its id.
	/// </summary>
	public string ExorcismAttemptDialogueID {
		get {
			return "Daemon_Exorcism_Attempt";
		}
	}

	public string ExorcismSuccessDialogueID { 
		get {
			return "Daemon_Exorcism_Success";
		}
	}

	public string ExorcismFailureDialogueID {
		get {
			return "Daemon_Exorcism_Failure";
		}
	}

	public string ExorcismWrongTypeDialogueID {
		get {
			return "Daemon_Exorcism_WrongType";
		}
	}

	public string ExorcismIntroDialogueID {
		get {
			return "Daemon_Exorcism_Intro";
		}
	}

	public string ExorcismOutroDialogueID {
		get {
			return "Daemon_Exorcism_Outro";
		}
	}
}
