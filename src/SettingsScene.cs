/*
 * Backs the settings screen and its pause-menu copy. The pause flag picks which image and sliders
 * are read or written, while both sets share the same PlayerPrefs keys, so a change in one shows
 * in the other the next time SetValues fills it. Volume changes are stored and then passed on to
 * the music controller; language changes step through langSprites with wrap-around and refresh the
 * localized texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScene : MonoBehaviour
{
    public LanguageController langController;
    public MusicController musicController;
    public AchievementsScene achievementsScene;

    public Sprite[] langSprites;
    public Image language;
    public Slider musicSlider;
    public Slider soundsSlider;

    [Header("Pause")]
    public Image pauseLanguage;
    public Slider pauseMusicSlider;
    public Slider pauseSoundsSlider;

    /// <summary>
    /// music and sounds default to 0.5 and language to 0 when unset; the stored language is used
    /// directly as an index, so it must stay below langSprites.Length.
    /// </summary>
    public void SetValues(bool pause)
    {
        if (pause == true)
        {
            pauseLanguage.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
            pauseMusicSlider.value = PlayerPrefs.GetFloat("music", 0.5f);
            pauseSoundsSlider.value = PlayerPrefs.GetFloat("sounds", 0.5f);
        }
        else
        {
            language.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
            musicSlider.value = PlayerPrefs.GetFloat("music", 0.5f);
            soundsSlider.value = PlayerPrefs.GetFloat("sounds", 0.5f);
        }
    }

    /// <summary>
    /// SetMusicVolume takes no argument, so the new level reaches it only through the value just
    /// stored.
    /// </summary>
    public void SaveMusicValue(bool pause)
    {
        if (pause == true)
        {
            PlayerPrefs.SetFloat("music", pauseMusicSlider.value);
        }
        else
        {
            PlayerPrefs.SetFloat("music", musicSlider.value);
        }

        musicController.SetMusicVolume();
    }

    public void SaveSoundsValue(bool pause)
    {
        if (pause == true)
        {
            PlayerPrefs.SetFloat("sounds", pauseSoundsSlider.value);
        }
        else
        {
            PlayerPrefs.SetFloat("sounds", soundsSlider.value);
        }

        musicController.SetSoundsVolume();
    }

    /// <summary>
    /// Stepping back from 0 wraps to the last index, e.g. with three sprites 0 becomes 2.
    /// </summary>
    public void PrevLang(bool pause)
    {
        int lang = PlayerPrefs.GetInt("language", 0);
        
        if (lang == 0)
        {
            lang = langSprites.Length - 1;
        }
        else
        {
            lang--;
        }

        PlayerPrefs.SetInt("language", lang);

        if(pause == true)
        {
            pauseLanguage.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
        }
        else {
            language.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
        }

        language.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
        langController.SetTexts();
        achievementsScene.SetTexts();
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
    }

    /// <summary>
    /// Stepping past the last index wraps to 0, e.g. with three sprites 2 becomes 0.
    /// </summary>
    public void NextLang(bool pause)
    {
        int lang = PlayerPrefs.GetInt("language", 0);
        
        if (lang == langSprites.Length - 1)
        {
            lang = 0;
        }
        else
        {
            lang++;
        }

        PlayerPrefs.SetInt("language", lang);

        if (pause == true)
        {
            pauseLanguage.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
        }
        else
        {
            language.sprite = langSprites[PlayerPrefs.GetInt("language", 0)];
        }

        langController.SetTexts();
        achievementsScene.SetTexts();
        MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
    }
}
