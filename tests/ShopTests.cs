/*
 * Checks the shop through the host. Buying a block style, background and grid takes their price
 * and marks each bought and in use, and the items show in the game and survive a restart. A buy
 * without enough diamonds changes nothing, flashes the diamond count red and plays notEnough.
 * CanBuyItem tells whether any unbought item is affordable. As the asserts read keys such as
 * "bg1", 0 is not bought, 1 bought and 2 in use.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    [Fact]
    public void ABoughtBlockStyleBackgroundAndGridShowInTheGameAndAreKept()
    {
        var host = Play.Start(() => { PlayerPrefs.SetInt("diamonds", 300); PlayerPrefs.SetInt("forceTutorial", 0); });
        host.Execute("tap Shop");
        host.Execute("tap NextBlocks");
        // Two NextBlocks taps pick block style 2, whose sprites are named block2_ and whose place
        // sound is place2 in the game below.
        host.Execute("tap NextBlocks");
        host.Execute("tap BuyBlocks");
        // PrevBG from background 0 wraps to background 3, the last of four.
        host.Execute("tap PrevBG");
        host.Execute("tap BuyBG");
        host.Execute("tap NextGrid");
        var screen = host.Execute("tap BuyGrid");
        // The three buys together cost the 300 diamonds given.
        Assert.Contains("Diamonds: 0", screen);
        // With 0 diamonds nothing is affordable, so the menu shows no ShopMark.
        Assert.DoesNotContain("ShopMark", host.Execute("tap Back"));

        screen = host.Execute("tap Play");
        Assert.Contains("Background: (background3)", screen);
        Assert.Contains("board: grid grid1", screen);
        Assert.All(host.scene.game.spawnedShapes, s => Assert.StartsWith("block2_", s.GetComponent<Blocks>().GetActualSprite().name));
        Assert.Contains("place2", host.Execute("drag 0 0 0"));

        // A new host on the same file shows the bought items still in use.
        var next = Play.Start(newFile: false);
        Assert.Equal("background3", next.scene.shop.background.sprite.name);
        Assert.Equal("grid1", next.scene.shop.gameGrid.sprite.name);
        Assert.Equal("place2", next.scene.music.soundClips[1].clip.name);
    }

    [Fact]
    public void BuyingTakesThePriceKeepsOneItemInUseAndARefusalChangesNothing()
    {
        var host = Play.Start(() => PlayerPrefs.SetInt("diamonds", 100));
        host.Execute("tap Shop");
        Assert.Contains("[BuyBG] Buy 50", host.Execute("tap NextBG"));
        var screen = host.Execute("tap BuyBG");

        Assert.Equal(50, PlayerPrefs.GetInt("diamonds"));
        Assert.Equal(2, PlayerPrefs.GetInt("bg1"));
        // Buying makes the new background the one in use: bg1 becomes 2 and bg0 drops from 2 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("bg0"));
        Assert.Equal("background1", host.scene.shop.background.sprite.name);
        Assert.Contains("[InUseBG] In use", screen);
        // From background 1, PrevBG shows background 0, bought but not in use, hence Use; another
        // PrevBG wraps to background 3, and NextBG returns to 0.
        Assert.Contains("[UseBG] Use", host.Execute("tap PrevBG"));
        Assert.Contains("BGPreview: (shopBackground3)", host.Execute("tap PrevBG"));
        Assert.Contains("BGPreview: (shopBackground0)", host.Execute("tap NextBG"));
        host.Execute("tap UseBG");
        // UseBG moves the 2 back to bg0 and leaves bg1 bought.
        Assert.Equal(new[] { 2, 1, 0, 0 }, Enumerable.Range(0, 4).Select(i => PlayerPrefs.GetInt("bg" + i)));

        host.Execute("tap NextBG");
        host.Execute("tap NextBG");
        // Two NextBG taps reach background 2 at 100 diamonds with 50 owned; ButtonBG is called
        // directly, and the diamond text is read 0.25 seconds in, while it shows red.
        host.scene.shop.ButtonBG();
        host.Run(0.25f);
        var flash = host.scene.shop.diamondsText.color;
        screen = host.Execute("wait 1");

        Assert.True(flash.r > 0.9f && flash.g < 0.1f);
        Assert.Equal(50, PlayerPrefs.GetInt("diamonds"));
        Assert.Equal(0, PlayerPrefs.GetInt("bg2"));
        Assert.Equal(0, PlayerPrefs.GetInt("usedBG"));
        Assert.Contains("sounds: notEnough", screen);
        Assert.Contains("[BuyBG] Buy 100", screen);
    }

    [Fact]
    public void CanBuyItemOnlyWhenAnUnboughtItemIsAffordable()
    {
        var host = Play.Start(() => PlayerPrefs.SetInt("diamonds", 49));
        var shop = host.scene.shop;
        // 49 is one short of the 50 that background 1 costs, and nothing cheaper is expected.
        Assert.False(shop.CanBuyItem());
        Assert.DoesNotContain("ShopMark", host.Screen());

        PlayerPrefs.SetInt("diamonds", 150);
        Assert.True(shop.CanBuyItem());
        foreach (var category in new[] { "bg", "grid", "blocks" })
            for (int i = 1; i < 4; i++)
                PlayerPrefs.SetInt(category + i, 1);
        Assert.False(shop.CanBuyItem());
    }
}
