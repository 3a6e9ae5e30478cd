/*
 * Tests that start the game through Session and drive it with text commands. Each test then checks
 * the printed output, the boxes on the board and static game state. Saved settings must come back
 * after a second Start in the same folder, and with no save the defaults must hold. In debug mode
 * the level editor must save a level and read it back, and loading of numbered level files must
 * stop at the first gap. Labels must follow the language, including one that was off during the
 * change, and the resolution, tutorial and texture helpers are checked directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8 to 11: settings, the level editor, labels and the public calls.</summary>
public class EditorTests : Session
{
    [Fact]
    public void SettingsAreSavedEncryptedAndAppliedAtTheNextStart()
    {
        Start();
        Run("play", "wait 3", "volume 0.5");
        // Quality is set on QualitySettings directly, not through a command, so the check after
        // the second Start shows it was saved by the game.
        QualitySettings.SetQualityLevel(2);
        Run("drag 3 0 0 2 0", "wait 1");
        string saved = File.ReadAllText(Path.Combine(Folder, "Saves", "ZPlayerPrefs.dat"));
        // The saved file must not hold the plain text "true", so a stored boolean setting must not
        // be readable in the file.
        Assert.DoesNotContain("true", saved);

        // The second Start reads the same folder, so the volume, the quality level and the level
        // reached ("level 2" on the board) must all come back from the first run.
        Start();
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Contains("level 2", Run("play", "wait 3", "board"));
        // The stub's PlayOneShot prints AudioListener.volume × volumeScale, so "volume 0.5" shows
        // the restored listener volume reaching the sounds.
        Assert.Contains("sound SFX_Pick volume 0.5", Run("drag 3 0 0 2 0"));
    }

    [Fact]
    public void NoSavedSettingsKeepTheDefaults()
    {
        Start();
        Assert.Equal(1, Game.LevelAvailable);
        Assert.Equal(1f, Game.MasterVolume);
        // 5 is the stub's QualitySettings.DefaultLevel, kept when nothing was saved.
        Assert.Equal(5, QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// Creates Folder/Assets before passing it as dataPath, then starts with debug on; the tests
    /// call this for every level editor run.
    /// </summary>
    string Editor()
    {
        string dataPath = Path.Combine(Folder, "Assets");
        Directory.CreateDirectory(dataPath);
        return Start(debug: true, dataPath: dataPath);
    }

    [Fact]
    public void EditorEditsSavesAndReadsBackALevel()
    {
        Editor();
        Assert.Contains("screen Toolbox opened", Run("key Space"));
        Assert.True(Object.FindObjectsOfType<ParticleSystem>()[0].isPlaying);
        Run("add Box_Red 0 0 0", "add Box_Blue 1 0 0", "add Box_Green 2 0 0", "add Box_Yellow 3 0 0");
        Run("hover 1 0 0", "key Alpha1", "key Alpha2", "key Alpha3", "hover 2 0 0", "key Delete", "click 3 0 0 middle");
        Run("drag 0 0 0 0 2", "wait 0.4", "save");
        // Red was dragged from z 0 to z 2, and Blue carries the three flags from keys Alpha1 to
        // Alpha3. Green, deleted while hovered, and Yellow, middle-clicked, are gone.
        Assert.Equal("box Box_Red 0 0 2|box Box_Blue 1 0 0 pinned locked hidden", Boxes());
        Assert.Contains("grid off", Run("wait 2", "key Space", "board"));

        // A fresh debug start in the same folder must show the saved boxes again. It must also
        // keep the level's picture, which decodes to 256 by 256.
        Editor();
        Run("wait 2.5");
        Assert.Equal("box Box_Red 0 0 2|box Box_Blue 1 0 0 pinned locked hidden", Boxes());
        Texture2D picture = Database.ConvertBytesToTexture2D(Database.Data.LevelList[0].LevelPicture);
        Assert.Equal(256, picture.width);
        Assert.Equal(256, picture.height);
    }

    [Fact]
    public void EditorStopsAtAMissingLevelFileAndMovesBetweenSavedLevels()
    {
        byte[] level = File.ReadAllBytes(Path.Combine(Root, "src", "Resources", "LevelData_1.bytes"));
        // Level files 1, 2 and 4 exist but not 3, so a count of 2 shows loading stops at the first
        // missing number. For the same reason "next" at level 2 stays at level 2.
        foreach (int n in new[] { 1, 2, 4 }) File.WriteAllBytes(Path.Combine(Folder, "LevelData_" + n + ".bytes"), level);
        Editor();
        Assert.Equal(2, Database.Data.LevelList.Count);
        Run("wait 2.5", "key Space", "next");
        Assert.Equal(2, Game.CurrentLevel);
        Run("next");
        Assert.Equal(2, Game.CurrentLevel);
        Run("prev");
        Assert.Equal(1, Game.CurrentLevel);
        Run("key Space", "wait 1.5");
        string shown = Run("key G", "wait 1");
        Assert.Contains("screen LevelComplete opened", shown);
        Assert.Equal("", Boxes());
    }

    [Fact]
    public void LabelsFollowTheLanguage()
    {
        Start();
        Assert.Contains("label Play: Play", Run("board"));
        Assert.Contains("label Play: Jouer", Run("language fr", "board"));

        // A label that is off while the language changes shows the new language when it is back on.
        GameObject label = Object.FindObjectsOfType<AutoLocalization>()[0].gameObject;
        label.SetActive(false);
        Run("language en");
        label.SetActive(true);
        Assert.Contains("label Play: Play", Run("board"));
    }

    [Fact]
    public void PublicCalls()
    {
        Start();
        // Two modes share 1920×1080 and differ only in refresh rate. The expected list has no 144
        // Hz entry and comes out smallest first.
        Screen.resolutions = new[]
        {
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 },
        };
        List<ScreenResolutionClass> list = Storage.GetResolutions();
        Assert.Equal(new[] { "1280x720@60", "1920x1080@60" }, list.Select(r => r.Width + "x" + r.Height + "@" + r.RefreshRate));

        // With nothing set, the reset takes 1920, the width of the stub's currentResolution; a
        // width already chosen (1280) is kept.
        ScreenResolutionClass unset = new ScreenResolutionClass(), chosen = new ScreenResolutionClass { Width = 1280, Height = 720 };
        unset.ResetToDefaultResolution();
        chosen.ResetToDefaultResolution();
        Assert.Equal(1920, unset.Width);
        Assert.Equal(1280, chosen.Width);

        // Tutorial 2 is added as unavailable, so only tutorial 1 may be listed.
        Storage.Instance.TutorialList.Add(new StorageTutorialClass { Index = 2, IsAvailable = false });
        Assert.Equal(new[] { 1 }, Storage.GetAvailableTutorialList().Select(t => t.Index));
        // Three bytes that are no image still give a texture, 1 pixel wide, while null gives null.
        Assert.Equal(1, Database.ConvertBytesToTexture2D(new byte[] { 1, 2, 3 }).width);
        Assert.Null(Database.ConvertBytesToTexture2D(null));
    }
}
