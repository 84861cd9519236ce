/*
 * The host's scenes, built in code as the editor's scene files would hold them: scene 0 (the
 * splash) and scene 1 (the main scene) with every object and field that the scripts read, wired as
 * the scene would be. Art and sound are named blank placeholders made here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds handles to the built objects; Build fills every field when scene 1 loads, not when Boot
/// returns.
/// </summary>
public class MainScene
{
    /// <summary>
    /// The time at which the logo clip's event moves to the menu and clears logoShowing.
    /// </summary>
    public const float LogoSeconds = 2f;

    public SceneController sceneController;
    public Game game;
    public MusicController music;
    public LanguageController language;
    public SettingsScene settings;
    public ShopScene shop;
    public AchievementsScene achievements;
    public AchievementPopup popup;
    public ResultScene result;
    public ScreenShake shake;
    public Camera camera;
    public Transform gameScene;
    public bool logoShowing = true;
    /// <summary>
    /// Maps each screen to its panel; menu and result map to the same panel.
    /// </summary>
    public readonly Dictionary<Scene, Transform> panels = new Dictionary<Scene, Transform>();

    /// <summary>Registers scene 0 (splash) and scene 1 (main), loads scene 0 and returns the main scene's handle, filled when it loads.</summary>
    public static MainScene Boot(int? seed)
    {
        // Both resets come before registering, so every boot starts from an empty engine and
        // finger list.
        Engine.Reset();
        LeanTouch.Reset();
        // Without a seed, Random keeps whatever state the engine reset leaves it in.
        if (seed.HasValue)
            UnityEngine.Random.InitState(seed.Value);
        var scene = new MainScene();
        Engine.RegisterScene(0, () => new GameObject("Splash", typeof(SplashScene)));
        // Build runs only when scene 1 loads, so the returned handle is empty until then.
        Engine.RegisterScene(1, scene.Build);
        // Loads only the splash; the main scene is built later, when scene 1 loads.
        Engine.LoadScene(0);
        return scene;
    }

    static GameObject Obj(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
    {
        var go = new GameObject(name);
        // With false, the local values are kept rather than the world pose, so x and y below are
        // relative to the parent. A null parent makes a root object.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        // Setting the active flag last lets an object be created already inactive, as the prefab
        // holder is.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : Component
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);

    /// <summary>
    /// With label set, a text component is added to the button's own object; Describe prints it
    /// inside the brackets and the language controller receives it.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick, bool label = false)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        if (label)
            button.gameObject.AddComponent<TextMeshProUGUI>();
        return button;
    }

    static Slider Sld(string name, Transform parent, UnityAction<float> onChange)
    {
        var slider = Add<Slider>(name, parent);
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    static Image Img(string name, Transform parent, Sprite sprite = null)
    {
        var image = Add<Image>(name, parent);
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// Names are the prefix plus the index, e.g. "grid0" to "grid3".
    /// </summary>
    static Sprite[] Sprites(string prefix, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = new Sprite(prefix + i);
        return sprites;
    }

    /// <summary>
    /// A clip's position in this list becomes its SoundClip id, so reordering changes which id
    /// plays which sound.
    /// </summary>
    static readonly string[] soundNames =
    {
        "click", "place", "explode1", "explode2", "explode3", "explode4", "explode5", "undo", "undoReady", "scoreCount",
        "explode6", "notEnough", "pickUp", "rewardCount", "rewardDiamonds", "achievement", "newBest", "blockBreak", "gameOver", "newBlocks",
        "diamonds"
    };

    // Cells of each shape: the first at (0,0), the others at whole offsets toward +x/+y.
    static readonly (ShapeType type, int[] cells)[] shapes =
    {
        (ShapeType.I1, new[] { 0, 0 }),
        (ShapeType.I2, new[] { 0, 0, 1, 0 }),
        (ShapeType.I3, new[] { 0, 0, 1, 0, 2, 0 }),
        (ShapeType.I4, new[] { 0, 0, 1, 0, 2, 0, 3, 0 }),
        (ShapeType.I5, new[] { 0, 0, 1, 0, 2, 0, 3, 0, 4, 0 }),
        (ShapeType.L22, new[] { 0, 0, 1, 0, 0, 1 }),
        (ShapeType.L32, new[] { 0, 0, 1, 0, 2, 0, 0, 1 }),
        (ShapeType.L33, new[] { 0, 0, 1, 0, 2, 0, 0, 1, 0, 2 }),
        (ShapeType.O22, new[] { 0, 0, 1, 0, 0, 1, 1, 1 }),
        (ShapeType.O33, new[] { 0, 0, 1, 0, 2, 0, 0, 1, 1, 1, 2, 1, 0, 2, 1, 2, 2, 2 }),
        (ShapeType.T, new[] { 0, 0, 1, 0, 2, 0, 1, 1 }),
        (ShapeType.X, new[] { 0, 0, 2, 0, 1, 1, 0, 2, 2, 2 }),
        (ShapeType.Z, new[] { 0, 0, 1, 0, 1, 1, 2, 1 }),
    };

    // (type, value, reward) in CheckAchievements' order
    static readonly (AchievementType type, int value, int reward)[] achievementTable =
    {
        (AchievementType.score, 1000, 10), (AchievementType.score, 2500, 20), (AchievementType.score, 5000, 30),
        (AchievementType.score, 10000, 50), (AchievementType.score, 20000, 100),
        (AchievementType.playedGames, 1, 10), (AchievementType.playedGames, 5, 20), (AchievementType.playedGames, 10, 30),
        (AchievementType.playedGames, 25, 50), (AchievementType.playedGames, 50, 100),
        (AchievementType.undo, 1, 10), (AchievementType.undo, 5, 20), (AchievementType.undo, 10, 30),
        (AchievementType.destroyedRows, 10, 20), (AchievementType.destroyedCols, 10, 20), (AchievementType.destroyedDoubles, 5, 30),
        (AchievementType.destroyedTriples, 3, 40), (AchievementType.destroyedQuads, 1, 50),
    };

    /// <summary>
    /// Each block carries a particle system that lasts 0.3 seconds and disables itself when it
    /// stops.
    /// </summary>
    static GameObject Block(string name, Transform parent, float x, float y)
    {
        var go = Obj(name, parent, x, y);
        go.AddComponent<Block>();
        var particles = go.AddComponent<ParticleSystem>();
        particles.main.duration = 0.3f;
        particles.main.stopAction = ParticleSystemStopAction.Disable;
        return go;
    }

    /// <summary>
    /// Reads TextConfig.json beside the program. Each top-level property must name a public
    /// TextConfig field; arrays are stored as string arrays and anything else as a string.
    /// </summary>
    public static TextConfig LoadTexts()
    {
        var config = ScriptableObject.CreateInstance<TextConfig>();
        using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TextConfig.json")));
        foreach (var property in json.RootElement.EnumerateObject())
        {
            var field = typeof(TextConfig).GetField(property.Name);
            if (property.Value.ValueKind == JsonValueKind.Array)
                field.SetValue(config, JsonSerializer.Deserialize<string[]>(property.Value.GetRawText()));
            else
                field.SetValue(config, property.Value.GetString());
        }
        return config;
    }

    /// <summary>
    /// Builds scene 1; the order of steps below fixes the order in which objects are created.
    /// </summary>
    void Build()
    {
        // Lean Touch first, so that fingers are read before the scripts use them
        new GameObject("LeanTouch", typeof(LeanTouch));

        var cameraGO = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraGO.transform.position = new Vector3(0f, 0f, -10f);
        camera = cameraGO.AddComponent<Camera>();
        // An orthographic size of 9 shows 18 world units vertically, enough for the board and the
        // pools below it.
        camera.orthographicSize = 9f;
        shake = cameraGO.AddComponent<ScreenShake>();

        var canvasGO = new GameObject("Canvas");
        var canvas = canvasGO.AddComponent<Canvas>();
        var canvasScaler = canvasGO.AddComponent<CanvasScaler>();
        var ui = canvasGO.transform;

        // Sound
        var musicGO = new GameObject("MusicController");
        // Music, effects and pitched effects use three separate sources, and only the music source
        // loops.
        music = musicGO.AddComponent<MusicController>();
        music.music = Add<AudioSource>("Music", musicGO.transform);
        music.music.loop = true;
        music.sounds = Add<AudioSource>("Sounds", musicGO.transform);
        music.pitchingSource = Add<AudioSource>("Pitching", musicGO.transform);
        music.mainMusic = new AudioClip("menuTrack1");
        music.mainMusic2 = new AudioClip("menuTrack2");
        music.soundClips = new SoundClip[soundNames.Length];
        for (int i = 0; i < soundNames.Length; i++)
            music.soundClips[i] = new SoundClip { id = i, clip = new AudioClip(soundNames[i]), volume = 1f };

        language = new GameObject("LanguageController").AddComponent<LanguageController>();
        language.textConfig = LoadTexts();

        // Game world
        gameScene = new GameObject("GameScene").transform;
        // The game origin is cell (0,0) at world (-4.5, -2.5); cells 0 to 9 lie at whole local
        // offsets, so the grid sprite at local (4.5, 4.5) is centred on the 10 by 10 board.
        var gameGO = Obj("Game", gameScene, -4.5f, -2.5f);
        game = gameGO.AddComponent<Game>();
        var gridRenderer = Add<SpriteRenderer>("Grid", gameGO.transform, 4.5f, 4.5f);
        // These holders share the game's origin, so their children's local positions are board
        // cells.
        game.placedBlocksPool = Obj("PlacedBlocks", gameGO.transform).transform;
        game.undoPool = Obj("UndoPool", gameGO.transform).transform;
        game.spawnedShapesPool = Obj("SpawnedShapes", gameGO.transform).transform;
        game.hintPool = Obj("Hints", gameGO.transform).transform;
        game.message = Obj("Message", gameGO.transform, 4.5f, 4.5f);
        game.msgText = Add<TextMeshPro>("MessageText", game.message.transform);
        game.msgScore = Add<TextMeshPro>("MessageScore", game.message.transform);
        game.tutorialMsg = Add<TutorialText>("TutorialMessage", gameGO.transform, 4.5f, 7.5f);
        game.tutorialMsg.background = Add<SpriteRenderer>("Background", game.tutorialMsg.transform);
        game.tutorialMsg.text = Add<TextMeshPro>("TutorialText", game.tutorialMsg.transform);
        // Ten columns; Board reads each as gameGridcol[x].row[y].
        game.gameGridcol = new Column[10];
        for (int i = 0; i < 10; i++)
            game.gameGridcol[i] = new Column();
        language.scoreLabel = Add<TextMeshPro>("ScoreLabel", gameScene, -2f, 8f);
        game.scoreText = Add<TextMeshPro>("Score", gameScene, -2f, 7.5f);
        language.bestScoreLabel = Add<TextMeshPro>("BestScoreLabel", gameScene, 2f, 8f);
        game.bestScoreText = Add<TextMeshPro>("BestScore", gameScene, 2f, 7.5f);
        game.tutorialHand = Add<SpriteRenderer>("Hand", gameScene).gameObject;
        // The hand, tutorial message and message box start hidden.
        game.tutorialHand.SetActive(false);
        game.tutorialMsg.gameObject.SetActive(false);
        game.message.SetActive(false);

        var pools = Obj("Pools", gameScene).transform;
        game.tutorialSpawnPool = Add<SpriteRenderer>("SpawnPool", pools, 0f, -6f);
        game.poolPositions = new Transform[3];
        game.spawnedShapes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The for loop's i is a single variable shared by every lambda, so each pool needs its
            // own copy; without it every listener would see 3.
            int pool = i;
            // Pools sit at x -3.25, 0 and 3.25 on the line y = -6, each selectable over a 3 by 3
            // area.
            var selectable = Add<LeanSelectable>("Pool" + i, pools, -3.25f + 3.25f * i, -6f);
            selectable.Size = new Vector2(3f, 3f);
            selectable.OnSelect.AddListener(finger => game.SelectBlockFromPool(pool));
            // Releasing the finger that selected a pool deselects its shape; Drag relies on this.
            selectable.OnRelease.AddListener(finger => game.DeselectBlockFromPool(pool));
            game.poolPositions[i] = selectable.transform;
        }

        // Prefabs sit under an inactive holder, so that they never run but their copies do
        var prefabs = Obj("Prefabs", null, 0f, 0f, false).transform;
        // The block prefab lives under the inactive holder, so only its copies run.
        game.blockPrefab = Block("Block", prefabs, 0f, 0f);
        game.hintPrefab = Add<SpriteRenderer>("Hint", prefabs).gameObject;
        game.blockPrefabs = new GameObject[shapes.Length];
        for (int s = 0; s < shapes.Length; s++)
        {
            var (type, cells) = shapes[s];
            var shape = Obj(type.ToString(), prefabs);
            var blocks = shape.AddComponent<Blocks>();
            blocks.type = type;
            // Cells are stored as flat x, y pairs, so the block count is half the array length.
            blocks.blocks = new Transform[cells.Length / 2];
            float maxX = 0f, maxY = 0f;
            for (int b = 0; b < cells.Length / 2; b++)
            {
                blocks.blocks[b] = Block("Block" + b, shape.transform, cells[2 * b], cells[2 * b + 1]).transform;
                maxX = Math.Max(maxX, cells[2 * b]);
                maxY = Math.Max(maxY, cells[2 * b + 1]);
            }
            // The pivot sits at the centre of the shape's bounding box: L33 reaches (2, 2), giving
            // (1, 1); I4 reaches (3, 0), giving (1.5, 0).
            blocks.pivot = Obj("Pivot", shape.transform, maxX / 2f, maxY / 2f).transform;
            game.blockPrefabs[s] = shape;
        }
        // Four block sets of three sprites each, named "block0_0" to "block3_2".
        game.blockSprites = new BlockSprites[4];
        for (int i = 0; i < 4; i++)
            game.blockSprites[i] = new BlockSprites { sprites = Sprites("block" + i + "_", 3) };

        // Screens
        Transform Panel(string name, params Scene[] scenes)
        {
            // One panel may serve several screens; each listed screen maps to it.
            var panel = Obj(name, ui).transform;
            foreach (var s in scenes)
                panels[s] = panel;
            return panel;
        }

        var logo = Panel("Logo", Scene.dallefenLogo);
        Img("StudioLogo", logo, new Sprite("logo"));
        var splashBackground = Img("SplashBackground", logo);

        // Menu and result share this panel; the result part starts inactive.
        var menuPanel = Panel("MenuScreen", Scene.menu, Scene.result);
        var menuScene = menuPanel.gameObject.AddComponent<MenuScene>();
        // These lambdas read sceneController when clicked, and it is created only at the end of
        // Build, so building the buttons first is safe.
        var playButton = Btn("Play", menuPanel, () => sceneController.MenuToGame());
        menuScene.playButtonEffect = Img("PlayEffect", playButton.transform, new Sprite("glow")).gameObject;
        language.settings = Btn("Settings", menuPanel, () => sceneController.ToSettings(), true).GetComponent<TextMeshProUGUI>();
        language.shop = Btn("Shop", menuPanel, () => sceneController.ToShop(), true).GetComponent<TextMeshProUGUI>();
        menuScene.notificationShop = Img("ShopMark", menuPanel, new Sprite("mark"));
        language.achievements = Btn("Achievements", menuPanel, () => sceneController.ToAchievements(), true).GetComponent<TextMeshProUGUI>();
        menuScene.notificationAch = Img("AchievementsMark", menuPanel, new Sprite("mark"));
        Btn("Quit", menuPanel, () => sceneController.ToQuit());
        menuScene.menu = Obj("Menu", menuPanel);
        Img("Title", menuScene.menu.transform, new Sprite("title"));
        // Result starts hidden under the shared panel, so the menu shows first.
        menuScene.result = Obj("Result", menuPanel, 0f, 0f, false);
        result = menuScene.result.AddComponent<ResultScene>();
        var rt = menuScene.result.transform;
        result.mainResult = Obj("MainResult", rt).transform;
        language.scoreResult = Text("ScoreLabel", result.mainResult);
        result.scoreText = Text("Score", result.mainResult);
        language.bestScoreResult = Text("BestScoreLabel", result.mainResult);
        result.bestScoreText = Text("BestScore", result.mainResult);
        language.rewardResult = Text("RewardLabel", result.mainResult);
        result.rewardText = Text("Reward", result.mainResult);
        // Flying reward diamonds start at RewardStart and end at the diamonds icon, at (3, 8) in
        // the result's space.
        result.startPos = Obj("RewardStart", result.mainResult, 0f, -1f).transform;
        result.diamondsText = Text("Diamonds", rt);
        result.endPos = Obj("DiamondsIcon", rt, 3f, 8f).transform;
        result.newBestScore = Obj("NewBest", result.mainResult);
        language.newBest = Text("NewBestText", result.newBestScore.transform);
        var shines = Add<ShineRotation>("Shines", result.newBestScore.transform);
        shines.shine1 = Img("Shine1", shines.transform, new Sprite("shine")).transform;
        shines.shine2 = Img("Shine2", shines.transform, new Sprite("shine")).transform;
        // Ten flying diamonds, all hidden until used.
        result.diamonds = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            result.diamonds[i] = Img("FlyingDiamond" + (i + 1), rt, new Sprite("diamond")).gameObject;
            result.diamonds[i].SetActive(false);
        }

        var gamePanel = Panel("GameScreen", Scene.game);
        var background = Img("Background", gamePanel);
        Btn("Pause", gamePanel, () => sceneController.ToPause());
        game.undoButton = Btn("Undo", gamePanel, () => game.Undo());
        game.undoButtonPS = Add<ParticleSystem>("UndoParticles", game.undoButton.transform);
        game.undoStacksText = Text("UndoCounter", game.undoButton.transform);
        Add<FPS>("FPS", gamePanel).gameObject.AddComponent<TextMeshProUGUI>();

        var pause = Panel("PauseScreen", Scene.pause);
        language.pausePause = Text("Title", pause);
        language.pauseResumeBtn = Btn("Resume", pause, () => sceneController.PauseToGame(), true).GetComponent<TextMeshProUGUI>();
        language.pauseRestartBtn = Btn("Restart", pause, () => sceneController.ToRestart(), true).GetComponent<TextMeshProUGUI>();
        language.pauseSettingsBtn = Btn("Settings", pause, () => sceneController.ToPauseSettings(), true).GetComponent<TextMeshProUGUI>();
        language.pauseBackToMenuBtn = Btn("Menu", pause, () => sceneController.GameToMenu(), true).GetComponent<TextMeshProUGUI>();

        var restart = Panel("RestartScreen", Scene.restart);
        language.restartQuestion = Text("Title", restart);
        language.restartQuestionText = Text("Text", restart);
        // Yes resets the game first, then leaves the restart question for the game.
        Btn("Yes", restart, () => { game.ResetGame(); sceneController.PauseToGame(); });
        Btn("No", restart, () => sceneController.ToPause());

        var settingsPanel = Panel("SettingsScreen", Scene.settings);
        var pauseSettings = Panel("PauseSettingsScreen", Scene.pauseSettings);
        settings = settingsPanel.gameObject.AddComponent<SettingsScene>();
        settings.langController = language;
        settings.musicController = music;
        // Six flags, in the order English, German, Spanish, French, Italian, Portuguese.
        settings.langSprites = new[] { new Sprite("flagEN"), new Sprite("flagDE"), new Sprite("flagES"), new Sprite("flagFR"), new Sprite("flagIT"), new Sprite("flagPT") };
        // The language and volume controls, alike on the settings and the pause settings screens
        (TextMeshProUGUI, Image, TextMeshProUGUI, Slider, TextMeshProUGUI, Slider) Controls(Transform panel, bool paused)
        {
            // Both screens get controls with the same names; only the paused flag passed to the
            // settings calls differs.
            var languageLabel = Text("LanguageLabel", panel);
            var flag = Img("Flag", panel);
            Btn("LangPrev", panel, () => settings.PrevLang(paused));
            Btn("LangNext", panel, () => settings.NextLang(paused));
            // The sliders ignore the value passed in, and the tuple's order matches the fields it
            // is assigned to.
            return (languageLabel, flag, Text("MusicLabel", panel), Sld("Music", panel, v => settings.SaveMusicValue(paused)),
                Text("SoundsLabel", panel), Sld("Sounds", panel, v => settings.SaveSoundsValue(paused)));
        }
        (language.language, settings.language, language.music, settings.musicSlider, language.sounds, settings.soundsSlider) = Controls(settingsPanel, false);
        language.instructionsButton = Btn("Instructions", settingsPanel, () => sceneController.ToInstructions(), true).GetComponent<TextMeshProUGUI>();
        language.aboutButton = Btn("About", settingsPanel, () => sceneController.ToAbout(), true).GetComponent<TextMeshProUGUI>();
        language.tutorialButton = Btn("Tutorial", settingsPanel, () => sceneController.TutorialQuestion(), true).GetComponent<TextMeshProUGUI>();
        Btn("ShakeType", settingsPanel, () => shake.ChangeShakeType());
        Btn("Back", settingsPanel, () => sceneController.ToMenu());
        language.pauseSettings = Text("Title", pauseSettings);
        (language.pauseLanguage, settings.pauseLanguage, language.pauseMusic, settings.pauseMusicSlider, language.pauseSounds, settings.pauseSoundsSlider) = Controls(pauseSettings, true);
        Btn("Back", pauseSettings, () => sceneController.ToPause());

        var instructions = Panel("InstructionsScreen", Scene.instructions);
        language.instructions = Text("Title", instructions);
        language.instructionsText = Text("Text", instructions);
        Btn("Back", instructions, () => sceneController.ToSettings());

        var about = Panel("AboutScreen", Scene.about);
        language.about = Text("Title", about);
        Btn("Back", about, () => sceneController.ToSettings());

        var tutorialQuestion = Panel("TutorialScreen", Scene.tutorial);
        language.tutorialQuestion = Text("Title", tutorialQuestion);
        language.tutorialQuestionText = Text("Text", tutorialQuestion);
        Btn("Yes", tutorialQuestion, () => sceneController.PlayTutorial());
        Btn("No", tutorialQuestion, () => sceneController.ToSettings());

        var quit = Panel("QuitScreen", Scene.quit);
        language.quitQuestion = Text("Title", quit);
        language.quitQuestionText = Text("Text", quit);
        Btn("Yes", quit, () => sceneController.QuitApplication());
        Btn("No", quit, () => sceneController.ToMenu(true));

        var shopPanel = Panel("ShopScreen", Scene.shop);
        shop = shopPanel.gameObject.AddComponent<ShopScene>();
        shop.languageScript = language;
        shop.splashBackground = splashBackground;
        shop.background = background;
        shop.gameGrid = gridRenderer;
        shop.backgrounds = Sprites("background", 4);
        shop.grids = Sprites("grid", 4);
        shop.spritesBG = Sprites("shopBackground", 4);
        shop.spritesGrid = Sprites("shopGrid", 4);
        shop.spritesBlocks = Sprites("shopBlocks", 4);
        shop.blockClips = new[] { new AudioClip("place0"), new AudioClip("place1"), new AudioClip("place2"), new AudioClip("place3") };
        // One price per item, matching the four sprites in each list.
        shop.prices = new[] { 0, 50, 100, 150 };
        shop.diamondsText = Text("Diamonds", shopPanel);
        language.shopUseButton = new TextMeshProUGUI[3];
        language.shopInUseButton = new TextMeshProUGUI[3];
        var shopImages = new Image[3];
        var shopPrices = new TextMeshProUGUI[3];
        // Each category holds its buy, use and in-use buttons in that order.
        var shopButtons = new GameObject[3][];
        string[] categories = { "BG", "Grid", "Blocks" };
        // For each category the actions are previous, next and a main action; index 2 is shared by
        // the buy, use and in-use buttons.
        UnityAction[][] shopActions =
        {
            new UnityAction[] { shop.PrevBG, shop.NextBG, shop.ButtonBG },
            new UnityAction[] { shop.PrevGrid, shop.NextGrid, shop.ButtonGrid },
            new UnityAction[] { shop.PrevBlocks, shop.NextBlocks, shop.ButtonBlocks },
        };
        var labels = new TextMeshProUGUI[3];
        for (int c = 0; c < 3; c++)
        {
            var category = categories[c];
            labels[c] = Text(category + "Label", shopPanel);
            shopImages[c] = Img(category + "Preview", shopPanel);
            Btn("Prev" + category, shopPanel, shopActions[c][0]);
            Btn("Next" + category, shopPanel, shopActions[c][1]);
            var buy = Btn("Buy" + category, shopPanel, shopActions[c][2], true);
            var use = Btn("Use" + category, shopPanel, shopActions[c][2], true);
            var inUse = Btn("InUse" + category, shopPanel, shopActions[c][2], true);
            shopPrices[c] = buy.GetComponent<TextMeshProUGUI>();
            language.shopUseButton[c] = use.GetComponent<TextMeshProUGUI>();
            language.shopInUseButton[c] = inUse.GetComponent<TextMeshProUGUI>();
            shopButtons[c] = new[] { buy.gameObject, use.gameObject, inUse.gameObject };
        }
        // Labels go to the language controller, which fills their text.
        language.shopBG = labels[0];
        language.shopGrid = labels[1];
        language.shopBlocks = labels[2];
        (shop.spriteBG, shop.spriteGrid, shop.spriteBlocks) = (shopImages[0], shopImages[1], shopImages[2]);
        (shop.priceBG, shop.priceGrid, shop.priceBlocks) = (shopPrices[0], shopPrices[1], shopPrices[2]);
        (shop.buttonBG, shop.buttonGrid, shop.buttonBlocks) = (shopButtons[0], shopButtons[1], shopButtons[2]);
        Btn("Back", shopPanel, () => sceneController.ToMenu());

        var achievementsPanel = Panel("AchievementsScreen", Scene.achievements);
        achievements = achievementsPanel.gameObject.AddComponent<AchievementsScene>();
        achievements.langController = language;
        achievements.diamonds = Text("Diamonds", achievementsPanel);
        achievements.diamondsEndPos = Obj("DiamondsIcon", achievementsPanel, 3f, 8f).transform;
        achievements.diamondsPool = Obj("FlyingDiamonds", achievementsPanel).transform;
        // The diamond prefab sits under the inactive holder and is also hidden itself.
        achievements.diamondPrefab = Img("Diamond", prefabs, new Sprite("diamond")).gameObject;
        achievements.diamondPrefab.SetActive(false);
        achievements.allAchievements = new Achievement[achievementTable.Length];
        for (int i = 0; i < achievementTable.Length; i++)
        {
            // Names are numbered from 1, while ids and list positions start at 0.
            string n = (i + 1).ToString();
            // Achievements stack one unit apart, going downward.
            var a = Add<Achievement>("Achievement" + n, achievementsPanel, 0f, -i);
            (a.type, a.value, a.reward) = achievementTable[i];
            a.id = i;
            a.achievementsScript = achievements;
            achievements.allAchievements[i] = a;
            a.diamondsStartPos = a.transform;
            var locked = Obj("Locked" + n, a.transform);
            var claim = Obj("ClaimState" + n, a.transform);
            var claimed = Obj("Claimed" + n, a.transform);
            // The states are locked, ready to claim and claimed, in that order.
            a.achievementStates = new[] { locked, claim, claimed };
            a.progressText = Text("Progress" + n, locked.transform);
            // The bar shows progress only, so its change listener does nothing.
            a.progressBar = Sld("Bar" + n, locked.transform, v => { });
            a.progressBarFill = Img("BarFill" + n, a.progressBar.transform, new Sprite("fill"));
            a.texts = new[]
            {
                Text("Text" + n, a.transform), Text("ClaimedText" + n, claimed.transform), Text("ClaimText" + n, claim.transform),
                Btn("Claim" + n, claim.transform, a.ClaimReward, true).GetComponent<TextMeshProUGUI>(), Text("Reward" + n, claimed.transform),
                Text("Number" + n, a.transform)
            };
        }
        Btn("Back", achievementsPanel, () => sceneController.ToMenu());
        settings.achievementsScene = achievements;

        // The popup is a root world object above the view at y = 12, outside the canvas.
        var popupGO = Obj("AchievementPopup", null, 0f, 12f);
        popup = popupGO.AddComponent<AchievementPopup>();
        language.achievementPopup = Add<TextMeshPro>("PopupTitle", popupGO.transform);
        popup.achievementName = Add<TextMeshPro>("AchievementName", popupGO.transform);
        popup.okImage = Add<SpriteRenderer>("Tick", popupGO.transform).transform;
        achievements.achievementPopup = popup;

        game.languageController = language;
        game.achievementScript = achievements;
        menuScene.achievementsScript = achievements;
        menuScene.shopScript = shop;

        shake.canvas = canvas;
        // Shaking moves the canvas, the board and the pools.
        shake.grid = gameGO.transform;
        shake.pools = new[] { pools };

        // The scene controller, with the animator whose clips call back into it
        var controllerGO = new GameObject("SceneController");
        var animator = controllerGO.AddComponent<Animator>();
        sceneController = controllerGO.AddComponent<SceneController>();
        game.sceneController = sceneController;
        sceneController.canvasScaler = canvasScaler;
        sceneController.gameScene = gameScene;
        sceneController.gameScript = game;
        sceneController.menuScript = menuScene;
        sceneController.settingsScript = settings;
        sceneController.resultScript = result;
        sceneController.shopScript = shop;
        sceneController.achievementsScript = achievements;
        // At second 1 of the menuScene clip, the animator calls both result effects.
        animator.AddEvent("menuScene", 1f, sceneController.ShakeResult);
        animator.AddEvent("menuScene", 1f, sceneController.NewBestScoreResult);
        // After LogoSeconds the logo clip moves to the menu and clears logoShowing, which ends
        // RunStartup's wait.
        animator.AddEvent("logo", LogoSeconds, () => { sceneController.DallefenToMenu(); logoShowing = false; });
        // Starting the logo clip is the last step, so every field it calls into is already set.
        animator.SetTrigger("logo");
    }
}
