/*
 * Drives achievements through the game host and checks PlayerPrefs. Scores reached in play unlock
 * achievements with a popup and a sound, and a claim on the achievements screen pays diamonds
 * once. Each type unlocks at its own values, and an achievement already unlocked or claimed does
 * not pop up again. As the asserts read the key "achievement" plus id, 0 means locked, 1 unlocked
 * and 2 claimed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests
{
    [Fact]
    public void ReachedScoresUnlockWithPopupsAndAClaimPaysTheRewardOnce()
    {
        // The cross board plus a one-block shape clears a row and a column for 300 points, so the
        // saved 2300 becomes 2600 and passes both the 1000 and the 2500 marks in one drop.
        var host = Play.Game(() => Saved.Game(PlayingTests.crossBoard, new[] { (0, 0, ShapeType.I1, 1) }, score: 2300));
        var first = host.Execute("drag 0 0 0");
        // The 2500 popup is looked for after a 2.5 second wait, so the two popups are expected one
        // after the other rather than together.
        var second = host.Execute("wait 2.5");

        Assert.Contains("achievement popup: Achievement: Get 1000 points", first);
        Assert.Contains("achievement popup: Achievement: Get 2500 points", second);
        Assert.Contains("sounds: achievement", second);
        // Achievements 0 and 1 are the 1000 and 2500 ones; achievement 2, listed as Text3 below,
        // needs 5000 and stays locked.
        Assert.Equal(new[] { 1, 1, 0 }, Enumerable.Range(0, 3).Select(i => PlayerPrefs.GetInt("achievement" + i)));

        host.Execute("tap Pause");
        Assert.Contains("AchievementsMark: (mark)", host.Execute("tap Menu"));
        var screen = host.Execute("tap Achievements");
        Assert.Contains("[Claim1] 10", screen);
        Assert.Contains("Text3: Get 5000 points", screen);
        Assert.Contains("Progress6: 0/1", screen);

        screen = host.Execute("tap Claim1");
        Assert.Contains("sounds: diamonds", screen);
        Assert.Contains("ClaimedText1: Claimed", screen);
        Assert.Contains("Diamonds: 10", screen);
        Assert.Equal(10, PlayerPrefs.GetInt("diamonds"));
        // Once claimed, the Claim1 button is gone, and the diamond count stays at 10.
        Assert.StartsWith("no button", host.Execute("tap Claim1"));
        Assert.Equal(10, PlayerPrefs.GetInt("diamonds"));

        // newFile false reuses the same PlayerPrefs file, so the claim survives a restart and the
        // second reward is still waiting at 20.
        var next = Play.Start(newFile: false);
        Assert.Equal(2, PlayerPrefs.GetInt("achievement0"));
        next.Execute("tap Achievements");
        Assert.Contains("[Claim2] 20", next.Screen());
    }

    [Fact]
    public void EachTypeUnlocksItsOwnAchievementsAtTheirValues()
    {
        var host = Play.Start();
        var achievements = host.scene.achievements;
        var all = achievements.allAchievements;
        // One below the lowest value of each type must unlock nothing.
        foreach (var type in all.Select(a => a.type).Distinct())
            achievements.CheckAchievements(type, all.Where(a => a.type == type).Min(a => a.value) - 1);
        Assert.All(all, a => Assert.Equal(0, PlayerPrefs.GetInt("achievement" + a.id)));

        foreach (var type in all.Select(a => a.type).Distinct())
        {
            // Worked case for a type with values 1000, 2500 and 5000: checking at 1000 unlocks
            // only the 1000 one, and checking at 5000 then unlocks the rest. The assert also
            // expects every type with a lower enum value to be fully unlocked already, which
            // relies on allAchievements listing types in ascending order, since Distinct keeps the
            // order of first appearance.
            var mine = all.Where(a => a.type == type).OrderBy(a => a.value).ToArray();
            achievements.CheckAchievements(type, mine[0].value);
            Assert.All(all, a => Assert.Equal(a.type == type && a.value <= mine[0].value || a.type < type ? 1 : 0, PlayerPrefs.GetInt("achievement" + a.id)));
            achievements.CheckAchievements(type, mine[^1].value);
        }
        Assert.All(all, a => Assert.Equal(1, PlayerPrefs.GetInt("achievement" + a.id)));
    }

    [Fact]
    public void AnUnlockedAchievementDoesNotPopUpAgain()
    {
        var host = Play.Start();
        var achievements = host.scene.achievements;
        achievements.CheckAchievements(AchievementType.undo, 1);
        // The trailing newline makes the popup text match exactly; the wait of 3 seconds lets that
        // popup finish before the repeated checks.
        Assert.Contains("achievement popup: Achievement: Use undo\n", host.Execute("wait 1"));
        host.Execute("wait 3");

        achievements.CheckAchievements(AchievementType.undo, 1);
        // Setting the value to 2 stands for a claimed achievement; the final assert shows that a
        // check does not turn it back to 1.
        PlayerPrefs.SetInt("achievement10", 2);
        achievements.CheckAchievements(AchievementType.undo, 1);

        Assert.DoesNotContain("achievement popup", host.Execute("wait 1"));
        Assert.Equal(2, PlayerPrefs.GetInt("achievement10"));
    }
}
