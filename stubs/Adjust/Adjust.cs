// Stand-in for the Adjust SDK (ad attribution): configuration, start and tracked events.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        public string AppToken { get; private set; }

        /// <summary>
        /// Ignores environment, which the real SDK config keeps to pick sandbox or production.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            AppToken = appToken;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }

        public void setLaunchDeferredDeeplink(bool launch)
        {
        }

        public void setDeferredDeeplinkDelegate(Action<string> deferredDeeplinkDelegate, string sceneName)
        {
        }
    }

    public class AdjustEvent
    {
        public string EventToken { get; private set; }
        public Dictionary<string, string> CallbackParameters { get; } = new Dictionary<string, string>();
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            CallbackParameters[key] = value;
        }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public class Adjust : UnityEngine.MonoBehaviour
    {
        public string appToken;

        /// <summary>The config given to the last start (null before).</summary>
        public static AdjustConfig StartedConfig { get; private set; }

        /// <summary>Every event given to trackEvent, in order.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        /// <summary>
        /// Only records the config; unlike the real SDK, nothing starts and nothing is sent.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            StartedConfig = adjustConfig;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
        }

        public static void Reset()
        {
            StartedConfig = null;
            TrackedEvents.Clear();
        }
    }
}
