/*
 * Holds the whole saved game state as a serializable struct: version, the level to continue from,
 * per-level progress, settings and achievements. Lookups scan levels by id in order. GetLevel
 * hands back a copy of the Level struct, while ResetLevel and UnlockLevel write straight into the
 * array element, so only those two change the stored data.
 */
using System.Security.Cryptography;
using UnityEngine;

[System.Serializable]
public struct SavedGameData
{
	public float version;
	public string continueLevelId;
	/// <summary>
	/// Must not be null: GetLevel, ResetLevel and UnlockLevel read levels.Length without a check.
	/// </summary>
	public Level[] levels;

	public Settings settings;
	public string[] achievements;

	[System.Serializable]
	public struct Level
    {
		public string id;
		public bool unlocked;

		public float[] playerPosition;
		public float[] playerRotation;
		/// <summary>
		/// Each BData entry pairs an id with a flag and is read through GetVal(string, BData[]).
		/// </summary>
		public BData[] dialogueSkips;
		public string[] dialoguesSeen;

		public BData[] knowledgeDiscovered;
		public BData[] knowledgeIsNew;
		public BData[] evidenceExamined;
		public BData[] evidenceUISeen;
		public BData[] actorTestimonySeen;
		public string[] actorTestimonyActionGroupSeen;
		public string[] contradictions;
		public BData[] tutorials;

		public BData[] evidenceUnlocked;
		public BData[] evidenceShattered;

		public PlayerSolutionStruct[] playerSolutions;
		public Actor[] actors;

		/// <summary>
		/// Returns the flag of the first entry with that id, so later duplicates are ignored; for
		/// example, {("a",true),("a",false)} gives true. A null list or no match gives false.
		/// </summary>
		public bool GetVal(string id, BData[] list)
        {
			if (list == null)
				return false;

            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].id == id)
					return list[i].val;
            }

			//Default is false
			return false;
        }
		/// <summary>
		/// Here being present in the list is the flag itself, so any match returns true.
		/// </summary>
		public bool GetVal(string id, string[] list)
        {
			if (list == null)
				return false;

			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] == id)
					return true;
			}

			//Default is false
			return false;
		}

		//Multi-Purpose Boolean
		[System.Serializable]
		public struct BData
        {
			public string id;
			public bool val;
        }
    }
	[System.Serializable]
	public struct Actor
    {
		public string ID;
		public string neutralPortraitID;
    }
	[System.Serializable]
	public struct PlayerSolutionStruct
    {
		public string suspectID;
		public string[] opportunity;
		public string[] opportunityLoc;
		public string[] means;
		public string[] meansLoc;
		public string[] motive;
		public string[] motiveLoc;
	}
	[System.Serializable]
	public struct Settings
    {
		public bool enableTestimonyAutoPause;
		public bool enableBlood;

		public string currentLanguage;

		public int resolutionHeight;
		public int resolutionWidth;

		public FullScreenMode fullscreenMode;

		public float brightness;

		public float masterVolume;
		public float musicVolume;
		public float ambiantVolume;
		public float uiVolume;

		public PlaybackDevice playbackDevice;

		public float zoomSensitivity;

		public Quality graphicsQuality;
		public bool enableVsync;
	}
	/// <summary>
	/// With no match, a default Level comes back: id null, unlocked false and every array null,
	/// which is why both GetVal overloads accept a null list.
	/// </summary>
	public Level GetLevel(string id)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            if(id == levels[i].id)
            {
				return levels[i];
            }
        }

		return new Level();
    }
	/// <summary>
	/// Only the first level with this id is reset. Progress arrays become empty rather than null,
	/// while id, unlocked and dialoguesSeen keep their values.
	/// </summary>
	public void ResetLevel(string id)
    {
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i].id == id)
			{
				levels[i].playerPosition = new float[] { };
				levels[i].playerRotation = new float[] { };
				levels[i].dialogueSkips = new Level.BData[] { };

				levels[i].evidenceExamined = new Level.BData[] { };
				levels[i].evidenceUISeen = new Level.BData[] { };
				levels[i].actorTestimonySeen = new Level.BData[] { };
				levels[i].contradictions = new string[] { };
				levels[i].tutorials = new Level.BData[] { };

				levels[i].evidenceUnlocked = new Level.BData[] { };
				levels[i].evidenceShattered = new Level.BData[] { };

				levels[i].playerSolutions = new PlayerSolutionStruct[] { };
				levels[i].actorTestimonyActionGroupSeen = new string[] { };
				levels[i].knowledgeDiscovered = new Level.BData[] { };
				levels[i].knowledgeIsNew = new Level.BData[] { };
				levels[i].actors = new Actor[] { };

				break;
			}
		}
    }
	/// <summary>
	/// An id that matches no level leaves the data unchanged.
	/// </summary>
	public void UnlockLevel(string id)
    {
        for (int i = 0; i < levels.Length; i++)
        {
			if(id == levels[i].id)
            {
				levels[i].unlocked = true;
				break;
            }
        }
    }
}
