/*
 * Drives three UI pop-ups with tweens: a sliding mini pop-up that announces skins, a large skin
 * pop-up with unlock progress and a rewarded-video button, and a no-ads pop-up that shares the
 * same dimming panel. Mini pop-ups go through a queue, so skins that arrive while one is on screen
 * are shown one after another. A static flag tracks whether the large pop-up is visible, and the
 * Escape key checks it to close the pop-up.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
    [SerializeField] private SkinManager skinManager;
    [SerializeField] private AdsManager adManager;

    [SerializeField] private RectTransform miniPopup;
    [SerializeField] private CanvasGroup popupPanel;
    [SerializeField] private RectTransform popup;
    [SerializeField] private RectTransform noAdsPopup;

    [SerializeField] private UnityEngine.UI.Image popUpSkinImage;
    [SerializeField] private UnityEngine.UI.Image miniPopupSkinImage;
    [SerializeField] private UnityEngine.UI.Text popUpChallengeText;

    [SerializeField] private GameObject progressIndicator;
    [SerializeField] private UnityEngine.UI.Text progressText;
    [SerializeField] private UnityEngine.UI.Image progressBar;

    [SerializeField] private UnityEngine.UI.Text numberOfVideosLeftText;
    [SerializeField] private UnityEngine.UI.Button watchVideoButton;

    [SerializeField] private float popupTransitionDuration = 0.5f;
    [SerializeField] private float popUpInitialScale;
    [SerializeField] private float miniPopupTransitionDuration = 0.25f;
    [SerializeField] private float miniPopupDuration = 2;

    [SerializeField] private Ease miniPopupShowEase;
    [SerializeField] private Ease miniPopupHideEase;
    [SerializeField] private Ease popupShowEase;
    [SerializeField] private Ease popupHideEase;

    private Queue<SkinData> newSkinQueue = new Queue<SkinData>();

    private bool isMiniPopupShown;
    public static bool isPopupShown = false;

    /// <summary>
    /// Starts every pop-up hidden, with the panel transparent and not blocking input, which is the
    /// same state the hide methods restore.
    /// </summary>
    private void Awake ()
    {
        popupPanel.alpha = 0;
        popupPanel.blocksRaycasts = false;
        popup.localScale = Vector3.zero;
        popupPanel.gameObject.SetActive (false);

        noAdsPopup.gameObject.SetActive (false);
        popup.gameObject.SetActive (false);
    }

    private void Update ()
    {
        // Escape closes only the large skin pop-up, and only after its fade-in has finished and
        // set isPopupShown.
        if (Input.GetKeyUp (KeyCode.Escape) && isPopupShown)
            HidePopUp ();
    }

    public void ShowMiniPopup (SkinData skin, bool force = false)
    {
        // With force set, the skin is shown at once, even if a mini pop-up is already sliding, and
        // the queue is skipped.
        if (!force && isMiniPopupShown)
        {
            newSkinQueue.Enqueue (skin);
            return;
        }

        isMiniPopupShown = true;

        miniPopupSkinImage.sprite = skin.previewSprite;

        // Slides in to anchored X 0, waits miniPopupDuration, then slides out to minus its own
        // width. With 0.25 s transitions and a 2 s hold, each skin takes 2.5 s.
        miniPopup.DOAnchorPosX (0, miniPopupTransitionDuration).SetEase (miniPopupShowEase).OnComplete (
            () => miniPopup.DOAnchorPosX (-miniPopup.rect.width, miniPopupTransitionDuration).SetEase (miniPopupHideEase).SetDelay (miniPopupDuration).OnComplete (
                () =>
                {
                    isMiniPopupShown = false;
                    // The busy flag is cleared before dequeuing so the next queued skin passes the
                    // check and starts its own slide; this chains until the queue is empty.
                    DequeueMiniPopUps ();
                }));
    }

    private void DequeueMiniPopUps ()
    {
        if (newSkinQueue.Count > 0)
            ShowMiniPopup (newSkinQueue.Dequeue ());
    }

    public void ShowPopUp (SkinData skin, int skinId)
    {
        popup.gameObject.SetActive (true);
        popupPanel.gameObject.SetActive (true);

        popup.localScale = Vector3.one * popUpInitialScale;

        popUpSkinImage.sprite = skin.previewSprite;
        popUpChallengeText.text = skin.conditionText;

        // The progress bar and text appear only for conditions of the greater kind; other skins
        // hide the indicator.
        if (skin.IsConditionTypeGreater)
        {
            progressIndicator.SetActive (true);
            progressText.text = skin.GetProgressString ();
            progressBar.fillAmount = skin.GetUnlockedProgress ();
        }
        else
            progressIndicator.SetActive (false);

        popupPanel.DOFade (1, popupTransitionDuration).SetEase (popupShowEase).OnComplete (
            () =>
                {
                    popupPanel.blocksRaycasts = true;
                    // Set only once the fade-in ends, so Escape is ignored during the show
                    // animation.
                    isPopupShown = true;
                });
        popup.DOScale (Vector3.one, popupTransitionDuration).SetEase (popupShowEase);

        numberOfVideosLeftText.text = skinManager.GetRemainingNumberOfAdVideosToUnlock (skinId).ToString ();
        // Old listeners are removed so the button requests a video only for the skin now shown.
        watchVideoButton.onClick.RemoveAllListeners ();
        watchVideoButton.onClick.AddListener (() => adManager.ShowRewardedVideoAd (skinId));
    }

    /// <summary>
    /// Uses the same panel fade as the skin pop-up but never sets isPopupShown, so Escape does not
    /// close it.
    /// </summary>
    public void ShowNoAdsPopUp ()
    {
        popupPanel.gameObject.SetActive (true);
        noAdsPopup.gameObject.SetActive (true);

        noAdsPopup.localScale = Vector3.one * popUpInitialScale;

        popupPanel.DOFade (1, popupTransitionDuration).SetEase (popupShowEase).OnComplete
            (() => {
                popupPanel.blocksRaycasts = true;
            });
        noAdsPopup.DOScale (Vector3.one, popupTransitionDuration).SetEase (popupShowEase);
    }

    public void HideNoAdsPopUp ()
    {
        noAdsPopup.DOScale (Vector3.one * popUpInitialScale, popupTransitionDuration).SetEase (popupHideEase);
        popupPanel.DOFade (0, popupTransitionDuration).SetEase (popupHideEase).OnComplete (
            () =>
            {
                popupPanel.gameObject.SetActive (false);
                noAdsPopup.gameObject.SetActive (false);
                popupPanel.blocksRaycasts = false;
            });
    }

    public void HidePopUp ()
    {
        // Cleared at once, so pressing Escape during the hide animation does not start a second
        // hide.
        isPopupShown = false;

        popup.DOScale (Vector3.one * popUpInitialScale, popupTransitionDuration).SetEase (popupHideEase);
        popupPanel.DOFade (0, popupTransitionDuration).SetEase (popupHideEase).OnComplete (
            () =>
                {
                    popupPanel.gameObject.SetActive (false);
                    popup.gameObject.SetActive (false);
                    popupPanel.blocksRaycasts = false;
                });
    }

    public void UpdateRewardedVideoButton (int skinId)
    {
        int videoLeft = skinManager.GetRemainingNumberOfAdVideosToUnlock (skinId);
        // When no videos remain, the label keeps its last value instead of showing zero or less.
        if (videoLeft <= 0)
            return;

        numberOfVideosLeftText.text = videoLeft.ToString ();
    }
}
