/*
 * Checks that startup ends on the menu in English, with a settings entry and one of two menu
 * tracks playing at half volume. It also checks that duplicate music or scene controllers leave
 * the originals registered in the static fields. Each test builds a running host with Play.Start
 * and reads state through host.scene and text through host.Screen().
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashAndLogoLeadToTheMenuInEnglishWithMusic()
    {
        var host = Play.Start();

        Assert.Equal(Scene.menu, host.CurrentScreen);
        Assert.Equal("English", host.scene.language.textConfig.EN);
        Assert.Equal("SCORE", host.scene.language.scoreLabel.text);
        Assert.Contains("[Settings] SETTINGS", host.Screen());
        var music = host.scene.music.music;
        Assert.True(music.isPlaying);
        Assert.Contains(music.clip.name, new[] { "menuTrack1", "menuTrack2" });
        Assert.Equal(0.5f, music.volume);
        Assert.Contains("[Play]", host.Screen());
    }

    [Fact]
    public void ASecondMusicOrSceneControllerLeavesTheFirstInCharge()
    {
        var host = Play.Start();
        // Cloning the live objects creates second controllers, and host.Run lets them start up
        // before the checks.
        var music = Object.Instantiate(host.scene.music.gameObject);
        var controller = Object.Instantiate(host.scene.sceneController.gameObject);
        host.Run(0.5f);

        Assert.Same(host.scene.music, MusicController.musicController);
        Assert.True(MusicController.musicController);
        // A destroyed Unity object converts to false, so this requires the whole music clone to be
        // gone, while the controller check only requires its SceneController component to be
        // removed.
        Assert.False(music);
        Assert.Same(host.scene.sceneController, SceneController.sceneController);
        Assert.True(SceneController.sceneController);
        Assert.False(controller.GetComponent<SceneController>());
        Assert.Contains("music: menuTrack", host.Screen());
    }
}
