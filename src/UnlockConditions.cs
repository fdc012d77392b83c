/// <summary>
/// Skin unlock milestones; each name is also the PlayerPrefs key that holds its counter.
/// </summary>
public enum UnlockConditions
{
    TimesPlayed,
    Score,
    HighScore,
    NumberOfPortalsUsed,
    NumberOfPerfectsInOneSession,
    NumberOfBlocksDestroyed,
    SkinsUnlocked,
    NumberOfDaysPlayedInARow,
    N_thDayPlayed
}
