/*
 * Records lifetime play statistics in PlayerPrefs under keys named after UnlockConditions members,
 * and asks SkinManager to recheck skin locks when they may have changed. On Start it subscribes to
 * the game-over, new-high-score and skin-unlocked notifications, updates the day counters, then
 * refreshes the locks once. Other game code adds portal, block and perfect counts through the
 * public methods.
 */
using System;
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
    [SerializeField] private SkinManager skinManager;

    /// <summary>
    /// Each key is the enum member's name, so a stored statistic and the unlock condition it feeds
    /// share one name.
    /// </summary>
    private string timesPlayedPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.TimesPlayed);
    private string scorePlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.Score);
    private string highScorePlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.HighScore);
    private string portalsUsedPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.NumberOfPortalsUsed);
    private string perfectsInOneSessionPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.NumberOfPerfectsInOneSession);
    private string numberOfDestroyedBlocksPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.NumberOfBlocksDestroyed);
    private string numberOfSkinsUnlockedPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.SkinsUnlocked);
    private string numberOfDaysPlayedInARowPlayerPref = Enum.GetName (typeof (UnlockConditions), UnlockConditions.NumberOfDaysPlayedInARow);
    private string nThDayPlayed = Enum.GetName (typeof (UnlockConditions), UnlockConditions.N_thDayPlayed);

    private void Start ()
    {
        NotificationManager.Subscribe (this, "OnGameOver");
        NotificationManager.Subscribe (this, "OnNewHighScore");
        NotificationManager.Subscribe (this, "OnSkinUnlocked");

        HandleDateTimeProgress ();
        skinManager.UpdateSkinLocks ();
    }

    private void HandleDateTimeProgress ()
    {
        // Written with DateTime.ToString and read back with TryParse, so a missing or unparsable
        // value goes to the else branch and only records today.
        string lastPlayedDay = PlayerPrefs.GetString ("LastDayPlayed", string.Empty);

        DateTime lastPlayedDate;
        DateTime today = System.DateTime.Now;

        if (DateTime.TryParse (lastPlayedDay, out lastPlayedDate))
        {
            TimeSpan timeDifference = today - lastPlayedDate;

            // A gap of 24 to under 48 hours extends the streak, 48 hours or more resets it to 1,
            // and under 24 hours leaves it as it is.
            if (timeDifference.TotalHours >= 24 && timeDifference.TotalHours < 48)
                PlayerPrefs.SetInt (numberOfDaysPlayedInARowPlayerPref, PlayerPrefs.GetInt (numberOfDaysPlayedInARowPlayerPref, 1) + 1);
            else if (timeDifference.TotalHours >= 48)
                PlayerPrefs.SetInt (numberOfDaysPlayedInARowPlayerPref, 1);

            // LastDayPlayed moves forward only after a gap of 24 hours or more, so the gap is
            // measured from the last counted day, not the last launch. For example, with Monday
            // 10:00 stored, a Tuesday 09:00 launch changes nothing. A Tuesday 11:00 launch raises
            // both counters (from a missing key, 1 + 1 = 2) and stores Tuesday 11:00.
            if (timeDifference.TotalHours >= 24)
            {
                PlayerPrefs.SetInt (nThDayPlayed, PlayerPrefs.GetInt (nThDayPlayed, 1) + 1);
                PlayerPrefs.SetString ("LastDayPlayed", today.ToString ());
            }
        }
        else
            PlayerPrefs.SetString ("LastDayPlayed", today.ToString ());
    }

    public void AddPortalsUsed (int portalCount)
    {
        PlayerPrefs.SetInt (portalsUsedPlayerPref, PlayerPrefs.GetInt (portalsUsedPlayerPref, 0) + portalCount);
    }

    public void AddDestroyedBlocks (int blockCount)
    {
        PlayerPrefs.SetInt (numberOfDestroyedBlocksPlayerPref, PlayerPrefs.GetInt (numberOfDestroyedBlocksPlayerPref, 0) + blockCount);
    }

    public void UpdatePerfectsInOneSession (int perfectCount)
    {
        // Keeps the best count ever reached, not the latest one.
        if (perfectCount > PlayerPrefs.GetInt (perfectsInOneSessionPlayerPref, 0))
            PlayerPrefs.SetInt (perfectsInOneSessionPlayerPref, perfectCount);
    }

    private void OnSkinUnlocked (int skinId)
    {
        int numberOfSkinsUnlocked = PlayerPrefs.GetInt (numberOfSkinsUnlockedPlayerPref) + 1;
        PlayerPrefs.SetInt (numberOfSkinsUnlockedPlayerPref, numberOfSkinsUnlocked);

        // Requests a review only when this count reaches exactly 4 or 9.
        if (numberOfSkinsUnlocked == 4 || numberOfSkinsUnlocked == 9)
            iOSReviewRequest.Request ();

        print ("skinUnlocked: " + skinId);
    }

    private void OnGameOver (int score)
    {
        int timesPlayed = PlayerPrefs.GetInt (timesPlayedPlayerPref, 0);
        PlayerPrefs.SetInt (timesPlayedPlayerPref, ++timesPlayed);

        // Overwrites with the latest game's score rather than keeping a maximum.
        PlayerPrefs.SetInt (scorePlayerPref, score);

        skinManager.UpdateSkinLocks ();
    }

    private void OnNewHighScore ()
    {
        skinManager.UpdateSkinLocks ();
    }
}
