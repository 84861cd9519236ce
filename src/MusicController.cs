/*
 * Plays the background music and sound effects through three AudioSources, with volumes read from
 * the PlayerPrefs keys "music" and "sounds", each 0.5 by default. A static reference keeps the
 * first instance, and every later copy destroys itself. Effects are picked by index into
 * soundClips: sounds plays plain one-shots, and pitchingSource carries pitched and looping
 * effects. Update runs inspector test hooks.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class SoundClip
{
    public int id;
    public AudioClip clip;
    /// <summary>
    /// Per-clip scale passed to PlayOneShot, so it is multiplied by the source's own volume.
    /// </summary>
    [Range(0.0f, 1.0f)] public float volume;
}
public class MusicController : MonoBehaviour
{
    // Sound slots of the shop's menu sounds
    public enum SoundClips
    {
        MenuSelection = 0,
        MenuMaxedOut = 11
    }

    public static MusicController musicController;

    public AudioSource music;
    public AudioSource sounds;
    public AudioSource pitchingSource;
    [Header("Test")]
    public int soundID;
    public bool test;
    public float testPitchStart = 1f;
    public float testPitchEnd = 1f;
    private bool testPitching;
    private float testPitchingTimer;
    public bool testPitchMethod;
    [Header("Clips")]
    public AudioClip mainMusic;
    public AudioClip mainMusic2;
    public SoundClip[] soundClips;


    /// <summary>
    /// The first instance to wake keeps the static reference; any later one destroys its whole
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (musicController != null)
        {
            Destroy(gameObject);
        }
        else
        {
            musicController = this;
        }
    }

    void Start()
    {
        music.volume = PlayerPrefs.GetFloat("music", 0.5f);
        sounds.volume = PlayerPrefs.GetFloat("sounds", 0.5f);
        // pitchingSource follows the "sounds" setting, not "music".
        pitchingSource.volume = PlayerPrefs.GetFloat("sounds", 0.5f);
        PlayMenuMusic();
    }
    /// <summary>
    /// A volume of 0 stops the music; raising it again restarts with a newly picked track only if
    /// nothing is playing.
    /// </summary>
    public void SetMusicVolume()
    {
        music.volume = PlayerPrefs.GetFloat("music", 0.5f);
        if(music.volume == 0)
        {
            music.Stop();
        }
        else if (!music.isPlaying)
        {
            PlayMenuMusic();
        }
    }
    public void SetSoundsVolume()
    {
        sounds.volume = PlayerPrefs.GetFloat("sounds", 0.5f);
        pitchingSource.volume = PlayerPrefs.GetFloat("sounds", 0.5f);
    }
    /// <summary>
    /// Random.Range with int bounds excludes 2, so rand is 0 or 1 and each track is equally likely.
    /// Returning when muted means a muted player never starts music.
    /// </summary>
    public void PlayMenuMusic()
    {
        if(music.volume == 0)
        {
            return;
        }
        int rand = UnityEngine.Random.Range(0, 2);
        if (rand == 0)
        {
            music.clip = mainMusic;
        }
        else
        {
            music.clip = mainMusic2;
        }
        music.Play();
    }

    /// <summary>
    /// Every effect method checks sounds.volume, even those that use pitchingSource; id must be a
    /// valid soundClips index.
    /// </summary>
    public void PlaySounds(int id)
    {
        if (sounds.volume == 0)
        {
            return;
        }
        sounds.PlayOneShot(soundClips[id].clip, soundClips[id].volume);
    }

    public void PlayPitchingSounds(int id, float pitchScale = 1)
    {
        if (sounds.volume == 0)
        {
            return;
        }
        pitchingSource.pitch = pitchScale;
        pitchingSource.PlayOneShot(soundClips[id].clip, soundClips[id].volume);
    }

    /// <summary>
    /// Replaces the clip on pitchingSource and resets pitch to 1. Its volume becomes the clip
    /// volume times the sounds volume, so 0.8 × 0.5 = 0.4, and this stays until SetSoundsVolume or
    /// Start resets it.
    /// </summary>
    public void PlayLoopSound(int id, bool loop = true)
    {
        if (sounds.volume == 0)
        {
            return;
        }
        pitchingSource.loop = loop;
        pitchingSource.pitch = 1;
        pitchingSource.volume = soundClips[id].volume * sounds.volume;
        pitchingSource.clip = soundClips[id].clip;
        pitchingSource.Play();
    }

    /// <summary>
    /// Changes only the pitch of whatever pitchingSource is playing, such as a loop started by
    /// PlayLoopSound.
    /// </summary>
    public void ScoreCountPitch(float pitch)
    {
        if (sounds.volume == 0)
        {
            return;
        }
        pitchingSource.pitch = pitch;
    }

    /// <summary>
    /// Runs as a coroutine, so it must be started with StartCoroutine; the sound check happens
    /// after the wait, using the volume at that moment.
    /// </summary>
    public IEnumerator PlaySoundsWithDelay(int id, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySounds(id);
    }

    private void Update()
    {
        // Each test flag clears itself after one use, so each tick in the inspector fires once.
        if (test)
        {
            if (soundID < soundClips.Length)
            {
                sounds.PlayOneShot(soundClips[soundID].clip, soundClips[soundID].volume);
            }
            test = false;
        }
        if (testPitchMethod)
        {
            TestMethod();
            testPitchMethod = false;
        }
        if (testPitching)
        {
            testPitchingTimer += Time.deltaTime;
            // Eases the pitch from testPitchStart to testPitchEnd over one second and then stops
            // the source; with 1 and 2 the pitch at 0.5 s is 1.5.
            float end = Mathf.SmoothStep(testPitchStart, testPitchEnd, testPitchingTimer);
            ScoreCountPitch(end);
            if(testPitchingTimer >= 1)
            {
                pitchingSource.Stop();
                testPitching = false;
            }
        }
    }
    public void TestMethod()
    {
        if (soundID < soundClips.Length)
        {
            PlayLoopSound(soundID);
            testPitching = true;
            testPitchingTimer = 0;
        }
    }
}

// Sound slots of the achievement sounds
public static class SoundID
{
    public const int achievementDone = 15;
    public const int diamonds = 20;
}
