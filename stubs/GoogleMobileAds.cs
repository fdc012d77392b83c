// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api, an ad service): nothing is fetched
// or shown; the banner and interstitials print what a player would see.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        readonly string name;
        AdSize(string name) { this.name = name; }
        public static readonly AdSize Banner = new AdSize("banner"), SmartBanner = new AdSize("smart banner");
        public override string ToString() => name;
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        readonly AdSize size;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.size = size; }
        public void LoadAd(AdRequest request) => Debug.Log("AdMob " + size + " shown at the bottom");
        public void Hide() => Debug.Log("AdMob banner hidden");
        public void Destroy() => Debug.Log("AdMob banner destroyed");
    }

    public class InterstitialAd
    {
        bool loaded;
        public InterstitialAd(string adUnitId) { }
        /// <summary>
        /// Loading succeeds at once here; the real SDK loads over the network, and IsLoaded stays
        /// false until that load finishes.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            Debug.Log("AdMob interstitial shown");
            loaded = false;
        }
    }
}
