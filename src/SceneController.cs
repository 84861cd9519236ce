/*
 * Acts as the navigation state machine for the UI. The current screen is held in scene, and each
 * transition method first checks that scene is one it may be entered from, then updates scene,
 * prepares the target screen's script, plays the menu click and fires the matching Animator
 * trigger. blockTouch stays true until Start has cached the Animator, so touch-driven transitions
 * are ignored before that. Escape maps each screen to its parent through BackButton, and losing
 * application focus pauses a running game. Awake also sets the frame rate and adapts canvas
 * scaling to very tall screens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Static instance other scripts reach this controller through; the first Awake claims it.
    /// </summary>
    public static SceneController sceneController;
    public CanvasScaler canvasScaler;
    public Transform gameScene;
    [Header("Scripts")]
    public Game gameScript;
    public MenuScene menuScript;
    public SettingsScene settingsScript;
    public ResultScene resultScript;
    public ShopScene shopScript;
    public AchievementsScene achievementsScript;

    private Scene scene;
    private Animator sceneAnimator;
    private bool blockTouch = true;

    private void Awake()
    {
        // Singleton
        if (sceneController != null)
        {
            // Destroys only this component and Awake keeps going, so the frame-rate and scaling
            // setup below still runs for the duplicate.
            Destroy(this);
        }
        else
        {
            sceneController = this;
        }

        Application.targetFrameRate = 60;

        // An aspect of 0.5 or less means the screen is at least twice as tall as wide, e.g.
        // 1080×2340 gives about 0.46; such screens blend width and height matching and shrink the
        // game board to 95 %.
        if (Camera.main.aspect <= 0.5f)
        {
            canvasScaler.matchWidthOrHeight = 0.55f;
            gameScene.localScale = new Vector3(0.95f, 0.95f, 1f);
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 1.0f;
            gameScene.localScale = Vector3.one;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // blockTouch is cleared only after this, so transitions guarded by it never run before the
        // Animator is cached.
        sceneAnimator = GetComponent<Animator>();
        menuScript.SetNotificationMarks();
        scene = Scene.menu;
        blockTouch = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButton();
        }
    }

    public Scene GetScene()
    {
        return scene;
    }

    /// <summary>
    /// Only valid from the tutorial screen; it clears the saved-game flag and starts a game with
    /// true, the same value MenuToGame passes while forceTutorial is 1.
    /// </summary>
    public void PlayTutorial()
    {
        if (scene != Scene.tutorial)
        {
            return;
        }

        PlayerPrefs.SetInt("gameSaved", 0);
        scene = Scene.game;
        gameScript.StartGame(true);
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("gameScene");
    }

    public void TutorialQuestion()
    {
        if (scene != Scene.settings)
        {
            return;
        }

        scene = Scene.tutorial;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("tutorialScene");
    }

    public void MenuToGame()
    {
        if (blockTouch)
        {
            return;
        }

        if (scene != Scene.menu && scene != Scene.result)
        {
            return;
        }

        scene = Scene.game;
        
        // forceTutorial defaults to 1 when absent, so a fresh install starts its first game with
        // true; any other stored value starts with false.
        if(PlayerPrefs.GetInt("forceTutorial", 1) == 1)
        {
            gameScript.StartGame(true);
        }
        else
        {
            gameScript.StartGame(false);
        }

        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("gameScene");
    }

    /// <summary>
    /// Only reachable from pause; it tears down the game and swaps the result panel back to the
    /// menu panel before the transition.
    /// </summary>
    public void GameToMenu()
    {
        if(scene != Scene.pause)
        {
            return;
        }

        gameScript.ClearGame();
        menuScript.result.SetActive(false);
        menuScript.menu.SetActive(true);
        menuScript.SetNotificationMarks();
        scene = Scene.menu;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("menuScene");
    }

    /// <summary>
    /// Accepted from the menu, the result screen and the three screens opened from settings, so
    /// their back action lands here; SetValues(false) fills the main settings controls, not the
    /// pause copies.
    /// </summary>
    public void ToSettings()
    {
        if (blockTouch)
        {
            return;
        }

        if (scene != Scene.menu && scene != Scene.instructions && scene != Scene.about 
            && scene != Scene.result && scene != Scene.tutorial)
        {
            return;
        }

        scene = Scene.settings;
        settingsScript.SetValues(false);
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("settingsScene");
    }

    public void ToShop()
    {
        if (blockTouch)
        {
            return;
        }

        if (scene != Scene.menu && scene != Scene.result)
        {
            return;
        }

        scene = Scene.shop;
        shopScript.SetValues();
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("shopScene");
    }

    /// <summary>
    /// dontSet true leaves the menu and result panels as they are, which BackButton uses when
    /// closing the quit dialog so the panel shown before it reappears; scene becomes menu either
    /// way.
    /// </summary>
    public void ToMenu(bool dontSet = false)
    {
        // nie kasować tego, android później wysypuje się
        if(scene != Scene.pause && scene != Scene.settings && scene != Scene.achievements 
            && scene != Scene.shop && scene != Scene.quit)
        {
            return;
        }

        if(scene != Scene.dallefenLogo)
        {
            MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
        }

        if (dontSet == false)
        {
            menuScript.result.SetActive(false);
            menuScript.menu.SetActive(true);
            menuScript.SetNotificationMarks();
        }

        scene = Scene.menu;
        
        sceneAnimator.SetTrigger("menuScene");
    }

    /// <summary>
    /// Sets the menu state with no guard and clears, rather than sets, the menuScene trigger, so a
    /// trigger queued earlier does not fire.
    /// </summary>
    public void DallefenToMenu()
    {
        menuScript.SetNotificationMarks();
        scene = Scene.menu;

        // nie można używać animatora na Animation eventach na Dallefen animacji
        sceneAnimator.ResetTrigger("menuScene");
    }

    public void ToInstructions()
    {
        if(scene != Scene.settings)
        {
            return;
        }

        scene = Scene.instructions;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("instructionsScene");
    }

    public void ToAbout() {     
        if (scene != Scene.settings)
        {
            return;
        }

        scene = Scene.about;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("aboutScene");
    }

    public void ToAchievements()
    {
        if (blockTouch)
        {
            return;
        }

        if (scene != Scene.menu && scene != Scene.result)
        {
            return;
        }

        scene = Scene.achievements;
        achievementsScript.SetStates();
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("achievementsScene");
    }

    /// <summary>
    /// Separate from ToSettings so the pause copies of the controls are filled; back from here goes
    /// through ToPause, which accepts pauseSettings.
    /// </summary>
    public void ToPauseSettings()
    {
        if(scene != Scene.pause)
        {
            return;
        }

        scene = Scene.pauseSettings;
        settingsScript.SetValues(true);
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("pauseSettingsScene");
    }

    /// <summary>
    /// Only from a running game: counts it in playedGames and checks that achievement, switches the
    /// menu screen to its result panel, clears the board, then fills the result texts. The
    /// menuScene trigger is reused because the result panel belongs to menuScript.
    /// </summary>
    public void ToResult(int score, int oldBestScore)
    {
        if(scene != Scene.game)
        {
            return;
        }

        int playedGames = PlayerPrefs.GetInt("playedGames", 0) + 1;
        PlayerPrefs.SetInt("playedGames", playedGames);
        achievementsScript.CheckAchievements(AchievementType.playedGames, playedGames);

        menuScript.menu.SetActive(false);
        menuScript.result.SetActive(true);
        scene = Scene.result;
        gameScript.ClearGame();

        resultScript.SetResultTexts(score, oldBestScore);
        menuScript.SetNotificationMarks();
        sceneAnimator.SetTrigger("menuScene");
    }

    /// <summary>
    /// Refused once the game is over; accepted from the game itself and from the two dialogs that
    /// return to pause.
    /// </summary>
    public void ToPause()
    {
        if (gameScript.GetGameOver() || (scene != Scene.game && scene != Scene.pauseSettings 
            && scene != Scene.restart))
        {
            return;
        }

        gameScript.DeselectOnPause();
        scene = Scene.pause;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("pauseScene");
    }

    /// <summary>
    /// Accepting restart as well lets the restart dialog resume play directly.
    /// </summary>
    public void PauseToGame()
    {
        if (scene != Scene.pause && scene != Scene.restart)
        {
            return;
        }

        scene = Scene.game;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
        
        sceneAnimator.SetTrigger("gameScene");
    }

    public void ToQuit()
    {
        if (scene != Scene.menu && scene != Scene.result)
        {
            return;
        }

        scene = Scene.quit;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("quitScene");
    }

    public void ToRestart()
    {
        if (scene != Scene.pause)
        {
            return;
        }

        scene = Scene.restart;
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

        sceneAnimator.SetTrigger("restartScene");
    }

    public void ShakeResult()
    {
        resultScript.ShakeResult();
    }

    public void NewBestScoreResult()
    {
        resultScript.NewBestScoreSound();
    }

    /// <summary>
    /// Escape leads from menu and result to the quit dialog, from shop, settings and achievements
    /// to the menu, from settings sub-screens and the tutorial back to settings, and from in-game
    /// screens to pause or back to play. Unlisted scenes fall to default and do nothing.
    /// </summary>
    public void BackButton()
    {
        if (blockTouch)
        {
            return;
        }

        switch (scene)
        {
            case Scene.result:
                ToQuit();
                break;
            case Scene.menu:
                ToQuit();
                break;
            case Scene.shop:
                ToMenu();
                break;
            case Scene.settings:
                ToMenu();
                break;
            case Scene.instructions:
                ToSettings();
                break;
            case Scene.about:
                ToSettings();
                break;
            case Scene.achievements:
                ToMenu();
                break;
            case Scene.game:
                ToPause();
                break;
            case Scene.pause:
                PauseToGame();
                break;
            case Scene.pauseSettings:
                ToPause();
                break;
            case Scene.quit:
                ToMenu(true);
                break;
            case Scene.tutorial:
                ToSettings();
                break;
            case Scene.restart:
                ToPause();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same effect as ToPause from the game but silent, and without the pauseSettings or restart
    /// cases.
    /// </summary>
    public void ForcePause()
    {
        if (gameScript.GetGameOver() || scene != Scene.game)
        {
            return;
        }

        scene = Scene.pause;
        gameScript.DeselectOnPause();
        sceneAnimator.SetTrigger("pauseScene");
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus, e.g. when the app goes to the background, pauses only a game still in
        // progress.
        if (!focus)
        {
            ForcePause();
        }
    }

    public void QuitApplication()
    {
        // Application.Quit has no effect in the Unity Editor.
        Application.Quit();
    }
}
