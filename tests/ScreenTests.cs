/*
 * Walks the screen controller through the host. It covers pausing by the button, the back key or
 * losing focus, restart with its confirm, and settings and menu from pause. It also covers the
 * quit dialog, the back key on each screen, and controller calls made from a screen that does not
 * allow them. Each step is checked through host.CurrentScreen or controller.GetScene().
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void PauseByButtonBackKeyOrFocusResumeRestartSettingsAndMenu()
    {
        var host = Play.Game();
        host.Execute("tap Pause");
        Assert.Equal(Scene.pause, host.CurrentScreen);
        host.Execute("tap Resume");
        // Back from the game pauses it, and back from pause resumes.
        host.Execute("back");
        Assert.Equal(Scene.pause, host.CurrentScreen);
        host.Execute("back");
        host.Execute("drag 0 0 0");
        // Losing focus pauses even right after a drop.
        host.Execute("focus off");
        Assert.Equal(Scene.pause, host.CurrentScreen);

        host.Execute("tap Restart");
        // No on the restart dialog returns to pause; Yes restarts on an empty board.
        host.Execute("tap No");
        Assert.Equal(Scene.pause, host.CurrentScreen);
        host.Execute("tap Restart");
        var screen = host.Execute("tap Yes");
        Assert.Equal(Scene.game, host.CurrentScreen);
        Assert.DoesNotContain("#", Saved.Board(screen).Split("pool 0")[0]);

        host.Execute("tap Pause");
        host.Execute("tap Settings");
        screen = host.Execute("slider Sounds 0.3");
        // Settings opened from pause is its own screen, pauseSettings, and the slider sets the
        // sounds source volume directly.
        Assert.Equal(Scene.pauseSettings, host.CurrentScreen);
        Assert.Equal(0.3f, host.scene.music.sounds.volume, 3);
        host.Execute("tap Back");
        host.Execute("tap Menu");
        Assert.Equal(Scene.menu, host.CurrentScreen);
        // Going to the menu leaves no shape in any pool.
        Assert.All(host.scene.game.spawnedShapes, s => Assert.False(s));
    }

    [Fact]
    public void PausingWhileAShapeIsLiftedSendsItBackToItsPool()
    {
        var host = Play.Game();
        var game = host.scene.game;
        var pool = game.poolPositions[0].position;
        // The touch begins on pool 0's screen point, and half a second of frames lifts the shape.
        Input.SetTouch(1, host.scene.camera.WorldToScreenPoint(pool), TouchPhase.Began);
        host.Run(0.5f);
        Assert.True(game.IsBlockSelected());

        host.Execute("focus off");
        // The finger is released while paused, so resuming must put the shape back itself; a z of
        // -0.5 and a y scale of 0.5 are the values the test expects of a shape resting in its
        // pool.
        Input.SetTouch(1, Vector2.zero, TouchPhase.Ended);
        host.Execute("tap Resume");

        Assert.False(game.IsBlockSelected());
        Assert.True(game.spawnedShapes[0]);
        Assert.Equal(-0.5f, game.spawnedShapes[0].transform.position.z);
        Assert.Equal(0.5f, game.spawnedShapes[0].transform.localScale.y);
    }

    [Fact]
    public void QuitAsksFirstNoReturnsToTheMenuYesEndsTheProgram()
    {
        var host = Play.Start();
        // Back on the menu opens the quit dialog.
        host.Execute("back");
        Assert.Equal(Scene.quit, host.CurrentScreen);
        host.Execute("tap No");
        Assert.Equal(Scene.menu, host.CurrentScreen);
        host.Execute("tap Quit");
        host.Execute("tap Yes");
        Assert.True(host.Ended);
    }

    [Fact]
    public void TheBackKeyMovesBackFromEveryScreen()
    {
        var host = Play.Start();
        (string tap, Scene shown, Scene back)[] steps =
        {
            ("tap Settings", Scene.settings, Scene.menu), ("tap Shop", Scene.shop, Scene.menu),
            ("tap Achievements", Scene.achievements, Scene.menu),
        };
        foreach (var (tap, shown, back) in steps)
        {
            host.Execute(tap);
            Assert.Equal(shown, host.CurrentScreen);
            host.Execute("back");
            Assert.Equal(back, host.CurrentScreen);
        }
        // Each of these opens from settings; the first back returns there and the second goes to
        // the menu, ready for the next tap Settings.
        foreach (var tap in new[] { "tap Instructions", "tap About", "tap Tutorial" })
        {
            host.Execute("tap Settings");
            host.Execute(tap);
            host.Execute("back");
            Assert.Equal(Scene.settings, host.CurrentScreen);
            host.Execute("back");
        }
        host.Execute("tap Play");
        // In the game, back pauses; back from settings or from the restart dialog opened from
        // pause lands on pause again.
        host.Execute("back");
        host.Execute("tap Settings");
        host.Execute("back");
        Assert.Equal(Scene.pause, host.CurrentScreen);
        host.Execute("tap Restart");
        host.Execute("back");
        Assert.Equal(Scene.pause, host.CurrentScreen);
    }

    [Fact]
    public void ACallFromAScreenThatDoesNotAllowItChangesNothing()
    {
        var host = Play.Start();
        var controller = host.scene.sceneController;

        // From the menu none of these calls apply, so the scene stays menu.
        controller.ToPause();
        controller.GameToMenu();
        controller.ToRestart();
        controller.PauseToGame();
        controller.ToInstructions();
        controller.PlayTutorial();
        Assert.Equal(Scene.menu, controller.GetScene());

        host.Execute("tap Settings");
        controller.MenuToGame();
        controller.ToShop();
        controller.ToQuit();
        Assert.Equal(Scene.settings, controller.GetScene());
        // No spawned shapes show that MenuToGame from settings did not start a game.
        Assert.False(host.scene.game.spawnedShapes[0]);
    }
}
