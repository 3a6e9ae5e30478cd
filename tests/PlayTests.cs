/*
 * Plays the game through Session's text commands and checks what they print or which boxes the
 * board lists. Each test first calls Start, directly or through Play, and Start resets the engine.
 * Play unlocks a level, runs "play" and waits 3 s, and the test then drags boxes and waits. Align
 * instead places boxes by hand and starts the run check itself.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 7: the shipped levels played through the example, and the run rules.</summary>
public class PlayTests : Session
{
    [Fact]
    public void StartShowsIntroThenBuildsLevelOneWithItsTutorial()
    {
        Assert.Contains("screen Intro opened", Start());
        string shown = Play(1);
        Assert.Contains("HUD on", shown);
        Assert.Contains("screen LevelChange opened", shown);
        Assert.Contains("screen Tutorial opened", shown);
        Assert.Contains("level 1 credit 1 edit off grid off tutorial on", Run("board"));
        Assert.Equal("box Box_Red 0 0 0|box Box_Red 1 0 0|box Box_Red 3 0 0", Boxes());
    }

    [Fact]
    public void MatchRemovesTheRunAndTheBoxAboveFalls()
    {
        Play(1);
        Run("add Box_Blue 1 1 0");
        // The drag starting at 3 0 0 completes three reds on the bottom row, so all three go and
        // the blue placed at 1 1 0 falls to 1 0 0.
        Assert.Contains("sound SFX_Combination", Run("drag 3 0 0 2 0", "wait 2"));
        Assert.Equal("box Box_Blue 1 0 0", Boxes());
        Assert.Contains("credit 1", Run("board"));
    }

    [Fact]
    public void WrongMovePlaysTheErrorAndRebuildsTheLevel()
    {
        Play(1);
        Assert.Contains("sound SFX_Error", Run("drag 3 0 0 3 1", "wait 2"));
        // After the error, the board matches level 1's starting layout exactly.
        Assert.Equal("box Box_Red 0 0 0|box Box_Red 1 0 0|box Box_Red 3 0 0", Boxes());
    }

    [Fact]
    public void ClearedLevelUnlocksAndLoadsTheNext()
    {
        Play(1);
        Assert.Contains("screen LevelComplete opened", Run("drag 3 0 0 2 0", "wait 1"));
        // Clearing level 1 raises LevelAvailable to 2.
        Assert.Equal(2, Game.LevelAvailable);
        Assert.Contains("level 2", Run("wait 4", "board"));
    }

    [Fact]
    public void LastLevelShowsGameOverAndTheMasterAchievement()
    {
        Play(3);
        string shown = Run("drag 3 0 0 2 0", "wait 3");
        Assert.Contains("screen GameOver opened", shown);
        Assert.Contains("achievement Master", shown);
    }

    [Fact]
    public void DemoStopsAtLevelTen()
    {
        // With demo on, Play pads LevelList so that level 10 is not the last, and the clear then
        // opens DEMO instead of LevelComplete.
        Play(10, demo: true);
        string shown = Run("drag 3 0 0 2 0", "wait 1");
        Assert.Contains("screen DEMO opened", shown);
        Assert.DoesNotContain("LevelComplete", shown);
    }

    [Fact]
    public void PinnedStaysHiddenIsRevealedLockedIsUnlocked()
    {
        Play(2);
        Run("drag 0 0 0 0 1", "wait 1");
        Assert.Contains("box Box_Red 0 0 0 pinned", Boxes());
        Run("drag 3 0 0 2 0", "wait 0.5");
        // Half a second after the run, only greens remain and one of them is locked.
        Assert.Equal("box Box_Green 1 0 0|box Box_Green 1 0 1 locked|box Box_Green 1 0 2|box Box_Green 2 0 1|box Box_Green 4 0 1", Boxes());
        Run("wait 3");
        // Three seconds later the greens at 1 0 0 and 1 0 2 are gone, and 1 0 1 is no longer
        // locked.
        Assert.Equal("box Box_Green 1 0 1|box Box_Green 2 0 1|box Box_Green 4 0 1", Boxes());
    }

    [Fact]
    public void BombExplodesLaterAndRemovesWhatItsBlastTouches()
    {
        Start();
        Align("Box_Red 0 0 0", "Box_Bomb 1 0 0", "Box_Red 2 0 0", "Box_Blue 1 0 1", "Box_Green 3 0 0");
        Assert.Contains("box Box_Blue 1 0 1", Boxes());
        Run("wait 1");
        // One second later the reds beside the bomb and the blue above it are gone, leaving only
        // the green at 3 0 0.
        Assert.Equal("box Box_Green 3 0 0", Boxes());
    }

    [Fact]
    public void ChameleonTakesTheBoardsColoursInTurn()
    {
        Play(3);
        Box_Chameleon chameleon = Object.FindObjectsOfType<Box_Chameleon>()[0];
        ElementTypes first = chameleon.Type;
        float fill = chameleon.FieldClockTimerList[0].fillAmount;
        Run("wait 1");
        // The fill of the first clock image grows as time passes.
        Assert.True(chameleon.FieldClockTimerList[0].fillAmount > fill);
        Run("wait 1");
        Assert.NotEqual(first, chameleon.Type);
        Assert.Contains(chameleon.Type, new[] { ElementTypes.Box_Red, ElementTypes.Box_Blue });
    }

    /// <summary>
    /// Starts with that level unlocked and plays it; a demo start gets copies of level 1 up to one
    /// past it, so the level is not the last.
    /// </summary>
    string Play(int level, bool demo = false)
    {
        Start(demo: demo);
        while (demo && Database.Data.LevelList.Count <= level) Database.Data.LevelList.Add(Database.Data.LevelList[0]);
        Game.LevelAvailable = level;
        return Run("play", "wait 3");
    }

    /// <summary>Places the boxes ("TYPE X Y Z [hidden|locked]"), checks for runs, and lets 0.3 s pass.</summary>
    void Align(params string[] boxes)
    {
        foreach (string box in boxes)
        {
            Run("add " + box.Replace(" hidden", "").Replace(" locked", ""));
            // Takes the last child of Game.Instance's transform as the new box, so this relies on
            // "add" appending it there.
            Element added = Game.Instance.transform.GetChild(Game.Instance.transform.childCount - 1).GetComponent<Element>();
            // Each flag is read only from the end of the spec, and the suffix was stripped before
            // "add".
            added.IsUnknown = box.EndsWith("hidden");
            added.IsLocked = box.EndsWith("locked");
        }
        Run("wait 0.5");
        // The run check comes after the 0.5 s settle, and the 0.3 s after it lets the check act.
        Game.CheckBoxAlign();
        Run("wait 0.3");
    }

    /// <summary>
    /// A hidden blue between two reds lets the reds go and is no longer hidden. A hidden red stops
    /// a run. A special with two reds clears all three. A locked middle red stays but unlocked. Two
    /// reds stay. Vertical and depth runs both clear.
    /// </summary>
    [Theory]
    [InlineData("Box_Red 0 0 0;Box_Blue 1 0 0 hidden;Box_Red 2 0 0", "box Box_Blue 1 0 0")]
    [InlineData("Box_Red 0 0 0;Box_Red 1 0 0;Box_Red 2 0 0 hidden", "box Box_Red 0 0 0|box Box_Red 1 0 0|box Box_Red 2 0 0 hidden")]
    [InlineData("Box_Special 0 0 0;Box_Red 1 0 0;Box_Red 2 0 0", "")]
    [InlineData("Box_Red 0 0 0;Box_Red 1 0 0 locked;Box_Red 2 0 0", "box Box_Red 1 0 0")]
    [InlineData("Box_Red 0 0 0;Box_Red 1 0 0", "box Box_Red 0 0 0|box Box_Red 1 0 0")]
    [InlineData("Box_Red 0 0 0;Box_Red 0 1 0;Box_Red 0 2 0;Box_Green 2 0 0;Box_Green 2 0 1;Box_Green 2 0 2", "")]
    public void RunRules(string boxes, string left)
    {
        Start();
        Align(boxes.Split(';'));
        Run("wait 1.5");
        Assert.Equal(left, Boxes());
    }
}
