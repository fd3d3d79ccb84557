/*
 * Drives the title screen and lobby with pad scripts and checks the screens shown, the ready list
 * text, the countdown, the game start with a late pad, and quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SceneZeroLoadsTheTitleScreen()
    {
        Play.Script("run 2");
        Assert.True(Play.Find("Menu/TitleScreen").activeInHierarchy);
        Assert.False(Play.Find("Menu/ReadyScreen").activeInHierarchy);
    }

    [Fact]
    public void TheLobbyMarksPlayersReadyCountsDownAndStartsTheGame()
    {
        // Player 3 readies with A and withdraws with B, so only player 1 stays Ready.
        Play.Script("run 2", "pad 1 start", "run 1", "pad 1 a", "pad 3 a", "run 1", "pad 3 b", "run 1");
        Text list = Play.Find("Menu/ReadyScreen/PlayerReadyList").GetComponent<Text>(), timer = Play.Find("Menu/ReadyScreen/TimerText").GetComponent<Text>();
        Assert.False(Play.Find("Menu/TitleScreen").activeInHierarchy);
        Assert.Equal("Player 1 Ready\nPlayer 2 Not Ready\nPlayer 3 Not Ready\nPlayer 4 Not Ready\n", list.text);
        Play.More("pad 2 a", "pad 3 a", "pad 4 a", "run 10");
        Assert.Equal("Player 1 Ready\nPlayer 2 Ready\nPlayer 3 Ready\nPlayer 4 Ready\n", list.text);
        Assert.Equal("3", timer.text);
        // One player withdrawing clears the countdown text; readying again restarts it at 3.
        Play.More("pad 4 b", "run 1");
        Assert.Equal("", timer.text);
        Play.More("pad 4 a", "run 10");
        Assert.Equal("3", timer.text);
        // Each number of the countdown lasts 50 frames here, and no human exists until it runs
        // out.
        Play.More("run 50");
        Assert.Equal("2", timer.text);
        Play.More("run 50");
        Assert.Equal("1", timer.text);
        Assert.Empty(Play.Tagged("Player"));
        Play.More("run 46");
        Assert.False(Play.Find("Menu").activeSelf);
        Assert.Equal(4, Play.Tagged("Player").Length);
    }

    [Fact]
    public void APadPluggedInLateDrivesItsOwnPlayerInTheLobbyAndInTheGame()
    {
        Play.Script("seed 7", "pad 2 off", "pad 3 off", "pad 4 off", "run 2", "pad 1 start", "run 10", "pad 1", "pad 2", "run 2", "pad 1 a", "run 1");
        // Pads 3 and 4, still off, show Ready, while pad 2, turned on after the title screen,
        // shows Not Ready.
        Assert.Equal("Player 1 Ready\nPlayer 2 Not Ready\nPlayer 3 Ready\nPlayer 4 Ready\n", Play.Find("Menu/ReadyScreen/PlayerReadyList").GetComponent<Text>().text);
        Play.More("pad 2 a", "run 157", "pad 1", "pad 2", "run 20", "pad 3 rx=1", "run 10");
        // Ten frames of full right stick on pad 3 turn Human3 to a heading of 80 degrees, compared
        // to 3 decimal places.
        Assert.Equal(80, Play.Find("Human3(Clone)").transform.eulerAngles.y, 3);
    }

    [Theory]
    [InlineData("QuitButton")]
    [InlineData("ExitButton")]
    public void TheMenuButtonsQuit(string button)
    {
        Play.Script("run 2");
        Assert.False(Engine.Quit);
        Play.More("press Menu/TitleScreen/" + button);
        Assert.True(Engine.Quit);
    }
}
