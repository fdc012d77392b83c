// Stand-in for the Unity engine's service front ends: Social (UnityEngine.SocialPlatforms, whose
// platform the Play Games stand-in provides) and Unity Ads (UnityEngine.Advertisements, an ad
// service: nothing is shown, the placement is printed and the result answered at once).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter { }

namespace UnityEngine.Assertions { }

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        /// <summary>What the next video answers; Finished unless a test sets it.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static void Initialize(string gameId) => initialized = true;
        public static bool IsReady() => initialized;
        public static void Show(string placementId) => Show(placementId, null);

        public static void Show(string placementId, ShowOptions options)
        {
            PlayerLoop.Print("Unity Ads shows " + placementId);
            options?.resultCallback?.Invoke(NextResult);
        }
    }
}
