/*
 * Runs the game's advertising from one scene component: AdMob shows a bottom banner and
 * interstitials, Unity Ads shows interstitials and rewarded videos, and Tapdaq supplies native
 * cross-promo images that slide into view. Awake initializes the networks, and Start shows the
 * banner and shrinks the main camera's viewport to make room for it. Each game over, received
 * through NotificationManager, hides the promos, tries an interstitial every second time and
 * requests new native ads once Tapdaq's config has loaded. Tapdaq callbacks hooked in OnEnable
 * fetch each loaded ad's texture and display it. A completed no-ads purchase sets a flag, saved in
 * PlayerPrefs, that suppresses the banner and interstitials and is read again by Awake on later
 * launches.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Advertisements;
using Tapdaq;
using UnityEngine.UI;
using GoogleMobileAds.Api;

/// <summary>
/// AdMob ids set in the Unity inspector; every property returns the Android field.
/// </summary>
[Serializable]
public class AdMobIds
{
    /// <summary>
    /// I left some ids for iOS in here, so you don't have to try to find out what is required where.
    /// You can always use your own field and join them two into a single property and bake that into a constant yourself.
    /// </summary>
    [SerializeField] private string gameIdIOS;
    [SerializeField] private string bannerAdIdIOS;
    [SerializeField] private string interstitialAdIdIOS;

    [SerializeField] private string gameIdAndroid;
    [SerializeField] private string bannerAdIdAndroid;
    [SerializeField] private string interstitialAdIdAndroid;

    public string GameId
    {
        get
        {
            return gameIdAndroid;
        }
    }

    public string BannerAdId
    {
        get
        {
            return bannerAdIdAndroid;
        }
    }

    public string InterstitialAdId
    {
        get
        {
            return interstitialAdIdAndroid;
        }
    }
}

/// <summary>
/// Unity Ads game and placement ids set in the Unity inspector; every property returns the Android
/// field.
/// </summary>
[Serializable]
public class UnityAdsSettings
{
    /// <summary>
    /// I left some ids for iOS in here, so you don't have to try to find out what is required where.
    /// You can always use your own field and join them two into a single property and bake that into a constant yourself.
    /// </summary>
    [SerializeField] private string gameIdIOS;
    [SerializeField] private string interstitialPlacementIdIOS;
    [SerializeField] private string incentivizedPlacementIdIOS;

    [SerializeField] private string gameIdAndroid;
    [SerializeField] private string interstitialPlacementIdAndroid;
    [SerializeField] private string incentivizedPlacementIdAndroid;

    public string GameId
    {
        get
        {
            return gameIdAndroid;
        }
    }

    public string InterstitialPlacementId
    {
        get
        {
            return interstitialPlacementIdAndroid;
        }
    }

    public string IncentivizedPlacementId
    {
        get
        {
            return incentivizedPlacementIdAndroid;
        }
    }
}

public class AdsManager : MonoBehaviour
{
    private static readonly TDNativeAdType smallPromoAdType = TDNativeAdType.NATIVE_AD_TYPE_EXTRA_SMALL;
    private static readonly TDNativeAdType largePromoAdType = TDNativeAdType.NATIVE_AD_TYPE_LARGE;
    /// <summary>
    /// This viewport starts 8.8% up the screen and keeps 91.2% of its height, leaving the bottom
    /// strip uncovered for the bottom-anchored banner.
    /// </summary>
    private static readonly Rect cameraRectWithBanner = new Rect(0f, 0.088f, 1f, 0.912f);

	/// <summary>
	/// For example, a 1920 px screen at 480 dpi gives 1920 * 160 / 480 = 640.
	/// </summary>
	private int ScreenHeightDP
	{
		// dpi / 160 = scale; height / scale = DP
		get{return (int)(Screen.height * (160)/Screen.dpi);}
	}

	/// <summary>
	/// Picks a banner height by ScreenHeightDP band: under 400 gives 32, under 720 gives 50,
	/// otherwise 90; for example, 640 falls in the middle band and gives 50.
	/// </summary>
	private int SmartBannerSize
	{
		get
		{
			if (ScreenHeightDP < 400)
			{
				return 32;
			}
			else if (ScreenHeightDP < 720)
			{
				return 50;
			}
			else
			{
				return 90;
			}
		}
	}

		
	private int PixelsToDIP(int pixels) 
	{
		return pixels / DeviceDisplay.scaleFactor;
	}


	[SerializeField] private AdMobIds adMobIds;
	[SerializeField] private UnityAdsSettings unityAdsSettings;
    [SerializeField] private SkinManager skinManager;
	[SerializeField] private string heyzapPublisherID;

    [SerializeField] private string placementTag;

	// Tapdaq Cross-Platform Ad Buttons
	[SerializeField] private RectTransform smallCrossPromoObject;
    [SerializeField] private Image smallCrossPromoImage;
    [SerializeField] private RectTransform largeCrossPromoObject;
    [SerializeField] private Image largeCrossPromoImage;

	[SerializeField] private GameObject noAdsButton;

	/// <summary>
	/// Counts game overs since launch; OnGameOver uses its parity to show an interstitial on every
	/// second one.
	/// </summary>
	private int gameOverCounter;

	/// <summary>
	/// Set once the Tapdaq config loads; until then OnGameOver requests no native ads.
	/// </summary>
	private bool isTapDaqReady;
	private bool noAdsEnabled=false;

	private TDNativeAd smallNativeAd;
	private TDNativeAd largeNativeAd;

	private BannerView bannerView;
	private InterstitialAd admobInterstitial;

	/// <summary>
	/// Guards HideBannerAd so the camera rect and banner are only reset while a banner is up.
	/// </summary>
	private bool isBannerShown;
    private int currentRewardSkinId=-1;

    void Awake()
    {
        NotificationManager.Subscribe(this, "OnGameOver");

        // The saved flag makes a no-ads purchase last across launches; AdMob is then not
        // initialized, no interstitial is created, and HideAllAds is told not to save again
        // because the flag is already stored.
        if (PlayerPrefs.GetInt("NoAdsEnabled", 0) > 0 || noAdsEnabled == true)
        {
            noAdsEnabled = true;
            HideAllAds(false);
        }
        else
        {
            MobileAds.Initialize(adMobIds.GameId);

            ReloadAdMobInterstitial();
        }

        // Unity Ads is initialized even with ads disabled; ShowRewardedVideoAd does not check
        // noAdsEnabled.
        Advertisement.Initialize(unityAdsSettings.GameId);

        // Load Tapdaq
        AdManager.Init();
    }

    void Start()
    {
        // Start runs after Awake, so ShowBannerAd already sees the saved no-ads flag and returns
        // without creating a banner.
        ShowBannerAd();

        HideCrossPromoObjects();
    }

    void OnGameOver()
    {
        HideCrossPromoObjects();

        // The pre-increment makes the 2nd, 4th and 6th game overs try an interstitial, while the
        // 1st, 3rd and 5th do not.
        if (++gameOverCounter % 2 == 0)
        {
            ShowInterstitialAd();
        }

        // Tapdaq Cross-Platform Loading
        if (isTapDaqReady)
        {
            // Null requests both the small and the large native ad.
            LoadTapDaqAds(null);
        }
    }

    private void HideCrossPromoObjects()
    {
        largeCrossPromoObject.gameObject.SetActive(false);
        smallCrossPromoObject.gameObject.SetActive(false);


		// Places each promo one scaled width left of its anchor so DisplayNativeAd can slide it to
		// x = 0; for example, width 200 at scale 0.5 gives x = -100.
		smallCrossPromoObject.anchoredPosition = new Vector2(-smallCrossPromoObject.rect.width * smallCrossPromoObject.localScale.x, smallCrossPromoObject.anchoredPosition.y);
		largeCrossPromoObject.anchoredPosition = new Vector2(-largeCrossPromoObject.rect.width * largeCrossPromoObject.localScale.x, largeCrossPromoObject.anchoredPosition.y);
    }

    private void ShowBannerAd()
    {
		if (noAdsEnabled)
			return;
		
        // Screens taller than 720 dp get a standard banner and all others a smart banner; for
        // example, 640 dp gets SmartBanner.
        bannerView = new BannerView(adMobIds.BannerAdId, ScreenHeightDP>720?AdSize.Banner:AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        isBannerShown = true;

        // The camera is shrunk as soon as loading starts, not when the ad arrives.
        RearrangeForBannerAd(true);

    }

    private void HideBannerAd(bool destroy=false)
    {
        if (!isBannerShown)
            return;

        RearrangeForBannerAd(false);

        bannerView.Hide();
        // HideAllAds passes true, destroying the view, because ShowBannerAd creates no banner once
        // noAdsEnabled is set.
        if (destroy)
        {
            bannerView.Destroy();
        }
        isBannerShown = false;
    }

    private void ShowInterstitialAd()
    {
        if (noAdsEnabled)
            return;

        // AdMob is tried only when the saved TimesPlayed count is even and its ad is loaded;
        // otherwise Unity Ads shows its interstitial if ready, and if neither is available nothing
        // is shown.
        if (PlayerPrefs.GetInt("TimesPlayed", 0) % 2 == 0 && admobInterstitial.IsLoaded())
        {
            admobInterstitial.Show();
            ReloadAdMobInterstitial();
        }
        else
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show(unityAdsSettings.InterstitialPlacementId);
            }
        }
    }

    /// <summary>
    /// Replaces the previous interstitial object with a new one for the same id and starts loading
    /// it; ShowInterstitialAd checks IsLoaded before showing it.
    /// </summary>
    private void ReloadAdMobInterstitial()
    {
        admobInterstitial = new InterstitialAd(adMobIds.InterstitialAdId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        admobInterstitial.LoadAd(request);
    }

    private void RearrangeForBannerAd(bool bannerShown)
    {
        if (bannerShown)
        {
            Camera.main.rect = cameraRectWithBanner;
        }
        else
        {
            Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
        }

        // Broadcasts the change with no payload so subscribers can adjust to the new viewport.
        NotificationManager.FireEvent("OnCameraRectChanged", null);
    }

    public void ShowRewardedVideoAd(int itemId)
    {
        // The callback reads this field when the result arrives, so a later call made before then
        // changes which skin is credited.
        currentRewardSkinId = itemId;

        ShowOptions options = new ShowOptions();
        options.resultCallback = delegate (ShowResult result) {
            // Only a fully watched video credits the skin; skipped or failed results grant
            // nothing.
            if (result == ShowResult.Finished) 
            {
                skinManager.RecordVideoAdWatched(currentRewardSkinId);
            }
        };


        // If Unity Ads is not ready, nothing is shown and no callback fires, although
        // currentRewardSkinId has already been updated.
        if (Advertisement.IsReady())
        {
            Advertisement.Show(unityAdsSettings.IncentivizedPlacementId, options);
        }
    }

    /// <summary>
    /// These subscriptions are undone in OnDisable, so a disabled manager receives no Tapdaq
    /// callbacks.
    /// </summary>
    void OnEnable()
    {
        // Just some callbacks for Tapdaq.
        TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad += OnTapdaqConfigFailToLoad;
        TDCallbacks.AdAvailable += OnAdAvailable;
    }

    void OnDisable()
    {
        TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
        TDCallbacks.TapdaqConfigFailedToLoad -= OnTapdaqConfigFailToLoad;
        TDCallbacks.AdAvailable -= OnAdAvailable;
    }

    void OnTapdaqConfigLoaded()
    {
        // Only the small ad is requested at first; the large one is first requested on the next
        // game over.
        LoadTapDaqAds(false);

        isTapDaqReady = true;
    }

    void OnTapdaqConfigFailToLoad(TDAdError error)
    {
    }

    /// <summary>
    /// Null loads both sizes, true only the large one, false only the small one.
    /// </summary>
    private void LoadTapDaqAds(bool? large)
    {
        if (large == null)
        {
            AdManager.LoadNativeAdvertForTag(placementTag, smallPromoAdType);
            AdManager.LoadNativeAdvertForTag(placementTag, largePromoAdType);
            return;
        }

        if (large == true)
        {
            AdManager.LoadNativeAdvertForTag(placementTag, largePromoAdType);
            return;
        }

        AdManager.LoadNativeAdvertForTag(placementTag, smallPromoAdType);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        AdManager.OnApplicationPause(pauseStatus);
    }

    void OnAdAvailable(TDAdEvent e)
    {
        // Only native ads under this placement tag are handled; the ad size decides which field is
        // filled and which promo is shown.
        if (e.adType == "NATIVE_AD" && e.tag == placementTag)
        {
            if (e.GetNativeEventType() == smallPromoAdType)
            {
                // Stored before ShowNativeAd, which reads this field and later reports impressions
                // and clicks on it.
                smallNativeAd = AdManager.GetNativeAd(smallPromoAdType, placementTag);
                ShowNativeAd(smallPromoAdType);
            }
            else if (e.GetNativeEventType() == largePromoAdType)
            {
                largeNativeAd = AdManager.GetNativeAd(largePromoAdType, placementTag);
                ShowNativeAd(largePromoAdType);
            }
        }
    }

    void DisplayNativeAd(TDNativeAd nativeAd, RectTransform imageWrapper, Image image, TDNativeAdType nativeAdType)
    {
        Texture2D adTexture = nativeAd.texture;
        // Without a texture the promo stays hidden off to the left.
        if (adTexture == null)
        {
            Debug.LogError("Texture not loaded");
            return;
        }
        // The sprite covers the whole texture with a centered pivot.
        Sprite sprite = Sprite.Create(adTexture, new Rect(0, 0, adTexture.width, adTexture.height), Vector2.one * 0.5f);
        if (sprite != null)
        {
            image.rectTransform.sizeDelta = nativeAdType.ToVector2();
            image.sprite = sprite;
            imageWrapper.gameObject.SetActive(true);
            // Completes any running tween first so the new slide starts from a settled position,
            // then eases x to 0 over half a second.
            imageWrapper.DOKill(true);
            imageWrapper.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutExpo);
        }
    }


    // These callbacks are sent on show, so no need to send anything through AdManager.
    public void ShowNativeAd(TDNativeAdType adType)
    {
        // The matching native ad field must already be set by OnAdAvailable; the impression is
        // sent after DisplayNativeAd even if it returned early on a missing texture.
        if (adType == smallPromoAdType)
        {
            smallNativeAd.LoadTexture((obj) =>
            {
                DisplayNativeAd(obj, smallCrossPromoObject, smallCrossPromoImage, adType);
                AdManager.SendNativeImpression(smallNativeAd);
            });
        }
        else if (adType == largePromoAdType)
        {
            largeNativeAd.LoadTexture((obj) =>
            {
                DisplayNativeAd(obj, largeCrossPromoObject, largeCrossPromoImage, adType);
                AdManager.SendNativeImpression(largeNativeAd);
            });
        }
    }

    // This callback is used for any click event which occur in the prefab. 
    public void OnPromoClick(bool isLarge)
    {
        // Clicks are reported on whichever native ad was last stored for that size.
        if (isLarge)
            AdManager.SendNativeClick(largeNativeAd);
        else
            AdManager.SendNativeClick(smallNativeAd);
    }

    public void OnNoAdsPurchaseCompleted()
    {
        // The activity indicator is stopped on both success and failure.
        Handheld.StopActivityIndicator();

        noAdsEnabled = true;

        // Interstitials stop as well, because ShowInterstitialAd checks noAdsEnabled.
        HideAllAds(true);
    }

    public void OnNoAdsPurchaseFailed()
    {
        Handheld.StopActivityIndicator();
    }

    private void HideAllAds(bool save)
    {
        // Saving makes Awake disable ads on every later launch.
        if (save)
            PlayerPrefs.SetInt("NoAdsEnabled", 1);

        HideBannerAd(true);

        noAdsButton.SetActive(false);
    }
}
