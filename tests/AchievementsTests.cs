/*
 * Checks that unlocking an achievement reaches Steam's user stats, Unity's log and the saved game.
 * Each test resets Steam's stats together with its achievements, hooks OnLog into Unity's log and
 * unhooks it in finally so a failed assert cannot leave it attached, and starts the level through
 * Play, so only messages from the test's own steps remain in log.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	const string Case = "Gluttony Case";

	static readonly List<string> log = new List<string>();

	static void OnLog(string message, string stackTrace, LogType type) { log.Add(message); }

	/// <summary>The level played from a new game or continued, with Steam's answers logged.</summary>
	static GameManager Play(bool newGame)
	{
		GameManager gm = Game.Start(reset: newGame);
		Game.Play(Case, () => Level.Build(), newGame: newGame);
		log.Clear();
		return gm;
	}

	static bool Achieved(string id)
	{
		bool achieved;
		// A failed GetAchievement call counts as not achieved, whatever the out value holds.
		return SteamUserStats.GetAchievement(id, out achieved) && achieved;
	}

	[Fact]
	public void AnUnlockIsSetAndStoredOnSteamWithTheLevelPrefixAndSavedWithTheGame()
	{
		SteamUserStats.ResetAllStats(true);
		Application.logMessageReceived += OnLog;
		try
		{
			GameManager gm = Play(true);
			gm.achievementsController.UnlockAchievement(Constants.ACHIEVEMENTS_ID_SUFFIX_INVESTIGATOR);
			Assert.True(Achieved("Graveyard_Investigator"));
			Assert.Contains("Achievement 'Graveyard_Investigator' unlocked!", log);
			Assert.Contains("StoreStats - success", log);

			gm.AutoSave();
			// Play(false) continues the game rather than starting a new one, so the unlock must
			// come back with the saved game.
			EngineLoop.Reset();
			gm = Play(false);
			Assert.Contains("Graveyard_Investigator", gm.achievementsController.UnlockedAchievements);
		}
		finally
		{
			Application.logMessageReceived -= OnLog;
		}
	}

	[Fact]
	public void WithDebugSetTheTestKeysUnlockTheCasesResetTheStatsAndRequestThem()
	{
		SteamUserStats.ResetAllStats(true);
		Application.logMessageReceived += OnLog;
		try
		{
			GameManager gm = Play(true);
			Scenes.Set(gm.achievementsController, "debug", true);
			Game.Press(KeyCode.F7);
			Assert.True(Achieved("Two_Brothers_Investigator"));
			Assert.True(Achieved("Chapel_Interviewer"));
			Assert.Equal(9, gm.achievementsController.UnlockedAchievements.Count);

			Game.Press(KeyCode.F8);
			Assert.False(Achieved("Two_Brothers_Investigator"));
			Assert.Contains("Received stats and achievements from Steam\n", log);
			// Cleared so that the receipt message after F9 is proven apart from the one after F8.
			log.Clear();
			Game.Press(KeyCode.F9);
			Assert.Contains("Received stats and achievements from Steam\n", log);
		}
		finally
		{
			Application.logMessageReceived -= OnLog;
		}
	}
}
