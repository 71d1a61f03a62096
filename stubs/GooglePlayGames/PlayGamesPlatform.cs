// Stand-in for Google Play Games' PlayGamesClientConfiguration and PlayGamesPlatform: no Play services here; it logs.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            instance = new PlayGamesPlatform();
        }

        /// <summary>
        /// Play Games' Activate also makes the platform Social.Active; here it only logs and
        /// returns Instance, so Unity's Social API is not routed to it.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Debug.Log("Activating PlayGamesPlatform.");
            return Instance;
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (!Social.localUser.authenticated)
            {
                Debug.LogError("ShowLeaderboardUI can only be called after authentication.");
                return;
            }
            Debug.Log("Showing leaderboard " + leaderboardId);
        }
    }
}
