// Stand-in for UnityEngine (Unity engine): Unity Analytics and Social (Game Center) sign-in; nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics {
    public enum AnalyticsResult { Ok }

    /// <summary>Every call is recorded in Events or Transactions (stand-in lists) and answers Ok.</summary>
    public static class Analytics {
        /// <summary>Stand-in only: each CustomEvent, with a copy of its data (null when sent null).</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events =
            new List<(string name, IDictionary<string, object> data)>();

        /// <summary>Stand-in only: each Transaction as sent.</summary>
        public static readonly List<(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)> Transactions =
            new List<(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            Events.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) {
            Transactions.Add((productId, amount, currency, receiptPurchaseData, signature));
            return AnalyticsResult.Ok;
        }

        /// <summary>Stand-in only: empties Events and Transactions.</summary>
        public static void Clear() {
            Events.Clear();
            Transactions.Clear();
        }
    }
}

namespace UnityEngine.SocialPlatforms {
    /// <summary>Signed out until the host sets authenticated (and id); Authenticate never signs in.</summary>
    public class LocalUser {
        public bool authenticated { get; set; }
        public string id { get; set; } = "";

        /// <summary>Calls back with the current authenticated value.</summary>
        public void Authenticate(Action<bool> callback) {
            if (callback != null)
                callback(authenticated);
        }

        internal void Reset() {
            authenticated = false;
            id = "";
        }
    }
}

namespace UnityEngine {
    public static class Social {
        /// <summary>Always the same object: set Social.localUser.authenticated and .id to sign in.</summary>
        public static SocialPlatforms.LocalUser localUser { get; } = new SocialPlatforms.LocalUser();
    }
}
