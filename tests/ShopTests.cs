using UnityEngine;
using Xunit;

public class ShopTests
{
    [Fact]
    public void BuyingABackgroundTakesItsPriceAndPutsItInUseAndARefusalChangesNothing()
    {
        var host = Play.Start(() => PlayerPrefs.SetInt("diamonds", 100));
        host.Execute("tap Shop");
        host.Execute("tap NextBG");
        var screen = host.Execute("tap BuyBG");

        Assert.Equal(50, PlayerPrefs.GetInt("diamonds"));
        Assert.Equal(2, PlayerPrefs.GetInt("bg1"));
        Assert.Equal(1, PlayerPrefs.GetInt("bg0"));
        Assert.Equal("background1", host.scene.shop.background.sprite.name);
        Assert.Contains("[InUseBG] In use", screen);

        host.Execute("tap NextBG");
        screen = host.Execute("tap BuyBG");

        Assert.Equal(50, PlayerPrefs.GetInt("diamonds"));
        Assert.Equal(0, PlayerPrefs.GetInt("bg2"));
        Assert.Equal(1, PlayerPrefs.GetInt("usedBG"));
        Assert.Contains("sounds: notEnough", screen);
    }
}
