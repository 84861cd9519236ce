/*
 * Chooses a language index once, keeps it in PlayerPrefs under "language", and fills every
 * assigned label from the TextConfig string arrays at that index. Awake seeds the stored value
 * from the system language only on first run, and Start then calls SetTexts, which reads the
 * stored index again so it can be called later to relabel the scene. The Get* methods return
 * single strings for other scripts, using the deviceLang last read rather than reading PlayerPrefs
 * again. Every lookup needs each TextConfig array to hold an entry at the stored index.
 */
using UnityEngine;
using TMPro;

public class LanguageController : MonoBehaviour
{
    /// <summary>
    /// Index into every TextConfig array; GetSystemLanguage, Awake and SetTexts write it, and the
    /// Get* methods read it as it stands.
    /// </summary>
    private int deviceLang;

    /// <summary>
    /// Array positions for each language: EN has no initializer, so it is 0, and the others run
    /// from 1 to 5, so TextConfig arrays need six entries to cover them all.
    /// </summary>
    private int DE = 1;
    private int EN;
    private int ES = 2;
    private int FR = 3;
    private int IT = 4;
    private int PT = 5;

    public TextConfig textConfig;

    [Space]
    public TextMeshPro achievementPopup;
    public TextMeshPro bestScoreLabel;
    public TextMeshPro scoreLabel;

    public TextMeshProUGUI newBest;
    public TextMeshProUGUI settings;
    public TextMeshProUGUI language;
    public TextMeshProUGUI music;
    public TextMeshProUGUI sounds;
    public TextMeshProUGUI instructions;
    public TextMeshProUGUI instructionsButton;
    public TextMeshProUGUI instructionsText;
    public TextMeshProUGUI about;
    public TextMeshProUGUI aboutButton;
    public TextMeshProUGUI shop;
    public TextMeshProUGUI shopBG;
    public TextMeshProUGUI shopGrid;
    public TextMeshProUGUI shopBlocks;
    public TextMeshProUGUI scoreResult;
    public TextMeshProUGUI bestScoreResult;
    public TextMeshProUGUI rewardResult;
    public TextMeshProUGUI tutorialButton;
    public TextMeshProUGUI achievements;

    /// <summary>
    /// Every element of shopUseButton gets the same string in SetTexts, and so does every element
    /// of shopInUseButton; a null element throws and stops the assignments after it.
    /// </summary>
    public TextMeshProUGUI[] shopUseButton;
    public TextMeshProUGUI[] shopInUseButton;

    public TextMeshProUGUI pausePause;
    public TextMeshProUGUI pauseResumeBtn;
    public TextMeshProUGUI pauseRestartBtn;
    public TextMeshProUGUI pauseSettingsBtn;
    public TextMeshProUGUI pauseBackToMenuBtn;
    public TextMeshProUGUI pauseSettings;
    public TextMeshProUGUI pauseLanguage;
    public TextMeshProUGUI pauseMusic;
    public TextMeshProUGUI pauseSounds;
    public TextMeshProUGUI quitQuestion;
    public TextMeshProUGUI quitQuestionText;
    public TextMeshProUGUI tutorialQuestion;
    public TextMeshProUGUI tutorialQuestionText;
    public TextMeshProUGUI restartQuestion;
    public TextMeshProUGUI restartQuestionText;

    /// <summary>
    /// Only when the key is absent is the system language detected and saved, so a stored choice
    /// always wins; reading the key back afterwards makes deviceLang the saved value in both cases.
    /// </summary>
    private void Awake()
    {
        if (!PlayerPrefs.HasKey("language"))
        {
            GetSystemLanguage();
            PlayerPrefs.SetInt("language", deviceLang);
        }
        deviceLang = PlayerPrefs.GetInt("language");
    }

    void Start()
    {
        SetTexts();
    }

    /// <summary>
    /// Maps the name of Application.systemLanguage to an index: "Dutch" and "German" both give DE,
    /// and any language not listed falls back to EN, which is 0. It only sets deviceLang; Awake is
    /// what saves it.
    /// </summary>
    public void GetSystemLanguage()
    {
        switch (Application.systemLanguage.ToString())
        {
            case "English":
                deviceLang = EN;
                break;
            case "Dutch":
                deviceLang = DE;
                break;
            case "French":
                deviceLang = FR;
                break;
            case "German":
                deviceLang = DE;
                break;
            case "Italian":
                deviceLang = IT;
                break;
            case "Portuguese":
                deviceLang = PT;
                break;
            case "Spanish":
                deviceLang = ES;
                break;
            default:
                deviceLang = EN;
                break;
        }
    }

    /// <summary>
    /// Reading the preference first lets a settings screen write a new "language" value and call
    /// this to relabel everything. Several labels share one key, such as bestScoreLabel and
    /// bestScoreResult, so one array entry changes both. Each referenced label must be assigned, or
    /// the first null one throws and the labels after it keep their old text.
    /// </summary>
    public void SetTexts()
    {
        deviceLang = PlayerPrefs.GetInt("language");

        achievements.text = textConfig.achievements[deviceLang];
        achievementPopup.text = textConfig.achievement[deviceLang];

        bestScoreLabel.text = textConfig.bestScoreLabel[deviceLang];
        bestScoreResult.text = textConfig.bestScoreLabel[deviceLang];
        scoreLabel.text = textConfig.scoreLabel[deviceLang];
        scoreResult.text = textConfig.scoreLabel[deviceLang];

        newBest.text = textConfig.newBest[deviceLang];
        settings.text = textConfig.settings[deviceLang];
        language.text = textConfig.language[deviceLang];
        music.text = textConfig.music[deviceLang];
        sounds.text = textConfig.sounds[deviceLang];
        instructions.text = textConfig.instructions[deviceLang];
        instructionsButton.text = textConfig.instructions[deviceLang];
        instructionsText.text = textConfig.instructionsText[deviceLang];
        about.text = textConfig.about[deviceLang];
        aboutButton.text = textConfig.about[deviceLang];
        rewardResult.text = textConfig.reward[deviceLang];
        tutorialButton.text = textConfig.tutorial[deviceLang];

        shop.text = textConfig.shop[deviceLang];
        shopBG.text = textConfig.shopBG[deviceLang];
        shopGrid.text = textConfig.shopGrid[deviceLang];
        shopBlocks.text = textConfig.shopBlocks[deviceLang];

        // Arrays of any length work, including empty ones, which skip the loop.
        for (int i = 0; i < shopUseButton.Length; i++)
        {
            shopUseButton[i].text = textConfig.shopUse[deviceLang];
        }

        for (int i = 0; i < shopInUseButton.Length; i++)
        {
            shopInUseButton[i].text = textConfig.shopInUse[deviceLang];
        }

        pausePause.text = textConfig.pause[deviceLang];
        pauseSettings.text = textConfig.settings[deviceLang];
        pauseLanguage.text = textConfig.language[deviceLang];
        pauseMusic.text = textConfig.music[deviceLang];
        pauseSounds.text = textConfig.sounds[deviceLang];
        pauseResumeBtn.text = textConfig.resume[deviceLang];
        pauseRestartBtn.text = textConfig.restart[deviceLang];
        pauseSettingsBtn.text = textConfig.settings[deviceLang];
        pauseBackToMenuBtn.text = textConfig.backToMenu[deviceLang];

        quitQuestion.text = textConfig.quit[deviceLang];
        quitQuestionText.text = textConfig.quitText[deviceLang];
        tutorialQuestion.text = textConfig.tutorialQuestion[deviceLang];
        tutorialQuestionText.text = textConfig.tutorialQuestionText[deviceLang];

        restartQuestion.text = textConfig.restart[deviceLang];
        restartQuestionText.text = textConfig.tutorialQuestionText[deviceLang];
    }

    /// <summary>
    /// Uses the cached deviceLang, so it reflects the value from the last Awake or SetTexts call.
    /// </summary>
    public string GetBuyText()
    {
        return textConfig.shopBuy[deviceLang];
    }

    /// <summary>
    /// Levels 1 to 5 map to msg1 to msg5, so level 3 returns msg3; 0, negative or larger values
    /// return an empty string rather than throwing.
    /// </summary>
    public string GetMessage(int level)
    {
        if (level == 1)
        {
            return textConfig.msg1[deviceLang];
        }
        if (level == 2)
        {
            return textConfig.msg2[deviceLang];
        }
        if (level == 3)
        {
            return textConfig.msg3[deviceLang];
        }
        if (level == 4)
        {
            return textConfig.msg4[deviceLang];
        }
        if (level == 5)
        {
            return textConfig.msg5[deviceLang];
        }

        return string.Empty;
    }

    /// <summary>
    /// Numbers 1 to 4 give tutorial1 to tutorial4 and 5 gives tutorialGameSave; any other number
    /// returns an empty string.
    /// </summary>
    public string GetTutorialMsg(int num)
    {
        if (num == 1)
        {
            return textConfig.tutorial1[deviceLang];
        }
        if (num == 2)
        {
            return textConfig.tutorial2[deviceLang];
        }
        if (num == 3)
        {
            return textConfig.tutorial3[deviceLang];
        }
        if (num == 4)
        {
            return textConfig.tutorial4[deviceLang];
        }
        if (num == 5)
        {
            return textConfig.tutorialGameSave[deviceLang];
        }

        return string.Empty;
    }

    /// <summary>
    /// Gives the first text fragment for an achievement type: the five destroyed* types all share
    /// achvErase, and any type not checked here returns an empty string.
    /// </summary>
    public string GetAchievementTextPart1(AchievementType type)
    {
        if (type == AchievementType.score)
        {
            return textConfig.achvGet[deviceLang];
        }
        if (type == AchievementType.playedGames)
        {
            return textConfig.achvPlay[deviceLang];
        }
        if (type == AchievementType.undo)
        {
            return textConfig.achvUseUndo[deviceLang];
        }
        if (type == AchievementType.destroyedRows ||
            type == AchievementType.destroyedCols ||
            type == AchievementType.destroyedDoubles ||
            type == AchievementType.destroyedTriples ||
            type == AchievementType.destroyedQuads)
        {
            return textConfig.achvErase[deviceLang];
        }

        return string.Empty;
    }
    /// <summary>
    /// Unlike GetAchievementTextPart1, each destroyed* type has its own key here, so rows, columns,
    /// doubles, triples and quads differ only in this fragment.
    /// </summary>
    public string GetAchievementTextPart2(AchievementType type)
    {
        if (type == AchievementType.score)
        {
            return textConfig.achvScore[deviceLang];
        }
        if (type == AchievementType.playedGames)
        {
            return textConfig.achvGames[deviceLang];
        }
        if (type == AchievementType.undo)
        {
            return textConfig.achvTimes[deviceLang];
        }
        if (type == AchievementType.destroyedRows)
        {
            return textConfig.achvRows[deviceLang];
        }
        if (type == AchievementType.destroyedCols)
        {
            return textConfig.achvColumns[deviceLang];
        }
        if (type == AchievementType.destroyedDoubles)
        {
            return textConfig.achvDoubles[deviceLang];
        }
        if (type == AchievementType.destroyedTriples)
        {
            return textConfig.achvTriples[deviceLang];
        }
        if (type == AchievementType.destroyedQuads)
        {
            return textConfig.achvQuadruples[deviceLang];
        }

        return string.Empty;
    }

    public string GetAchievementTextClaim()
    {
        return textConfig.achvClaimReward[deviceLang];
    }
}
