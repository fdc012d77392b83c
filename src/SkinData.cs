/*
 * Holds the serialized look of one skin and decides whether it is unlocked. Unlock state lives in
 * PlayerPrefs: a per-skin flag under SkinManager.SKIN_NAME_FORMAT, a per-skin ad counter under
 * VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, and a shared progress value keyed by the name of the
 * unlockCondition enum member. CheckUnlocked is the only method that writes, storing the flag once
 * the condition or the ad count is met; the progress methods only read.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinData {
    public Sprite previewSprite;
    public Sprite sprite;
    public Sprite perfectSprite;
    public Material material;
    public Material perfectMaterial;
    public ParticleSystem perfectParticle;
    public Color topLightColor;
    public Color destructionParticleColor;
    public Color destructionParticleSecondColor;
    public Color backgroundLightColor;
    public Color towerTopColor;
    public Color towerBottomColor;
    public Color towerNoiseColor;
    [Range(0, 1)]
    public float towerNoiseIntensity;
    public Color waveColor;
    public Texture2D colorTex;
    [Multiline]
    public string conditionText;

    [SerializeField] private UnlockConditions unlockCondition;
    [SerializeField] private ConditionType conditionType;
    [SerializeField] private int conditionValue;
    /// <summary>
    /// -1 means ads cannot unlock this skin; 0 unlocks it outright.
    /// </summary>
    [SerializeField] public int numberOfVideoAdsToUnlock = -1;

    public bool IsConditionTypeGreater { get { return conditionType == ConditionType.Greater; } }

    /// <summary>
    /// Once the flag is stored, later calls return at the flag check without rereading progress or
    /// firing the event again.
    /// </summary>
    public bool CheckUnlocked(int skinId) {
        if (SkinManager.IS_DEV_MODE) { return true; }
        if (conditionValue == -1) { return true; }
        if (numberOfVideoAdsToUnlock == 0) { return true; }

        string skinName = string.Format(SkinManager.SKIN_NAME_FORMAT, skinId);
        if (PlayerPrefs.GetInt(skinName, 0) > 0) { return true; }

        bool isUnlocked = false;

        // Missing progress reads as -1, so a Greater condition of 0 or more is not met before
        // anything is recorded.
        float currentValue = PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);

        // Enough watched ads unlock the skin whatever the progress condition says.
        if (AllVideoAdsWatched(skinId)) {
            isUnlocked = true;
        } else {
            switch (conditionType) {
                case ConditionType.Greater:
                    if (currentValue >= conditionValue) {
                        isUnlocked = true;
                    }
                    break;
                case ConditionType.Equals:
                    if (currentValue == conditionValue) {
                        isUnlocked = true;
                    }
                    break;
            }
        }

        // Reached only while the flag is not yet stored; writing it makes later calls return
        // early.
        if (isUnlocked) {
            PlayerPrefs.SetInt(skinName, 1);
            NotificationManager.FireEvent("OnSkinUnlocked", skinId);
        }

        return isUnlocked;
    }

    public float GetUnlockedProgress() {
        if (SkinManager.IS_DEV_MODE) { return 1f; }
        if (conditionValue == -1) { return 1f; }

        float currentValue = PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);
        switch (conditionType) {
            case ConditionType.Greater:
                // Float division: 30 recorded against a value of 120 gives 0.25, and the -1
                // default clamps to 0.
                return Mathf.Clamp01(currentValue / conditionValue);
            case ConditionType.Equals:
                return currentValue == conditionValue ? 1 : 0f;
            default:
                return 0;
        }
    }

    private int GetCurrentProgress() {
        // Defaults to 0 rather than -1, so the progress text reads 0 before anything is recorded.
        return PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), 0);
    }

    public bool AllVideoAdsWatched(int skinId) {
        // Compares against the per-skin counter that SkinManager.RecordVideoAdWatched increments.
        if (numberOfVideoAdsToUnlock < 0) { return false; }

        string skinWatchedAdsKeyName = string.Format(SkinManager.VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        int numberAdsWatchedForSkin = PlayerPrefs.GetInt(skinWatchedAdsKeyName, 0);
        if (numberAdsWatchedForSkin >= numberOfVideoAdsToUnlock) { return true; }

        return false;
    }

    public string GetProgressString() {
        // For example "30/120".
        return string.Format("{0}/{1}", GetCurrentProgress(), conditionValue);
    }

    public enum ConditionType {
        Greater,
        Equals
    }
}
