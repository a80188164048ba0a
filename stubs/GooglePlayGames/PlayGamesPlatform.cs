// Stand-in for the Google Play Games plugin: configuration, activation and sign-in.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform _instance;

        public static bool DebugLogEnabled;

        /// <summary>The id token of the signed-in account; null or empty means no account is signed in.</summary>
        public static string SignedInIdToken;

        public static bool Activated { get; private set; }

        /// <summary>How many times Authenticate was called.</summary>
        public static int AuthenticateCalls { get; private set; }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// Ignores the configuration, which the real plugin keeps for its client.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Activated = true;
        }

        /// <summary>
        /// Ignores silent and shows no sign-in UI, unlike the real plugin.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            AuthenticateCalls++;
            if (callback != null) callback(!string.IsNullOrEmpty(SignedInIdToken));
        }

        public void GetIdToken(Action<string> callback)
        {
            if (callback != null) callback(SignedInIdToken);
        }

        public static void Reset()
        {
            _instance = null;
            DebugLogEnabled = false;
            SignedInIdToken = null;
            Activated = false;
            AuthenticateCalls = 0;
        }
    }
}
