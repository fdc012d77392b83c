using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;

public class SkinManager : MonoBehaviour {
#if UNITY_EDITOR
    public static readonly bool IS_DEV_MODE = true;
#else
    public static readonly bool IS_DEV_MODE = false;
#endif

    public static readonly string SKIN_NAME_FORMAT = "Skin_{0}";
    public static readonly string VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT = "VideoAdsWatchedFor_Skin_{0}";

    [SerializeField] private ProgressManager progressManager;
    [SerializeField] private HexagonController hexagon;
    [SerializeField] private Transform selectedCheckmarkTransform;
    [SerializeField] private PopUpManager popupManager;
    [SerializeField] private GameObject skinScrollerGameObject;
    [SerializeField] public SkinData[] skins;

    private SkinCellView[] skinCells;

    private void Awake() {
        PlayerPrefs.SetInt("Skin_0", 1);

        Init();

        NotificationManager.Subscribe(this, "OnSkinUnlocked");
    }

    private void Start() {
        SelectSkin(PlayerPrefs.GetInt("SelectedSkin", 0));
    }

    private void Init() {
        skinCells = skinScrollerGameObject.GetComponentsInChildren<SkinCellView>(true);
        UpdateSkinLocks();

        for (int i = 0; i < skins.Length; i++) {
            skinCells[i].InitCell(this, skins[i], i);
        }
    }

    public void SelectSkin(int skinId) {
        if (!skins[skinId].CheckUnlocked(skinId)) {
            popupManager.ShowPopUp(skins[skinId], skinId);
            return;
        }

        selectedCheckmarkTransform.parent = skinCells[skinId].checkMarkTransform;
        selectedCheckmarkTransform.localPosition = Vector3.zero;

        SetNewState(skinId, false);
        PlayerPrefs.SetInt("SelectedSkin", skinId);
        hexagon.ApplySkin(skins[skinId]);
        NotificationManager.FireEvent("OnSkinSelected", skins[skinId]);
    }

    public void UpdateSkinLocks() {
        for (int i = 0; i < skins.Length; i++) {
            bool isUnlocked = PlayerPrefs.GetInt(string.Format(SKIN_NAME_FORMAT, i)) > 0;
            if (!isUnlocked) {
                isUnlocked = skins[i].CheckUnlocked(i);
            }
            skinCells[i].SetSkinStatus(isUnlocked ? 1 : skins[i].GetUnlockedProgress());
        }
    }

    public void RecordVideoAdWatched(int skinId) {
        string skinWatchedAdsKeyName = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        int numberAdsWatchedForSkin = PlayerPrefs.GetInt(skinWatchedAdsKeyName, 0);
        numberAdsWatchedForSkin++;
        PlayerPrefs.SetInt(skinWatchedAdsKeyName, numberAdsWatchedForSkin);

        if (skins[skinId].AllVideoAdsWatched(skinId)) {
            skins[skinId].CheckUnlocked(skinId);
            skinCells[skinId].SetSkinStatus(1);

            popupManager.HidePopUp();
        }

        popupManager.UpdateRewardedVideoButton(skinId);
    }

    public int GetRemainingNumberOfAdVideosToUnlock(int skinId) {
        string skinWatchedAdsKeyName = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        int numberAdsWatchedForSkin = PlayerPrefs.GetInt(skinWatchedAdsKeyName, 0);

        return skins[skinId].numberOfVideoAdsToUnlock - numberAdsWatchedForSkin;
    }

    private void OnSkinUnlocked(int skinId) {
        SetNewState(skinId, true);
        popupManager.ShowMiniPopup(skins[skinId], false);
    }

    private void SetNewState(int skinId, bool state) {
        skinCells[skinId].SetNew(state);
        PlayerPrefs.SetInt(string.Format("Skin_{0}_new", skinId), state ? 1 : 0);
    }
}
