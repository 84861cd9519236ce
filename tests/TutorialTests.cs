/*
 * Drives the first-play tutorial through a fixed script of drags and waits. It checks the
 * tutorial's messages, the cleared forceTutorial flag and a replay started from settings. It also
 * checks that the first step ignores drags from the wrong pool or to the wrong spot.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// Order matters because each entry answers the tutorial's current step. In "drag p x y", p
    /// picks a pool shape and x y a board position, which the pool-and-spot test relies on.
    /// </summary>
    static readonly string[] moves =
    {
        "drag 0 4 4", "drag 2 4 4", "drag 1 4 4", "wait 4", "drag 0 0 0", "drag 1 2 0", "drag 2 5 0",
        "drag 0 0 3", "drag 1 3 3", "drag 2 6 3", "drag 0 1 6", "wait 1",
    };

    [Fact]
    public void TheFirstPlayRunsTheTutorialToItsEndAndSettingsCanRunItAgain()
    {
        var host = Play.Start();
        var screen = host.Execute("tap Play");
        Assert.Contains("tutorial hand: shown", screen);
        Assert.Contains("4 . . . . + + . . . .", screen);

        // The outputs of all commands are joined so that a message shown at any step can be found.
        var said = "";
        foreach (var move in moves)
            said += host.Execute(move);
        Assert.Contains("TutorialText: New shapes appear when all three are placed.", said);
        Assert.Contains("TutorialText: Clear rows and columns together to score more.", said);
        Assert.Contains("TutorialText: After ten moves you can undo your last move.", said);

        said = host.Execute("tap Undo") + host.Execute("wait 2");
        Assert.Contains("TutorialText: Tutorial complete. Good luck!", said);
        Assert.Contains("TutorialText: Your game is saved after every move.", said);
        // The default of 1 makes a missing key fail, so passing proves the flag was written as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("forceTutorial", 1));

        host.Execute("tap Pause");
        host.Execute("tap Menu");
        host.Execute("tap Settings");
        host.Execute("tap Tutorial");
        // Replaying asks for confirmation, and "tap Yes" returns to the game showing the same
        // first tutorial row.
        screen = host.Execute("tap Yes");
        Assert.Equal(Scene.game, host.CurrentScreen);
        Assert.Contains("4 . . . . + + . . . .", screen);
    }

    [Fact]
    public void TheFirstStepsTakeOnlyTheirPoolAndTheirSpot()
    {
        var host = Play.Start();
        var start = Saved.Board(host.Execute("tap Play"));

        // Pool 1 at the right spot, then pool 0 at the wrong spot, both leave the board unchanged
        // with score 0. Only pool 0 at 4 4 is accepted and scores 300.
        Assert.Equal(start, Saved.Board(host.Execute("drag 1 4 4")));
        Assert.Equal(start, Saved.Board(host.Execute("drag 0 0 0")));
        Assert.Equal(0, host.scene.game.score);
        Assert.Contains("Score: 300", host.Execute("drag 0 4 4"));
    }
}
