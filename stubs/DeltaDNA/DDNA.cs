// Stand-in for the deltaDNA analytics SDK: start-up settings, recorded events and products.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    public class Settings
    {
        public bool UseEventStore { get; set; }
    }

    public class DDNA
    {
        static DDNA _instance;

        public static DDNA Instance
        {
            get { return _instance ?? (_instance = new DDNA()); }
        }

        public string ClientVersion { get; set; }
        public Settings Settings { get; } = new Settings();

        public bool HasStarted { get; private set; }

        /// <summary>Generated once per instance (a new one after Reset).</summary>
        public string UserID { get; private set; } = Guid.NewGuid().ToString("N");

        /// <summary>Every event given to RecordEvent, in order (the same objects).</summary>
        public readonly List<GameEvent> RecordedEvents = new List<GameEvent>();

        public void UseCollectTimestamp(bool useCollect)
        {
        }

        /// <summary>
        /// The key and URLs are ignored and nothing is sent; the real SDK starts up against those
        /// endpoints.
        /// </summary>
        public void StartSDK(string envKey, string collectUrl, string engageUrl)
        {
            HasStarted = true;
        }

        /// <summary>
        /// Events are only kept in RecordedEvents; the real SDK queues them for upload to the
        /// collect service.
        /// </summary>
        public void RecordEvent(GameEvent gameEvent)
        {
            RecordedEvents.Add(gameEvent);
        }

        /// <summary>Drops the instance; the next Instance is a fresh one (not started, no events, new UserID).</summary>
        public static void Reset()
        {
            _instance = null;
        }
    }

    public class GameEvent
    {
        public string Name { get; private set; }
        public Dictionary<string, object> Params { get; } = new Dictionary<string, object>();

        public GameEvent(string name)
        {
            Name = name;
        }

        /// <summary>Adds or replaces a parameter.</summary>
        public GameEvent AddParam(string key, object value)
        {
            Params[key] = value;
            return this;
        }
    }

    public class Product
    {
        public readonly List<(string Name, string Type, int Amount)> Items = new List<(string Name, string Type, int Amount)>();
        public readonly List<(string Name, string Type, int Amount)> VirtualCurrencies = new List<(string Name, string Type, int Amount)>();
        public string RealCurrencyType { get; private set; }
        public int RealCurrencyAmount { get; private set; }

        public Product AddItem(string name, string type, int amount)
        {
            Items.Add((name, type, amount));
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            VirtualCurrencies.Add((name, type, amount));
            return this;
        }

        public Product SetRealCurrency(string type, int amount)
        {
            RealCurrencyType = type;
            RealCurrencyAmount = amount;
            return this;
        }
    }
}
