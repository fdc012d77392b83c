// Stand-in for the Tapdaq ad SDK (an ad service): nothing is fetched. The config arrives, and each
// requested native advert becomes available, on a later frame through TDCallbacks, delivered by a
// small hidden MonoBehaviour as the SDK receives its native callbacks. Only the called members.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public enum TDNativeAdType { NATIVE_AD_TYPE_EXTRA_SMALL, NATIVE_AD_TYPE_LARGE }

    public static class TDNativeAdTypeExtensions
    {
        /// <summary>The advert's size in pixels.</summary>
        public static Vector2 ToVector2(this TDNativeAdType type) =>
            type == TDNativeAdType.NATIVE_AD_TYPE_LARGE ? new Vector2(600, 500) : new Vector2(300, 100);
    }

    public class TDAdError { }

    public class TDAdEvent
    {
        public string adType, tag;
        readonly TDNativeAdType nativeType;

        public TDAdEvent(string adType, string tag, TDNativeAdType nativeType)
        {
            this.adType = adType;
            this.tag = tag;
            this.nativeType = nativeType;
        }

        public TDNativeAdType GetNativeEventType() => nativeType;
    }

    public class TDNativeAd
    {
        public readonly TDNativeAdType type;
        public Texture2D texture;

        public TDNativeAd(TDNativeAdType type) { this.type = type; }

        public void LoadTexture(Action<TDNativeAd> callback)
        {
            Vector2 size = type.ToVector2();
            texture = new Texture2D((int)size.x, (int)size.y) { name = type.ToString() };
            callback(this);
        }
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdError> TapdaqConfigFailedToLoad;
        public static event Action<TDAdEvent> AdAvailable;

        internal static void ConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void Available(TDAdEvent e) => AdAvailable?.Invoke(e);
    }

    public static class AdManager
    {
        public static void Init() => Later(TDCallbacks.ConfigLoaded);

        public static void LoadNativeAdvertForTag(string tag, TDNativeAdType type) =>
            Later(() => TDCallbacks.Available(new TDAdEvent("NATIVE_AD", tag, type)));

        public static TDNativeAd GetNativeAd(TDNativeAdType type, string tag) => new TDNativeAd(type);
        public static void SendNativeImpression(TDNativeAd ad) => Debug.Log("Tapdaq impression " + ad.type);
        public static void SendNativeClick(TDNativeAd ad) => Debug.Log("Tapdaq click " + ad?.type);
        public static void OnApplicationPause(bool paused) { }

        static void Later(Action action)
        {
            if (!NativeCallbacks.instance) NativeCallbacks.instance = new GameObject("[Tapdaq]").AddComponent<NativeCallbacks>();
            NativeCallbacks.instance.pending.Add(action);
        }
    }

    /// <summary>Delivers the SDK's callbacks on the frame after they were asked for.</summary>
    class NativeCallbacks : MonoBehaviour
    {
        internal static NativeCallbacks instance;
        internal readonly List<Action> pending = new List<Action>();

        void Update()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var action in due) action();
        }
    }
}
