/*
 * Does Unity's part for the game: boots the scenes, runs frames, turns a player's typed commands
 * into taps, slider moves, finger drags (through Lean Touch), the back key and focus changes, and
 * prints what the screen shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands between typed commands and the running scenes: each command becomes input or a direct
/// call, then frames run and the visible state is rendered as text.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Set once by MainScene.Boot; its fields stay null until scene 1 is built, which is why the
    /// members below test sceneController for null.
    /// </summary>
    public readonly MainScene scene;
    public bool Ended => Application.quitRequested;

    public GameHost(int? seed = null)
    {
        scene = MainScene.Boot(seed);
    }

    /// <summary>
    /// Frames are the duration divided by the fixed step, rounded; if Time.step were 0.02,
    /// Run(1.5f) would run 75 frames. Running stops early once a quit has been requested.
    /// </summary>
    public void Run(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / Time.step);
        for (int i = 0; i < frames && !Ended; i++)
            Engine.Frame();
    }

    /// <summary>Runs until the menu shows after the splash and the logo (at most ten seconds).</summary>
    public void RunStartup(Action<string> print = null)
    {
        // Each pass runs one second and prints the screen. The loop ends when the scene controller
        // exists and the logo is gone, or after ten passes whatever the state.
        for (int second = 0; second < 10 && (scene.sceneController == null || scene.logoShowing); second++)
        {
            Run(1f);
            print?.Invoke(Screen());
        }
    }

    public Scene? CurrentScreen
    {
        get
        {
            // Before scene 1 is built there is no screen to name, and Screen prints "splash" for
            // this null.
            if (scene.sceneController == null)
                return null;
            // While logoShowing is set, the logo is reported instead of the controller's scene,
            // because the logo panel is shown then.
            return scene.logoShowing ? Scene.dallefenLogo : scene.sceneController.GetScene();
        }
    }

    /// <summary>
    /// Null when there is no screen. Active(null) yields nothing, so tap and slider then find no
    /// control and report an error.
    /// </summary>
    Transform CurrentPanel => CurrentScreen is Scene s ? scene.panels[s] : null;

    /// <summary>
    /// Walks the tree depth first, parent before children, and skips an inactive object together
    /// with its whole subtree.
    /// </summary>
    static IEnumerable<GameObject> Active(Transform root)
    {
        if (root == null || !root.gameObject.activeInHierarchy)
            yield break;
        yield return root.gameObject;
        foreach (Transform child in root)
            foreach (var go in Active(child))
                yield return go;
    }

    /// <summary>Carries out one command line; returns the text to print, or null to end.</summary>
    public string Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless; a blank line returns an
        // empty string and runs no frames.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        string error = null;
        // Every accepted command is followed by this much simulated time (one second unless wait
        // sets it), so effects such as animations have progressed before the screen is printed.
        float wait = 1f;
        switch (words[0])
        {
            case "quit":
                return null;
            case "tap" when words.Length == 2:
                // Only the current panel is searched, and the first enabled button in walk order
                // with the name wins, so same-named buttons on other screens are never hit.
                var button = Active(CurrentPanel).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.name == words[1]);
                // A button that is found but not interactable gives no error and is not clicked;
                // time still passes.
                if (button == null)
                    error = "no button " + words[1] + " on this screen";
                else if (button.interactable)
                    button.onClick.Invoke();
                break;
            // A failing guard (wrong word count or unparsable value) falls through to the usage
            // text.
            case "slider" when words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                var slider = Active(CurrentPanel).Select(g => g.GetComponent<Slider>()).FirstOrDefault(s => s != null && s.name == words[1]);
                if (slider == null)
                    error = "no slider " + words[1] + " on this screen";
                else
                    slider.value = value;
                break;
            // The pool must be 0, 1 or 2, since there are three pools. Column and row only need to
            // parse; Drag does not range-check them.
            case "drag" when words.Length == 4 && int.TryParse(words[1], out var pool) && pool >= 0 && pool < 3
                    && int.TryParse(words[2], out var column) && int.TryParse(words[3], out var row):
                Drag(pool, column, row);
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                break;
            case "focus" when words.Length == 2 && (words[1] == "off" || words[1] == "on"):
                // Sends the focus change to every object, the same message the platform sends when
                // the app loses or regains focus.
                Engine.Broadcast("OnApplicationFocus", words[1] == "on");
                break;
            // TryParse writes straight into wait, so this case only replaces the default duration.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out wait):
                break;
            default:
                error = "commands: tap NAME | slider NAME VALUE | drag POOL COLUMN ROW | back | focus off|on | wait SECONDS | quit";
                break;
        }
        // Errors return at once, with no frames run.
        if (error != null)
            return error + "\n";
        Run(wait);
        return Screen();
    }

    /// <summary>A finger goes down on the pool, moves so that the shape's lowest, then leftmost block is over the cell, and lifts.</summary>
    public void Drag(int pool, int column, int row)
    {
        var game = scene.game;
        var camera = scene.camera;
        // The drag starts at the pool's screen position.
        Vector2 start = camera.WorldToScreenPoint(game.poolPositions[pool].position);
        Input.SetTouch(1, start, TouchPhase.Began);
        // The Began frame lets Lean Touch select the pool, which calls SelectBlockFromPool before
        // the shape's blocks are measured.
        Engine.Frame();
        Vector2 target = start;
        var shape = game.spawnedShapes[pool];
        // If the pool is empty or its shape is gone, target stays at start and the finger goes
        // down and up in place.
        if (shape)
        {
            // The anchor block is the lowest one, with y rounded to hundredths so that tiny float
            // differences do not break a tie, then the leftmost.
            var block = shape.GetComponent<Blocks>().blocks.OrderBy(b => Mathf.RoundToInt(b.position.y * 100)).ThenBy(b => b.position.x).First();
            // Board cells are one world unit apart from the game object's origin, so column 3, row
            // 2 lies at origin plus (3, 2).
            var cell = game.transform.position + new Vector3(column, row, 0f);
            var finger = camera.ScreenToWorldPoint(start);
            // The finger moves by the same world offset that takes the anchor block onto the cell.
            // Example: block at (1.2, -4) and cell at (-1.5, -0.5) give an offset of (-2.7, 3.5),
            // which is added to the finger's world point.
            target = camera.WorldToScreenPoint(finger + (cell - block.position));
        }
        // Ten evenly spaced Moved frames, the last exactly on target, so the shape follows the
        // finger in steps rather than jumping.
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouch(1, start + (target - start) * (i / 10f), TouchPhase.Moved);
            Engine.Frame();
        }
        // Lifting the finger releases the pool's selection, which calls DeselectBlockFromPool.
        Input.SetTouch(1, target, TouchPhase.Ended);
        Engine.Frame();
    }

    /// <summary>What the screen shows: its texts, images, sliders and buttons; on the game screen the board and pools; the popup; what was heard.</summary>
    public string Screen()
    {
        var text = new StringBuilder();
        var screen = CurrentScreen;
        text.AppendLine("== " + (screen?.ToString() ?? "splash") + " ==");
        if (screen is Scene s)
        {
            // Menu and result share one panel, so both are described from it.
            Describe(scene.panels[s], text);
            if (s == Scene.game)
            {
                // The world objects of the game (score texts, message) sit outside the canvas and
                // are described separately.
                Describe(scene.gameScene, text);
                if (scene.game.tutorialHand.activeInHierarchy)
                    text.AppendLine("tutorial hand: shown");
                Board(text);
            }
        }
        if (scene.popup != null && scene.popup.gameObject.activeInHierarchy)
            text.AppendLine("achievement popup: " + scene.language.achievementPopup.text + ": " + scene.popup.achievementName.text);
        // Consecutive plays of one clip are merged, and the music source is left out. Example:
        // place, explode1, explode1 prints "place, explode1 x2".
        var heard = new List<(string clip, int times)>();
        foreach (var h in AudioSource.heard.Where(h => h.source != "Music"))
            if (heard.Count > 0 && heard[^1].clip == h.clip)
                heard[^1] = (h.clip, heard[^1].times + 1);
            else
                heard.Add((h.clip, 1));
        if (heard.Count > 0)
            text.AppendLine("sounds: " + string.Join(", ", heard.Select(h => h.times > 1 ? h.clip + " x" + h.times : h.clip)));
        // Cleared after reporting, so each screen lists only the sounds since the previous one.
        AudioSource.heard.Clear();
        // Music counts as off when it is stopped or muted by zero volume.
        if (scene.music != null)
            text.AppendLine(scene.music.music.isPlaying && scene.music.music.volume > 0f
                ? "music: " + scene.music.music.clip.name + " at " + scene.music.music.volume.ToString("0.00", CultureInfo.InvariantCulture)
                : "music: off");
        return text.ToString();
    }

    static void Describe(Transform root, StringBuilder text)
    {
        foreach (var go in Active(root))
        {
            var label = go.GetComponent<TMP_Text>();
            var button = go.GetComponent<Button>();
            var slider = go.GetComponent<Slider>();
            var image = go.GetComponent<Image>();
            // A button prints in brackets with its own label, shown even if that label is hidden.
            // Other labels print only when enabled, not nearly transparent, and not empty.
            if (button != null)
                text.AppendLine("[" + go.name + "]" + (label != null ? " " + label.text : "") + (button.interactable ? "" : " (inactive)"));
            else if (label != null && label.enabled && label.color.a > 0.01f && label.text.Length > 0)
                text.AppendLine(go.name + ": " + label.text);
            if (slider != null)
                text.AppendLine(go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            // Images on buttons are skipped. Rotation is reported in whole degrees, and alpha only
            // when below 1.
            if (image != null && image.enabled && image.sprite != null && button == null)
                text.AppendLine(go.name + ": (" + image.sprite.name + ")"
                    + (go.transform.eulerAngles.z != 0f ? " turned " + Mathf.RoundToInt(go.transform.eulerAngles.z) + "°" : "")
                    + (image.color.a < 1f ? " alpha " + image.color.a.ToString("0.00", CultureInfo.InvariantCulture) : ""));
        }
    }

    /// <summary>
    /// A block counts as greyed when its red channel is below 0.6; shown as 'x' on the board and in
    /// the pools.
    /// </summary>
    static bool Greyed(Transform block) => block.GetComponent<SpriteRenderer>().color.r < 0.6f;

    void Board(StringBuilder text)
    {
        var game = scene.game;
        // Hints sit under hintPool, which is at the game's origin, so their rounded local
        // positions are board cells.
        var hints = new HashSet<(int, int)>();
        foreach (Transform hint in game.hintPool)
            if (hint)
                hints.Add((Mathf.RoundToInt(hint.localPosition.x), Mathf.RoundToInt(hint.localPosition.y)));
        text.AppendLine("board: grid " + scene.shop.gameGrid.sprite?.name);
        // Rows are printed from 9 down to 0 so that the top of the board comes first.
        for (int y = 9; y >= 0; y--)
        {
            text.Append(y).Append(' ');
            for (int x = 0; x < 10; x++)
            {
                var block = game.gameGridcol[x].row[y];
                // '#' is a block, 'x' a greyed block, '+' a hint on an empty cell and '.' an empty
                // cell.
                text.Append(block ? (Greyed(block) ? 'x' : '#') : hints.Contains((x, y)) ? '+' : '.').Append(x < 9 ? " " : "");
            }
            text.AppendLine();
        }
        text.AppendLine("  0 1 2 3 4 5 6 7 8 9");

        var drawn = new List<string>[3];
        for (int i = 0; i < 3; i++)
        {
            drawn[i] = new List<string> { "pool " + i + ":" };
            var shape = game.spawnedShapes[i];
            if (!shape)
                continue;
            var blocks = shape.GetComponent<Blocks>().blocks;
            // Pool shapes may be scaled, so world offsets are divided by the block size. Example:
            // scale 0.5 and block x values 0, 0.5, 1 give columns 0, 1, 2.
            float size = Math.Abs(shape.transform.lossyScale.y);
            float minX = blocks.Min(b => b.position.x), minY = blocks.Min(b => b.position.y);
            // Keys are cell coordinates relative to the shape's lower-left corner; values tell
            // whether the block is greyed.
            var cells = blocks.ToDictionary(b => (Mathf.RoundToInt((b.position.x - minX) / size), Mathf.RoundToInt((b.position.y - minY) / size)), Greyed);
            int width = cells.Keys.Max(c => c.Item1), height = cells.Keys.Max(c => c.Item2);
            for (int y = height; y >= 0; y--)
            {
                var rowText = new StringBuilder();
                for (int x = 0; x <= width; x++)
                    rowText.Append(cells.TryGetValue((x, y), out var grey) ? (grey ? 'x' : '#') : '.');
                drawn[i].Add(rowText.ToString());
            }
        }
        // The three pools are printed side by side, each padded to 10 characters, with shorter
        // pools padded by blank rows; trailing spaces are trimmed.
        int lines = drawn.Max(d => d.Count);
        for (int l = 0; l < lines; l++)
            text.AppendLine(string.Concat(drawn.Select(d => (l < d.Count ? d[l] : "").PadRight(10))).TrimEnd());
    }
}
