/*
 * Checks when undo becomes available, what it restores and the per-move save that a later run
 * loads. Saved.Game builds a chosen position, and Saved.Board extracts the board text from the
 * screen.
 */
using UnityEngine;
using Xunit;

public class UndoAndSaveTests
{
    [Fact]
    public void AfterTenPlacementsUndoBringsBackTheShapeTheClearedLineAndTheScore()
    {
        // The last row has every cell filled except the first, so one placement there can clear a
        // line.
        var rows = new[] { "..........", "..........", "..........", "..........", "..........", "..........", "..........", "..........", "..........", ".#########" };
        // With undo at 9, the single drag that follows is the tenth placement and makes undo
        // ready.
        var host = Play.Game(() => Saved.Game(rows, new[] { (0, 0, ShapeType.I1, 1) }, score: 40, undo: 9));
        var game = host.scene.game;
        var before = Saved.Board(host.Screen());

        host.Execute("drag 0 0 0");
        var ready = host.Execute("wait 1");

        // Score rises from 40 to 140 after the placement and its cleared line. Undo must return it
        // to exactly 40.
        Assert.Equal(140, game.score);
        Assert.Contains("[Undo]\n", ready);
        Assert.Contains("undoReady", ready);

        var undone = host.Execute("tap Undo");

        Assert.Equal(40, game.score);
        Assert.Equal(ShapeType.I1, game.spawnedShapes[0].GetComponent<Blocks>().type);
        // Only the text before "pool 0" is compared, so the board must match while the pool
        // listing may differ.
        Assert.Equal(before.Split("pool 0")[0], Saved.Board(undone).Split("pool 0")[0]);
        Assert.Contains("[Undo] (inactive)", undone);
        Assert.Contains("UndoCounter: 10", undone);
        Assert.Equal(1, PlayerPrefs.GetInt("undoUsed"));
    }

    [Fact]
    public void UndoDoesNothingBeforeTenPlacements()
    {
        var host = Play.Game();
        var game = host.scene.game;
        host.Execute("drag 0 0 0");
        var board = Saved.Board(host.Screen());

        // After one placement, calling Undo directly changes neither the board nor undoUsed, even
        // after a second of updates.
        game.Undo();
        host.Run(1f);

        Assert.Equal(board, Saved.Board(host.Screen()));
        Assert.Equal(0, PlayerPrefs.GetInt("undoUsed"));
    }

    [Fact]
    public void AGameIsSavedAfterEachMoveAndPlayInTheNextRunRestoresIt()
    {
        var host = Play.Game();
        host.Execute("drag 0 0 0");
        var screen = host.Execute("drag 1 5 5");

        // With newFile: false, the second run keeps the data saved by the first host, so Play
        // restores that game instead of starting fresh.
        var next = Play.Start(newFile: false);
        var restored = next.Execute("tap Play");

        Assert.Equal(Saved.Board(screen), Saved.Board(restored));
        Assert.Equal(host.scene.game.score, next.scene.game.score);
        Assert.Contains("UndoCounter: 8", restored);
    }
}
