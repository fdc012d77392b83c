// Stand-in for the Google Play Games plug-in (GooglePlayGames, a sign-in and leaderboard service):
// a local player is always signed in, and the best reported score is kept per leaderboard here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();
        public static void Activate() => Social.Active = Instance;

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Play Games: local player signed in");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!BestScores.TryGetValue(board, out long best) || score > best) BestScores[board] = score;
            callback(true);
        }

        public void ShowLeaderboardUI(string board) =>
            Debug.Log($"Leaderboard {board}: best score {(BestScores.TryGetValue(board, out long best) ? best : 0)}");
    }
}
