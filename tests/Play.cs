using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, each run with its own PlayerPrefs file.
static class Play
{
    public static GameHost Start(Action setPrefs = null, bool newFile = true)
    {
        if (newFile)
        {
            var file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
        }
        setPrefs?.Invoke();
        var host = new GameHost(1);
        host.RunStartup();
        return host;
    }

    // A player who has done the tutorial
    public static GameHost Game(Action setPrefs = null)
    {
        var host = Start(() => { PlayerPrefs.SetInt("forceTutorial", 0); setPrefs?.Invoke(); });
        host.Execute("tap Play");
        return host;
    }
}

// A saved game: the board as printed (row 9 first, '#' a block), the pool shapes as (pool, rotation,
// shape, mirror), the score and the undo count.
static class Saved
{
    public static void Game(string[] board, (int pool, int rotation, ShapeType type, int mirror)[] shapes, int score = 0, int undo = 0)
    {
        var blocks = new int[100];
        for (int x = 0; x < 10; x++)
            for (int y = 0; y < 10; y++)
                blocks[x * 10 + y] = board[9 - y][x] == '#' ? 1 : 0;
        PlayerPrefsX.SetIntArray("savedBlocks", blocks);
        for (int i = 0; i < 3; i++)
            PlayerPrefsX.SetIntArray("savedShape" + (i + 1), new[] { -1 });
        foreach (var s in shapes)
            PlayerPrefsX.SetIntArray("savedShape" + (s.pool + 1), new[] { s.pool, s.rotation, (int)s.type, s.mirror });
        PlayerPrefsX.SetIntArray("savedBlocksUndo", new int[100]);
        PlayerPrefsX.SetIntArray("savedShapeUndo", new[] { -1 });
        PlayerPrefsX.SetIntArray("savedShapeUndoPosition", new[] { -1 });
        PlayerPrefs.SetInt("savedScore", score);
        PlayerPrefs.SetInt("savedUndo", undo);
        PlayerPrefs.SetInt("gameSaved", 1);
    }

    // The board and the pools as printed
    public static string Board(string screen)
    {
        var board = screen.Substring(screen.IndexOf("board:"));
        int end = board.IndexOf("\nsounds:");
        return end < 0 ? board.Substring(0, board.IndexOf("\nmusic:")) : board.Substring(0, end);
    }
}
