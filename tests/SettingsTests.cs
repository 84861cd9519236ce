/*
 * Checks settings through the host. The volume sliders are saved, and 0 turns music off or
 * silences sounds. It covers the language cycle, its texts on every screen, the kept choice, and
 * the first-run language taken from the UI culture. It also covers the FPS counter, the result
 * screen's shines, the shake type and the sound test toggles.
 */
using System.Globalization;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SlidersSaveTheirVolumesAndLanguagesCycleEveryTextAndAreKept()
    {
        var host = Play.Start();
        host.Execute("tap Settings");
        Assert.Contains("music: off", host.Execute("slider Music 0"));
        Assert.Contains("music: menuTrack", host.Execute("slider Music 0.7"));
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("music"), 3);
        host.Execute("slider Sounds 0");
        // With sounds at 0 the language tap makes no sound; one step back from the starting
        // language shows the Portuguese flag.
        Assert.DoesNotContain("sounds:", host.Execute("tap LangPrev"));
        Assert.Contains("Flag: (flagPT)", host.Screen());
        host.Execute("slider Sounds 0.5");

        // Six labels for a cycle of six, starting after Portuguese: English, German, Spanish,
        // French, Italian, Portuguese, so six taps wrap back to Portuguese and two LangPrev steps
        // then land on French. Spanish and Portuguese both read Idioma.
        var labels = new[] { "Language", "Sprache", "Idioma", "Langue", "Lingua", "Idioma" };
        for (int i = 0; i < 6; i++)
            Assert.Contains("LanguageLabel: " + labels[i], host.Execute("tap LangNext"));
        host.Execute("tap LangPrev");
        var screen = host.Execute("tap LangPrev");
        Assert.Contains("LanguageLabel: Langue", screen);
        Assert.Contains("Flag: (flagFR)", screen);
        Assert.Contains("[Tutorial] Tutoriel", screen);
        Assert.Contains("Text: Fais glisser", host.Execute("tap Instructions"));
        host.Execute("tap Back");
        Assert.Contains("Title: À propos", host.Execute("tap About"));
        host.Execute("tap Back");
        Assert.Contains("Text: Es-tu sûr", host.Execute("tap Tutorial"));
        host.Execute("tap No");
        host.Execute("tap Back");
        Assert.Contains("[Achievements] SUCCÈS", host.Screen());
        Assert.Contains("Text1: Obtiens 1000 points", host.Execute("tap Achievements"));
        // Messages are read by index; this is message 1 in French.
        Assert.Equal("Génial", host.scene.language.GetMessage(1));

        var next = Play.Start(newFile: false);
        // A new host on the same file starts in French.
        Assert.Contains("[Settings] PARAMÈTRES", next.Screen());
    }

    [Fact]
    public void TheFirstRunFollowsTheDeviceLanguage()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // Each Play.Start uses a fresh PlayerPrefs file, so both starts count as a first run;
            // Japanese, absent from the six languages, falls back to English.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Contains("[Settings] EINSTELLUNGEN", Play.Start().Screen());
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            Assert.Contains("[Settings] SETTINGS", Play.Start().Screen());
        }
        finally
        {
            // Restored in finally so later tests keep the original culture even if an assert
            // fails.
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void TheFpsCounterShowsTheFrameRateAndTheShinesTurnAndPulse()
    {
        var diagonal = Enumerable.Range(0, 10).Select(i => new string('#', 9 - i) + "." + new string('#', i)).ToArray();
        var host = Play.Game(() => Saved.Game(diagonal, new[] { (1, 0, ShapeType.O33, 1) }, score: 500));
        // 16.7 ms is 1000 divided by 60, rounded to one decimal.
        Assert.Contains("FPS: 60 fps (16.7 ms)", host.Screen());

        // The diagonal board ends the game on load, so after 8 seconds the result screen shows,
        // and its Shine1 line must differ half a second later.
        var first = host.Execute("wait 8");
        var later = host.Execute("wait 0.5");

        Assert.Contains("Shine1: (shine) turned", first);
        Assert.Contains("alpha", first);
        Assert.NotEqual(first.Split("Shine1")[1].Split('\n')[0], later.Split("Shine1")[1].Split('\n')[0]);
    }

    [Fact]
    public void ALineClearShakesTheWholeScreenOrTheGridAloneAsTheShakeTypeSays()
    {
        foreach (bool gridOnly in new[] { false, true })
        {
            // Play.Start with the tutorial turned off is used instead of Play.Game so that the
            // shake type can be changed before Play.
            var host = Play.Start(() => { PlayerPrefs.SetInt("forceTutorial", 0); Saved.Game(PlayingTests.crossBoard, new[] { (0, 0, ShapeType.I1, 1) }); });
            if (gridOnly)
            {
                host.Execute("tap Settings");
                // One tap on ShakeType switches from whole-screen shake to grid-only shake, as the
                // asserts expect.
                host.Execute("tap ShakeType");
                host.Execute("tap Back");
            }
            host.Execute("tap Play");
            var camera = host.scene.camera.transform.position;
            var grid = host.scene.game.transform.localPosition;
            host.Drag(0, 0, 0);
            host.Run(0.2f);

            // 0.2 seconds into the clear, only the camera has moved with the whole-screen type,
            // and only the grid's local position with grid-only.
            Assert.Equal(!gridOnly, host.scene.camera.transform.position != camera);
            Assert.Equal(gridOnly, host.scene.game.transform.localPosition != grid);
        }
    }

    [Fact]
    public void TheSoundTestTogglesPlayTheirSound()
    {
        var host = Play.Start();
        var music = host.scene.music;
        music.soundID = 5;
        music.test = true;
        music.testPitchMethod = true;
        host.Run(0.5f);

        // soundID 5 is expected to print as explode4 played twice; the pitching source is playing
        // now and has stopped one second later.
        Assert.Contains("sounds: explode4 x2", host.Screen());
        Assert.True(music.pitchingSource.isPlaying);
        host.Run(1f);
        Assert.False(music.pitchingSource.isPlaying);
    }
}
