/*
 * Checks that the save manager writes SavedGameData to a file and reads it back whole, and that
 * Load refuses files whose root is the wrong type, that contain a type outside the save data, or
 * that are corrupt. It also checks the level lookup, unlock and reset helpers on SavedGameData.
 * Folder points the persistent data path at a fresh temporary directory when none is set, and
 * makes sure that directory exists. WriteRaw bypasses the manager and serializes any object graph
 * with BinaryFormatter, under the file name the manager uses, so that Load can be fed graphs that
 * the manager itself would never write.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

#pragma warning disable SYSLIB0011

public class SaveLoadManagerTests
{
    /// <summary>
    /// A serializable type that is not part of the save data. The binder must reject it.
    /// </summary>
    [Serializable]
    public class Foreign
    {
        public int x = 1;
    }

    private static string Folder()
    {
        // Set only when empty, so every test in the process shares one folder. The random name
        // keeps separate runs apart.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "o1-saveload-" + Guid.NewGuid().ToString("N")));
        // The folder is read back through Application.persistentDataPath. Creating a directory
        // that already exists does nothing.
        Directory.CreateDirectory(Application.persistentDataPath);
        return Application.persistentDataPath;
    }

    private static SavedGameData.Level.BData B(string id, bool val)
    {
        return new SavedGameData.Level.BData { id = id, val = val };
    }

    private static void WriteRaw(string name, object root)
    {
        // Writes under the same name and ".lwu" extension as the manager, which the Exists check
        // on the corrupt file confirms. FileMode.Create overwrites any existing file.
        using (var stream = new FileStream(Path.Combine(Folder(), name + ".lwu"), FileMode.Create))
            new BinaryFormatter().Serialize(stream, root);
    }

    [Fact]
    public void SaveThenLoad_GivesBackTheWholeData()
    {
        EngineLoop.Reset();
        Folder();
        var manager = new SaveLoadManager();
        // A unique name, so that Exists is false before the save.
        string name = "roundtrip-" + Guid.NewGuid().ToString("N");
        var data = new SavedGameData
        {
            version = 0.4f,
            continueLevelId = Constants.LV_ID_GLUTTONY,
            achievements = new[] { "Age_of_Truth" },
            levels = new[]
            {
                new SavedGameData.Level
                {
                    id = Constants.LV_ID_TWO_BROTHERS,
                    unlocked = true,
                    playerPosition = new[] { 1f, 2f, 3f },
                    dialoguesSeen = new[] { "Intro" },
                    knowledgeDiscovered = new[] { B("Knife", true), B("Letter", false) },
                    contradictions = new[] { "Gideon_Alibi" },
                    actors = new[] { new SavedGameData.Actor { ID = "Gideon", neutralPortraitID = "Sad" } },
                    playerSolutions = new[]
                    {
                        new SavedGameData.PlayerSolutionStruct { suspectID = "Gideon", means = new[] { "Knife" }, meansLoc = new[] { "LOC_Knife" } }
                    }
                },
                new SavedGameData.Level { id = Constants.LV_ID_GLUTTONY }
            },
            settings = new SavedGameData.Settings
            {
                currentLanguage = "French",
                resolutionWidth = 1920,
                resolutionHeight = 1080,
                fullscreenMode = FullScreenMode.Windowed,
                playbackDevice = PlaybackDevice.Speaker,
                graphicsQuality = Quality.Medium,
                musicVolume = 0.25f,
                enableBlood = true
            }
        };

        Assert.False(manager.Exists(name));
        manager.Save(name, data);
        Assert.True(manager.Exists(name));
        // The assertions below cover nested arrays, structs, enums and floats, to check that
        // nothing is dropped on the way back.
        SavedGameData back = manager.Load(name);

        Assert.Equal(0.4f, back.version);
        Assert.Equal(Constants.LV_ID_GLUTTONY, back.continueLevelId);
        Assert.Equal(new[] { "Age_of_Truth" }, back.achievements);
        Assert.Equal(2, back.levels.Length);
        SavedGameData.Level level = back.levels[0];
        Assert.True(level.unlocked);
        Assert.Equal(new[] { 1f, 2f, 3f }, level.playerPosition);
        Assert.Equal(new[] { "Intro" }, level.dialoguesSeen);
        // GetVal looks an id up in the level's list. Letter was stored with false, so its lookup
        // must return false, not just find the entry.
        Assert.True(level.GetVal("Knife", level.knowledgeDiscovered));
        Assert.False(level.GetVal("Letter", level.knowledgeDiscovered));
        // GetVal also takes the plain string list of contradictions, where being present counts as
        // true.
        Assert.True(level.GetVal("Gideon_Alibi", level.contradictions));
        Assert.Equal("Sad", level.actors[0].neutralPortraitID);
        Assert.Equal("Gideon", level.playerSolutions[0].suspectID);
        Assert.Equal(new[] { "LOC_Knife" }, level.playerSolutions[0].meansLoc);
        // A level saved without a position comes back with null, not an empty array.
        Assert.Null(back.levels[1].playerPosition);
        Assert.Equal("French", back.settings.currentLanguage);
        Assert.Equal(1080, back.settings.resolutionHeight);
        Assert.Equal(FullScreenMode.Windowed, back.settings.fullscreenMode);
        Assert.Equal(PlaybackDevice.Speaker, back.settings.playbackDevice);
        Assert.Equal(Quality.Medium, back.settings.graphicsQuality);
        Assert.Equal(0.25f, back.settings.musicVolume);
        Assert.True(back.settings.enableBlood);
    }

    [Fact]
    public void Load_RefusesForeignTypesAndCorruptFiles()
    {
        EngineLoop.Reset();
        var manager = new SaveLoadManager();
        string id = Guid.NewGuid().ToString("N");

        // The root is an allowed save type, but not SavedGameData: the cast fails.
        WriteRaw("level-" + id, new SavedGameData.Level { id = "x" });
        Assert.Throws<InvalidCastException>(() => manager.Load("level-" + id));

        // A type outside SavedGameData is refused by the binder.
        WriteRaw("foreign-" + id, new Foreign());
        var refused = Assert.Throws<SerializationException>(() => manager.Load("foreign-" + id));
        // The message must name the refused type by its full name.
        Assert.Equal("Unexpected type in save file: " + typeof(Foreign).FullName, refused.Message);

        // These bytes do not form a valid stream. Exists only checks that the file is there, while
        // Load must throw, and any exception type is accepted.
        File.WriteAllBytes(Path.Combine(Folder(), "corrupt-" + id + ".lwu"), new byte[] { 0, 1, 2, 3, 42, 42, 42 });
        Assert.True(manager.Exists("corrupt-" + id));
        Assert.ThrowsAny<Exception>(() => manager.Load("corrupt-" + id));
    }

    [Fact]
    public void SavedGameData_GetUnlockAndResetLevel()
    {
        EngineLoop.Reset();
        var data = new SavedGameData
        {
            levels = new[]
            {
                new SavedGameData.Level { id = "A" },
                new SavedGameData.Level
                {
                    id = "B",
                    unlocked = true,
                    playerPosition = new[] { 5f },
                    dialoguesSeen = new[] { "Intro" },
                    knowledgeDiscovered = new[] { B("Knife", true) },
                    contradictions = new[] { "c" },
                    tutorials = new[] { B("LevelStart", true) },
                    actors = new[] { new SavedGameData.Actor { ID = "Gideon" } }
                }
            }
        };

        Assert.Equal("B", data.GetLevel("B").id);
        // An unknown id gives back an empty level with a null id, not null and not an exception.
        SavedGameData.Level unknown = data.GetLevel("Z");
        Assert.Null(unknown.id);
        Assert.False(unknown.unlocked);
        Assert.Null(unknown.knowledgeDiscovered);

        data.UnlockLevel("A");
        // Unlocking an unknown id adds no level: the array keeps its two entries.
        data.UnlockLevel("Z");
        Assert.True(data.GetLevel("A").unlocked);
        Assert.Equal(2, data.levels.Length);

        // Reset keeps the id, the unlock flag and the dialogues seen. It empties every other list
        // to a zero-length array, not null.
        data.ResetLevel("B");
        SavedGameData.Level reset = data.GetLevel("B");
        Assert.Equal("B", reset.id);
        Assert.True(reset.unlocked);
        Assert.Empty(reset.playerPosition);
        Assert.Empty(reset.knowledgeDiscovered);
        Assert.Empty(reset.contradictions);
        Assert.Empty(reset.tutorials);
        Assert.Empty(reset.actors);
        Assert.Equal(new[] { "Intro" }, reset.dialoguesSeen);

        var empty = new SavedGameData();
        // With no levels array, the lookup throws a NullReferenceException.
        Assert.Throws<NullReferenceException>(() => empty.GetLevel("A"));
    }
}
