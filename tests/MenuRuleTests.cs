// The rules that the menu, skin and ad jobs rest on: skin unlocks, the daily streak, interstitials
// and the back key's order.
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuRuleTests : Game
{
    /// <summary>
    /// Index i in this array matches the skin number used in the Skin_i and
    /// VideoAdsWatchedFor_Skin_i prefs.
    /// </summary>
    static SkinData[] Skins => Get<SkinManager>("SkinManager").skins;

    [Fact]
    public void SkinsUnlockByConditionOrVideosOnceAndKeepTheirFlag()
    {
        Start();
        // Skin 0 is unlocked from the start, with full progress.
        Assert.True(Skins[0].CheckUnlocked(0));
        Assert.Equal(1f, Skins[0].GetUnlockedProgress());

        Assert.Equal(0f, Skins[1].GetUnlockedProgress());
        PlayerPrefs.SetInt("HighScore", 19);
        Assert.False(Skins[1].CheckUnlocked(1));
        // Skin 1 needs a best score of 20, so 19 gives 19 / 20 = 0.95 and stays locked. At 100,
        // progress is capped at 1.
        Assert.Equal(0.95f, Skins[1].GetUnlockedProgress());
        PlayerPrefs.SetInt("HighScore", 100);
        Assert.Equal(1f, Skins[1].GetUnlockedProgress());
        Assert.True(Skins[1].CheckUnlocked(1));
        // Once unlocked, skin 1 stays unlocked after HighScore drops to 0. Its unlock is logged
        // exactly once.
        PlayerPrefs.SetInt("HighScore", 0);
        Assert.True(Skins[1].CheckUnlocked(1));
        Assert.Equal(1, Count("skinUnlocked: 1"));

        // For skin 4, a Score of 8 gives progress 0 and keeps it locked, while 7 unlocks it.
        PlayerPrefs.SetInt("Score", 8);
        Assert.False(Skins[4].CheckUnlocked(4));
        Assert.Equal(0f, Skins[4].GetUnlockedProgress());
        PlayerPrefs.SetInt("Score", 7);
        Assert.True(Skins[4].CheckUnlocked(4));

        // Skin 2 unlocks after two watched videos. Skin 3 is not a video skin, so even 100 counted
        // videos leave it locked.
        PlayerPrefs.SetInt("VideoAdsWatchedFor_Skin_2", 2);
        Assert.True(Skins[2].CheckUnlocked(2));
        PlayerPrefs.SetInt("VideoAdsWatchedFor_Skin_3", 100);
        Assert.False(Skins[3].AllVideoAdsWatched(3));
        Assert.False(Skins[3].CheckUnlocked(3));
    }

    /// <summary>
    /// Wipes the prefs, dates the last play the given number of hours back, seeds the streak
    /// counters, then starts the game again on those prefs.
    /// </summary>
    static void StartAfter(double hours, int daysInARow = 4, int nthDay = 9)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-hours).ToString());
        PlayerPrefs.SetInt("NumberOfDaysPlayedInARow", daysInARow);
        PlayerPrefs.SetInt("N_thDayPlayed", nthDay);
        StartAgain();
    }

    [Fact]
    public void StreakGrowsOnlyBetween24And48HoursAndAnUnreadableDateRestartsTracking()
    {
        // At 47.9 h the streak grows from 4 to 5. At 23.9 h nothing changes, and LastDayPlayed
        // keeps the old time rather than being set to now.
        StartAfter(47.9);
        Assert.Equal(5, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        StartAfter(23.9);
        Assert.Equal(4, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(9, PlayerPrefs.GetInt("N_thDayPlayed"));
        Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastDayPlayed")) > TimeSpan.FromHours(23));
        // At 48 h the streak restarts at 1, while the day count still grows from 9 to 10.
        StartAfter(48);
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(10, PlayerPrefs.GetInt("N_thDayPlayed"));

        // A LastDayPlayed that cannot be parsed restarts the streak at 1 and is replaced by a
        // parsable date.
        PlayerPrefs.SetString("LastDayPlayed", "not a date");
        StartAgain();
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.True(DateTime.TryParse(PlayerPrefs.GetString("LastDayPlayed"), out _));
    }

    /// <summary>
    /// One complete game: play, die at once, and go back to the menu.
    /// </summary>
    static void GameOver()
    {
        Do("click Play");
        Touch(Find("Ball"), Find("Dead"));
        Do("click Restart");
    }

    [Fact]
    public void InterstitialsComeEverySecondGameOverFromAdMobOnEvenPlaysAndStopAfterPurchase()
    {
        Start();
        GameOver();
        // The first game over shows no ad; the second shows a Unity Ads video.
        Assert.False(Printed("interstitial") || Printed("Unity Ads shows"));
        GameOver();
        Assert.Equal(1, Count("Unity Ads shows video"));
        // TimesPlayed is forced to 3, so the next two game overs count as plays 4 and 5. Exactly
        // one interstitial follows, and it comes from AdMob.
        PlayerPrefs.SetInt("TimesPlayed", 3);
        GameOver();
        GameOver();
        Assert.Equal(1, Count("AdMob interstitial shown"));
        Assert.Equal(1, Count("Unity Ads shows video"));

        // After the no-ads purchase, two more game overs add no interstitial from either network.
        Get<AdsManager>("AdsManager").OnNoAdsPurchaseCompleted();
        GameOver();
        GameOver();
        Assert.Equal(1, Count("AdMob interstitial shown"));
        Assert.Equal(1, Count("Unity Ads shows video"));

        // A skipped rewarded video must not count toward skin 2.
        Advertisement.NextResult = ShowResult.Skipped;
        Get<AdsManager>("AdsManager").ShowRewardedVideoAd(2);
        Assert.Equal(0, PlayerPrefs.GetInt("VideoAdsWatchedFor_Skin_2"));
    }

    [Fact]
    public void EscapeClosesThePopupThenTheSkinPanelThenABundleThenAsksToQuit()
    {
        Start();
        Do("click Skins");
        Wait(1);
        Do("click Select1");
        Wait(1);
        // The first Escape closes only the popup, and the second closes the skin panel; neither
        // asks to quit.
        Do("key escape");
        Wait(1);
        Assert.False(Find("Popup"));
        Assert.True(Find("SkinsPanel"));
        Do("key escape");
        Wait(1);
        Assert.False(Find("SkinsPanel"));
        Assert.False(Printed("Dialog"));

        Do("click Settings");
        Wait(1);
        // An open bundle is folded by Escape before the next Escape brings up the quit dialog.
        Do("key escape");
        Wait(1);
        Assert.False(Find("BackgroundFader"));
        Assert.False(Printed("Dialog"));
        Do("key escape");
        Assert.True(Printed("Dialog: Quit the game?"));
    }
}
