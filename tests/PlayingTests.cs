/*
 * Plays saved boards through the host and checks placing shapes. Filled lines clear and score,
 * with a message and a saved best, and points grow with the number of lines cleared at once. A
 * drop over blocks or off the board sends the shape back untouched. A board where nothing fits
 * greys out and leads to the result screen with its reward. "drag p x y" drops pool p's shape on
 * cell (x, y).
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayingTests
{
    /// <summary>
    /// Printed with row 9 first, so the last string is row 0: column 0 is full in rows 1 to 9 and
    /// row 0 in columns 1 to 9, leaving cell (0, 0) as the one gap in both lines.
    /// </summary>
    public static readonly string[] crossBoard =
    {
        "#.........", "#.........", "#.........", "#.........", "#.........",
        "#.........", "#.........", "#.........", "#.........", ".#########",
    };

    [Fact]
    public void PlacingAShapeClearsTheRowAndColumnItFillsScoresAndRefillsThePools()
    {
        var host = Play.Game(() => Saved.Game(crossBoard, new[] { (0, 0, ShapeType.I1, 1) }));
        var game = host.scene.game;

        var screen = host.Execute("drag 0 0 0");

        // Two lines at once give 300 with the message Great, matching the two-line case of the
        // theory below.
        Assert.Equal(300, game.score);
        Assert.Contains("MessageText: Great", screen);
        Assert.Contains("MessageScore: +300", screen);
        Assert.Contains("explode2", screen);
        Assert.Equal(300, PlayerPrefs.GetInt("bestScore"));
        // Every cell is empty and every pool refilled after the clear.
        Assert.All(game.gameGridcol, c => Assert.All(c.row, b => Assert.True(b == null)));
        Assert.All(game.spawnedShapes, s => Assert.True(s));
    }

    // The shape fills rows 0-2 and columns 0-2; holes on the diagonal block the other lines, and holes at
    // (9, y) and (x, 9) block as many of those six as needed.
    [Theory]
    [InlineData(1, 100, "")]
    [InlineData(2, 300, "Great")]
    [InlineData(3, 600, "Cool")]
    [InlineData(4, 1000, "Amazing")]
    [InlineData(5, 2000, "Fantastic")]
    [InlineData(6, 3000, "Perfect!!!")]
    public void LinesClearedAtOnceScoreByTheirCount(int lines, int points, string message)
    {
        int blocked = 6 - lines;
        var rows = Enumerable.Range(0, 10).Select(i => 9 - i).Select(y => new string(Enumerable.Range(0, 10).Select(x =>
            (x < 3 && y < 3) || (x == y && x > 2) || (x == 9 && y < System.Math.Min(blocked, 3)) || (y == 9 && x < blocked - 3) ? '.' : '#').ToArray())).ToArray();
        var host = Play.Game(() => Saved.Game(rows, new[] { (0, 0, ShapeType.O33, 1) }));
        Assert.Contains("0 + + + #", host.Screen());

        host.Execute("drag 0 0 0");

        Assert.Equal(points, host.scene.game.score);
        Assert.Equal(message, host.scene.game.msgText.text);
    }

    [Fact]
    public void ADropOverBlocksOrOffTheBoardSendsTheShapeBack()
    {
        var host = Play.Game(() => Saved.Game(crossBoard, new[] { (0, 0, ShapeType.I2, 1) }));
        var game = host.scene.game;
        var shape = game.spawnedShapes[0];
        var before = Saved.Board(host.Screen());

        var overBlocks = host.Execute("drag 0 0 4");
        var offBoard = host.Execute("drag 0 9 0");

        // The same shape object sits in pool 0 afterwards, the board is unchanged and no points
        // were scored; cell (0, 4) is a block in the cross board's column 0, and (9, 0) sits at
        // the right edge.
        Assert.Same(shape, game.spawnedShapes[0]);
        Assert.Equal(before, Saved.Board(overBlocks));
        Assert.Equal(before, Saved.Board(offBoard));
        Assert.Equal(0, game.score);
    }

    [Fact]
    public void WhenNothingFitsTheBoardGreysOutAndTheResultCountsTheScoreAndPaysTheReward()
    {
        // String i is printed row 9 - i and has its gap at x 9 - i, so the gaps run along x equal
        // to y; no two gaps touch, so the 3x3 shape in pool 1 fits nowhere and the game is over on
        // load.
        var diagonal = Enumerable.Range(0, 10).Select(i => new string('#', 9 - i) + "." + new string('#', i)).ToArray();
        var host = Play.Game(() => Saved.Game(diagonal, new[] { (1, 0, ShapeType.O33, 1) }, score: 500));

        Assert.True(host.scene.game.GetGameOver());
        var greyed = Saved.Board(host.Screen());
        // Greyed cells print as x, both on the board and in the pool's shape.
        Assert.Contains("x", greyed.Split("pool 0")[0]);
        Assert.Contains("xxx", greyed.Split("pool 0")[1]);
        var screen = host.Execute("wait 8");

        Assert.Equal(Scene.result, host.CurrentScreen);
        Assert.Contains("Score: 500", screen);
        // The reward of 50 on a score of 500 is also the whole diamond count, since the run
        // started with no diamonds; the best score is new for the same reason, and gameSaved 0
        // makes the next Play start on an empty board.
        Assert.Contains("Reward: 50", screen);
        Assert.Contains("Diamonds: 50", screen);
        Assert.Contains("NewBestText: NEW BEST!", screen);
        Assert.Equal(50, PlayerPrefs.GetInt("diamonds"));
        Assert.Equal(1, PlayerPrefs.GetInt("playedGames"));
        Assert.Equal(0, PlayerPrefs.GetInt("gameSaved"));

        screen = host.Execute("tap Play");
        Assert.DoesNotContain("#", Saved.Board(screen).Split("pool 0")[0]);
    }
}
