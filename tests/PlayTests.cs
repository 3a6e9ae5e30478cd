using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 7: the shipped levels played through the example.</summary>
public class PlayTests : Session
{
    [Fact]
    public void StartShowsIntroThenBuildsLevelOneWithItsTutorial()
    {
        Assert.Contains("screen Intro opened", Start());
        string shown = Run("play", "wait 3");
        Assert.Contains("HUD on", shown);
        Assert.Contains("screen LevelChange opened", shown);
        Assert.Contains("screen Tutorial opened", shown);
        Assert.Contains("level 1 credit 1", Run("board"));
    }
}
