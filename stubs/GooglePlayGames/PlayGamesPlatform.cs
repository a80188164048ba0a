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

        /// <summary>The configuration given to InitializeInstance (null before).</summary>
        public static PlayGamesClientConfiguration Configuration { get; private set; }

        public static bool Activated { get; private set; }

        /// <summary>How many times Authenticate was called, and the silent flag of the last call.</summary>
        public static int AuthenticateCalls { get; private set; }
        public static bool LastAuthenticateSilent { get; private set; }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        public static void Activate()
        {
            Activated = true;
        }

        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            AuthenticateCalls++;
            LastAuthenticateSilent = silent;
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
            Configuration = null;
            Activated = false;
            AuthenticateCalls = 0;
            LastAuthenticateSilent = false;
        }
    }
}
