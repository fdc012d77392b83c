// The menu, skin, ad and service jobs, each through the scene as the example joins it.
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    static SkinManager Skins => Get<SkinManager>("SkinManager");

    /// <summary>
    /// Checks layout positions to within 0.01 units, since tweened floats seldom land exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, $"{expected} != {actual}");

    [Fact]
    public void StartRestoresTheSavedStateShowsTheBannerAndSignsIn()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        // The leaderboard record of 10 is below the best of 42, so start must report 42 and save
        // it as the new record.
        PlayerPrefs.SetInt("LeaderboardRecordedScore", 10);
        PlayerPrefs.SetInt("AudioOn", 0);
        PlayerPrefs.SetInt("Skin_2", 1);
        PlayerPrefs.SetInt("SelectedSkin", 2);
        Start();
        Assert.True(Find("MainMenu"));
        Assert.Equal("42", Get<Text>("HighScore").text);
        Assert.Equal("AudioOff", Get<Image>("AudioToggle").sprite.name);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("VibrationOn", Get<Image>("VibrationToggle").sprite.name);
        Assert.Equal("Ball2", Get<SpriteRenderer>("Ball").sprite.name);
        Assert.True(Find("SkinParticles2(Clone)"));
        Assert.True(Printed("AdMob smart banner shown at the bottom"));
        // With ads on, the camera's viewport starts 0.088 up the screen, which leaves room for the
        // bottom banner. Both promos are still hidden at this point.
        Assert.Equal(0.088f, Camera.main.rect.y);
        Assert.False(Find("SmallPromo"));
        Assert.False(Find("LargePromo"));
        Assert.True(Printed("signed in"));
        Assert.Equal(42, PlayGamesPlatform.Instance.BestScores["YOUR_LEADERBOARD_ID"]);
        Assert.Equal(42, PlayerPrefs.GetInt("LeaderboardRecordedScore"));
    }

    [Fact]
    public void SkinPanelShowsProgressAppliesUnlockedSkinsAndPopsUpLockedOnes()
    {
        // A best of 5 gives skin 1 a fill of 5 / 20 = 0.25. Skin 3 starts unlocked and marked as
        // new.
        PlayerPrefs.SetInt("HighScore", 5);
        PlayerPrefs.SetInt("Skin_3", 1);
        PlayerPrefs.SetInt("Skin_3_new", 1);
        Start();
        Do("click Skins");
        Wait(1);
        Assert.Equal(1f, Get<CanvasGroup>("SkinsPanel").alpha);
        Assert.False(Find("Ball"));
        Assert.Equal(0.25f, Find("SkinCell1").GetComponentsInChildren<Image>()[1].fillAmount);
        // The new-sign Image is found by child order, with inactive images included, so reordering
        // the cell's children breaks this index.
        Image newSign = Find("SkinCell3").GetComponentsInChildren<Image>(true)[3];
        Assert.True(newSign.gameObject.activeSelf);

        // Selecting unlocked skin 3 saves it, clears its new mark and applies its background,
        // tower and wave colours.
        Do("click Select3");
        Assert.Equal(3, PlayerPrefs.GetInt("SelectedSkin"));
        Assert.Equal(0, PlayerPrefs.GetInt("Skin_3_new"));
        Assert.False(newSign.gameObject.activeSelf);
        var skin = Skins.skins[3];
        Assert.Equal(skin.backgroundLightColor, Get<SpriteRenderer>("Background").color);
        Assert.Equal(skin.towerTopColor, Field<Material>(Get<UIManager>("MenuCanvas"), "towerMaterial").GetColor("_TopGradColor"));
        Assert.Equal(skin.waveColor, Field<Color>(Get<UIManager>("MenuCanvas"), "playTimeColor"));

        // Locked skin 1 opens a popup with its challenge and progress, and the saved selection
        // stays 3.
        Do("click Select1");
        Wait(1);
        Assert.Equal("Reach a best score of 20", Get<Text>("Challenge").text);
        Assert.Equal("5/20", Get<Text>("ProgressText").text);
        Assert.Equal(0.25f, Get<Image>("ProgressBar").fillAmount);
        Assert.Equal(3, PlayerPrefs.GetInt("SelectedSkin"));

        // Two Escapes close the popup, then the panel. The ball returns wearing skin 3.
        Do("key escape");
        Do("key escape");
        Wait(1);
        Assert.False(Find("SkinsPanel"));
        Assert.True(Find("Ball"));
        Assert.Equal("Ball3", Get<SpriteRenderer>("Ball").sprite.name);
    }

    [Fact]
    public void UnlocksQueueMiniPopupsShowTheDotAndAreCounted()
    {
        PlayerPrefs.SetInt("SkinsUnlocked", 3);
        Start();
        // Starting from 3 unlocked skins, a best of 25 (20 or more) unlocks skin 1 and a Score of
        // 7 unlocks skin 4, which makes 5.
        PlayerPrefs.SetInt("HighScore", 25);
        PlayerPrefs.SetInt("Score", 7);
        NotificationManager.FireEvent("OnNewHighScore");
        Assert.Equal(5, PlayerPrefs.GetInt("SkinsUnlocked"));
        Assert.Equal(1, Count("Store review requested"));
        Assert.True(Find("NewSkinDot"));
        Assert.Equal(1, PlayerPrefs.GetInt("Skin_4_new"));
        // The mini popups are queued: skin 1's preview shows first, and skin 4's replaces it
        // within three seconds.
        Assert.Equal("SkinPreview1", Get<Image>("MiniPopupSkin").sprite.name);
        Wait(3);
        Assert.Equal("SkinPreview4", Get<Image>("MiniPopupSkin").sprite.name);
    }

    [Fact]
    public void TwoWatchedVideosUnlockTheSkinAndClose()
    {
        Start();
        Do("click Skins");
        Wait(1);
        Do("click Select2");
        Wait(1);
        // Skin 2 needs two videos, so the counter reads 2, then 1, and the second video unlocks
        // it.
        Assert.Equal("2", Get<Text>("VideosLeft").text);
        Do("click WatchVideo");
        Assert.Equal("1", Get<Text>("VideosLeft").text);
        Assert.Equal(0, PlayerPrefs.GetInt("Skin_2"));
        Do("click WatchVideo");
        Assert.Equal(2, Count("Unity Ads shows rewardedVideo"));
        Assert.Equal(1, PlayerPrefs.GetInt("Skin_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("SkinsUnlocked"));
        Wait(1);
        Assert.False(Find("Popup"));
        Assert.False(PopUpManager.isPopupShown);
    }

    [Fact]
    public void ADayLaterExtendsTheStreak()
    {
        // The last play was 30 h ago, inside the 24 to 48 h window, so the streak goes from 2 to
        // 3, the day count from 5 to 6, and LastDayPlayed is reset to now.
        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-30).ToString());
        PlayerPrefs.SetInt("NumberOfDaysPlayedInARow", 2);
        PlayerPrefs.SetInt("N_thDayPlayed", 5);
        Start();
        Assert.Equal(3, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(6, PlayerPrefs.GetInt("N_thDayPlayed"));
        Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastDayPlayed")) < TimeSpan.FromMinutes(1));
        // After this start, skin 3 must be unlocked.
        Assert.Equal(1, PlayerPrefs.GetInt("Skin_3"));
    }

    [Fact]
    public void BundlesFanOutAndFoldBackAndTogglesAreSaved()
    {
        Start();
        Do("click Settings");
        Wait(1);
        var vibration = (RectTransform)Find("VibrationToggle").transform;
        Assert.Equal("ForegroundWrapper", vibration.parent.name);
        // Fanned out, the toggles are moved under ForegroundWrapper. The audio toggle sits 300
        // units along a 45 degree diagonal from (300, -500): 300 × 0.7071 ≈ 212.13 on each axis.
        Near(new Vector3(300, -200), vibration.localPosition);
        Near(new Vector3(300 - 212.13f, -500 + 212.13f), Find("AudioToggle").transform.localPosition);
        Assert.Equal(0.8f, Get<Image>("BackgroundFader").color.a, 3);
        // Tapping the fader folds the bundle, so the toggle goes back under SettingsBundle at the
        // origin and the fader is removed.
        Do("click BackgroundFader");
        Wait(1);
        Assert.Equal("SettingsBundle", vibration.parent.name);
        Near(Vector3.zero, vibration.localPosition);
        Assert.False(Find("BackgroundFader"));

        Do("click Social");
        Wait(1);
        // Twitter lands at (300, -700 + 525) = (300, -175). Escape folds the social bundle as
        // well.
        Near(new Vector3(300, -700 + 525), Find("Twitter").transform.localPosition);
        Do("key escape");
        Wait(1);
        Assert.Equal("SocialBundle", Find("Twitter").transform.parent.name);

        Do("click AudioToggle");
        Assert.Equal(0, PlayerPrefs.GetInt("AudioOn"));
        Assert.Equal(0f, AudioListener.volume);
        // Switching vibration off and back on vibrates once, on the switch to on, and saves
        // VibrationOn as 1.
        Do("click VibrationToggle");
        Assert.Equal(0, Count("Handheld vibrate"));
        Do("click VibrationToggle");
        Assert.Equal(1, Count("Handheld vibrate"));
        Assert.Equal(1, PlayerPrefs.GetInt("VibrationOn"));
        Assert.True(Ball.isVibrationOn);
    }

    [Fact]
    public void LinksFallBackToTheWebAndDialogsAnswer()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        Start();
        Do("click Twitter");
        // Twitter tries the app link, and 1.1 s later falls back to the web page.
        Wait(1.1f);
        Assert.True(Printed("OpenURL twitter://user"));
        Assert.True(Printed("OpenURL https://twitter.com/"));
        Do("click Facebook");
        // A pause and resume after the Facebook tap count as the app having opened, so no web
        // fallback follows.
        Do("pause");
        Do("resume");
        Wait(1.1f);
        Assert.True(Printed("OpenURL fb://page"));
        Assert.False(Printed("OpenURL https://facebook.com"));
        Do("click Instagram");
        Wait(1.1f);
        Assert.True(Printed("OpenURL https://instagram.com/"));

        Get<UIManager>("MenuCanvas").OnShareScoreButton();
        Assert.True(Printed("OpenURL twitter://post?text=OMG%21%20I%20scored%2042%20points"));
        Do("click RateUs");
        Do("yes");
        Assert.True(Printed("OpenURL https://play.google.com/store/apps/details"));
        Do("key escape");
        Assert.True(Printed("Dialog: Quit the game?"));
        // Answering no to the quit dialog keeps the game running; answering yes requests the quit.
        Do("no");
        Assert.False(PlayerLoop.QuitRequested);
        Do("key escape");
        Do("yes");
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void LeaderboardShowsTheBestReportedScore()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        Start();
        Do("click Leaderboard");
        Assert.True(Printed("Leaderboard YOUR_LEADERBOARD_ID: best score 42"));
    }

    [Fact]
    public void CrossPromoSlidesInAndOnlyAPaidNoAdsPurchaseRemovesAds()
    {
        Start();
        float fullWidth = Find("RightBar").transform.localPosition.x;
        // With the banner shown, the bar sits past 5 × 1080 / 1920 = 2.8125. Removing ads brings
        // it back to exactly that value.
        Assert.True(fullWidth > 5 * 1080 / 1920f);
        Wait(1);
        Assert.Equal(0f, ((RectTransform)Find("SmallPromo").transform).anchoredPosition.x);
        Assert.False(Find("LargePromo"));
        Assert.Equal(1, Count("Tapdaq impression NATIVE_AD_TYPE_EXTRA_SMALL"));
        Do("click SmallPromo");
        Assert.True(Printed("Tapdaq click NATIVE_AD_TYPE_EXTRA_SMALL"));
        // A game over brings in the large promo next to the small one.
        NotificationManager.FireEvent("OnGameOver", 0);
        Wait(1);
        Assert.True(Find("LargePromo") && Find("SmallPromo"));

        Do("click NoAds");
        Wait(1);
        Do("click Buy");
        // An unpaid purchase must run the activity indicator around the store's refusal, in that
        // order, and leave ads and the NoAds button in place.
        Assert.Equal(new[] { "Activity indicator started", "Store: purchase not paid", "Activity indicator stopped" },
            PlayerLoop.Log.SkipWhile(l => l != "Activity indicator started").Take(3));
        Assert.False(Printed("AdMob banner hidden"));
        Assert.True(Find("NoAds"));
        Assert.False(PlayerPrefs.HasKey("NoAdsEnabled"));
        Do("click NoAdsClose");
        Wait(1);
        Assert.False(Find("NoAdsPopup"));

        Do("click NoAds");
        Wait(1);
        // After a paid purchase, the banner is hidden, the camera gets the full screen and the
        // NoAds button goes away. A fresh start on the same prefs must show no AdMob output.
        PurchaseButton.PaidForTest();
        Do("click Buy");
        Assert.Equal(2, Count("Activity indicator stopped"));
        Assert.True(Printed("AdMob banner hidden"));
        Assert.Equal(1, PlayerPrefs.GetInt("NoAdsEnabled"));
        Assert.Equal(0f, Camera.main.rect.y);
        Assert.Equal(5 * 1080 / 1920f, Find("RightBar").transform.localPosition.x, 3);
        Assert.False(Find("NoAds"));
        StartAgain();
        Assert.False(Printed("AdMob"));
        Assert.False(Find("NoAds"));
        Assert.Equal(0f, Camera.main.rect.y);
    }

    [Fact]
    public void TallScreenMovesTheLayout()
    {
        // A 1125 × 2436 screen counts as the tall layout, which sets the camera size, the wave
        // heights, the grid cell width, the releaser scale and the Dead line that the asserts
        // below check.
        Screen.SetResolution(1125, 2436, true);
        Start();
        Assert.True(IPhoneXOptimizations.isiPhoneX);
        Assert.Equal(6f, Camera.main.orthographicSize);
        Assert.Equal(5.5f, Find("TopWaves").transform.position.y);
        Assert.Equal(-5.5f, Find("BottomWaves").transform.position.y);
        Assert.Equal(260f, Field<GridLayoutGroup>(Get<IPhoneXOptimizations>("IPhoneXOptimizations"), "skinSelectionGrid").cellSize.x);
        Assert.Equal(0.4f, Find("ReleaserSprite").transform.localScale.y);
        Assert.Equal(-1.2f, Find("ReleasePoint").transform.localPosition.y, 3);
        Assert.Equal(-6f, Find("Dead").transform.position.y);
    }

    [Fact]
    public void EventBusDeliversOnceInEitherFormUntilUnsubscribedOrRemoved()
    {
        Start();
        var progress = Get<ProgressManager>("ProgressManager");
        // A second subscription of the manager must not double delivery: one fire raises
        // TimesPlayed only to 1.
        NotificationManager.Subscribe(progress, "OnGameOver");
        NotificationManager.FireEvent("OnGameOver", 5);
        Assert.True(Find("GameOver"));
        Assert.Equal(1, PlayerPrefs.GetInt("TimesPlayed"));
        Assert.Equal(5, PlayerPrefs.GetInt("Score"));

        // One Unsubscribe stops delivery, despite the second Subscribe. A further Unsubscribe only
        // logs a warning.
        NotificationManager.Unsubscribe(progress, "OnGameOver");
        NotificationManager.FireEvent("OnGameOver", 6);
        Assert.Equal(1, PlayerPrefs.GetInt("TimesPlayed"));
        NotificationManager.Unsubscribe(progress, "OnGameOver");
        Assert.True(Printed("has not been subscribed to OnGameOver"));

        // After RemoveEvent, firing that event logs a failure. ClearEvents does the same for every
        // event.
        NotificationManager.RemoveEvent("OnGameOver");
        NotificationManager.FireEvent("OnGameOver", 7);
        Assert.True(Printed("Unable to fire OnGameOver event"));
        NotificationManager.ClearEvents();
        NotificationManager.FireEvent("OnScoreChange", 1);
        Assert.True(Printed("Unable to fire OnScoreChange event"));

        // A subscriber that leaves while the event is delivered does not make the next one miss it.
        NotificationManager.Subscribe(Find("Ball").AddComponent<LeavesOnGameOver>(), "OnGameOver");
        NotificationManager.Subscribe(progress, "OnGameOver");
        NotificationManager.FireEvent("OnGameOver", 8);
        Assert.Equal(2, PlayerPrefs.GetInt("TimesPlayed"));
        // Unsubscribing from an event the manager never joined logs a warning rather than
        // throwing.
        NotificationManager.Unsubscribe(progress, "OnScoreChange");
        Assert.True(Printed("has not been subscribed to OnScoreChange"));
    }

    /// <summary>
    /// Receives OnGameOver by method name and unsubscribes itself during delivery.
    /// </summary>
    class LeavesOnGameOver : MonoBehaviour
    {
        void OnGameOver() => NotificationManager.Unsubscribe(this, "OnGameOver");
    }
}
