/*
 * Sends the game's analytics events to up to three services: Unity Analytics, Adjust and deltaDNA,
 * each behind its own static flag. Awake on the first instance turns those services on once, fills
 * the Adjust event-name-to-token table and keeps the object alive across scene loads. After that,
 * any code can call the static Register methods. Each Register method builds a deltaDNA GameEvent
 * with the Add...Params helpers, and separately builds a string-keyed dictionary with the
 * Add...ToHash helpers; that dictionary feeds Unity Analytics and becomes the Adjust callback
 * parameters. The equipped plane, missile and gun names are shared static state set by
 * StorePlaneInfo, and player stats come from the global app data, which must exist before most
 * events fire.
 */
using System;
using System.Collections.Generic;
using com.adjust.sdk;
using DeltaDNA;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{

    /// <summary>
    /// Names of the last loadout passed to StorePlaneInfo, attached to most events; they start
    /// empty and StorePlaneInfo never sets them to null.
    /// </summary>
    private static string _sStrPlaneName = string.Empty;
    private static string _sStrMissileName = string.Empty;
    private static string _sStrGunName = string.Empty;

    /// <summary>
    /// deltaDNA needs two flags: this one, and _bDeltaDNAStarted, which turns true once StartSDK
    /// has been called.
    /// </summary>
    private static bool _bDeltaDNAEnabled = true;
    private static bool _bDeltaDNAStarted = false;
    /// <summary>
    /// Stays false until Awake calls InitializeUnityAnalytics, so Unity Analytics events raised
    /// before that are skipped.
    /// </summary>
    private static bool _bUnityAnalyticsEnabled = false;
    /// <summary>
    /// Checked by registerAdjustEvent and by the IAP and NUF paths; no method here changes it.
    /// </summary>
    private static bool _bAdjustEnabled = true;

    /// <summary>
    /// True only after InitializeDDNA has started the SDK, so deltaDNA events raised before the
    /// first Awake are dropped instead of sent.
    /// </summary>
    private static bool IsDeltaDNAEnabled { get { return _bDeltaDNAEnabled && _bDeltaDNAStarted; } }

    /// <summary>
    /// Maps the internal event name, such as MissionStarted or NUF3, to its Adjust token. It is
    /// filled once in InitialiseAdjust, and a name without an entry produces a warning instead of
    /// an event.
    /// </summary>
    private static Dictionary<string, string> _AdjustTokenMap = new Dictionary<string, string>();

    /// <summary>
    /// Prefix that ProcessEventName puts in front of event names.
    /// </summary>
    private const string GOOGLE_BETA_PREFIX = "GB_";

    // Purchase-related Analytics Event Data Structures
    public class ItemTransactionInfo
    {
        /// <summary>
        /// Currency and amount paid, shared by the purchase and upgrade records; the enums go to
        /// deltaDNA as names and to Unity Analytics as integers.
        /// </summary>
        public CurrencyType CurrencyType { get; set; }
        public int          CurrencyAmount{ get; set; }
    }

    /// <summary>
    /// One item received in a purchase; each becomes one entry of the deltaDNA productsReceived
    /// product.
    /// </summary>
    public class ItemInfo
    {
        public ItemType ItemType { get; set; }
        public string   ItemID { get; set; }
        public int      Count { get; set; }

        /// <summary>
        /// Maps an item ID to its type by prefix; for example gi_ followed by anything gives gun.
        /// The fuel prefix has no underscore, so any ID beginning with fuel matches, and an ID with
        /// no known prefix gives none. A null ID throws, since StartsWith is called on it.
        /// </summary>
        public static ItemType GetTypeFromID( string id )
        {
            ItemType type = global::ItemType.none;

            if (id.StartsWith("pi_"))
            {
                type = global::ItemType.plane;
            }
            else if (id.StartsWith("gi_"))
            {
                type = global::ItemType.gun;
            }
            else if (id.StartsWith("ri_"))
            {
                type = global::ItemType.missile;
            }
            else if (id.StartsWith("pp_"))
            {
                type = global::ItemType.planeParts;
            }
            else if (id.StartsWith("wp_"))
            {
                type = global::ItemType.weaponParts;
            }
            else if (id.StartsWith("sb_"))
            {
                type = global::ItemType.sessionBuff;
            }
            else if (id.StartsWith("fuel"))
            {
                type = global::ItemType.fuel;
            }
            else if (id.StartsWith("st_"))
            {
                type = global::ItemType.skinToken;
            }

            return type;
        }
    }

    /// <summary>
    /// Purchase record passed to RegisterPurchaseItemEvent. Items is optional, and when it is null
    /// no productsReceived parameter is added to the deltaDNA event.
    /// </summary>
    public class ItemPurchaseInfo : ItemTransactionInfo
    {
        public ItemType ItemType { get; set; }
        public string   ItemID { get; set; }
        public List<ItemInfo> Items;
    }

    /// <summary>
    /// Upgrade record passed to RegisterUpgradeEvent; UpgradeIndex is zero-based here and is
    /// reported to deltaDNA as index plus one.
    /// </summary>
    public class ItemUpgradeInfo : ItemTransactionInfo
    {
        public UpgradeType UpgradeType  { get; set; }
        public int UpgradeIndex { get; set; }
        public int UpgradeLevel { get; set; }
    }

    /// <summary>
    /// Ordered onboarding milestones. RegisterUserProgressionEvent accepts a step only when it is
    /// exactly one above the stored step, so the values must stay consecutive from 1. End aliases
    /// the last step and marks the sequence as finished.
    /// </summary>
    public enum ProgressionStep 
    {

        // EMPTY
        None = 0,

        // Actual Steps
        ClickedStoryBoard   =  1,
        FinishedTutorial    =  2,
        SetUserName         =  3,
        PurchasePlane       =  4,
        FirstCarrierScreen  =  5,
        FirstMissionScreen  =  6,
        SelectedFirstMission =  7,
        FirstVSScreen   =  8,
        FinishedFirstMission    =  9,
        CollectedMissionReward  = 10,
        BoughtUpgrade      = 11,
        SecondCarrierScreen =  12,
        SecondMissionScreen =  13,
        SecondVSScreen      =  14,
        FinishedSecondMission =  15,

        // End
        End = FinishedSecondMission,
    };

    /// <summary>
    /// isConfigured is static, so only the first instance starts the services and survives scene
    /// loads. Later instances skip setup, which also keeps the Adjust token map from being filled
    /// twice, where Dictionary.Add would throw on the duplicate keys.
    /// </summary>
    void Awake()
    {
        if(!isConfigured)
        {
            InitializeUnityAnalytics();
            InitialiseAdjust();
            InitializeDDNA();

            DontDestroyOnLoad(gameObject);
        }

        isConfigured = true;
    }

    public void InitializeUnityAnalytics()
    {
        _bUnityAnalyticsEnabled = true;
    }

    /// <summary>
    /// Returns the current UTC time shifted by the global app data's deviceTimeDelay, or plain UTC
    /// time when that data does not exist yet; the nullable result is never null here.
    /// </summary>
    public static DateTime? TimeStampFunc()
    {
        return (GlobalAppData.GlobalAppDataInstance != null) ?
            (DateTime.UtcNow + GlobalAppData.GlobalAppDataInstance.deviceTimeDelay) : DateTime.UtcNow;
    }

    /// <summary>
    /// Client version, collect timestamps and the event store setting are applied before StartSDK.
    /// _bDeltaDNAStarted is set only after the start call returns, and that is what opens
    /// IsDeltaDNAEnabled.
    /// </summary>
    public static void InitializeDDNA()
    {
        DDNA.Instance.ClientVersion = GameServiceManager.GameVersion;
        DDNA.Instance.UseCollectTimestamp(true);
        DDNA.Instance.Settings.UseEventStore = false;

        DDNA.Instance.StartSDK("YOUR_DELTADNA_ENVIRONMENT_KEY", "http://collect9471nmssr.deltadna.net/collect/api",
            "http://engage9471nmssr.deltadna.net");
        _bDeltaDNAStarted = true;
    }

    private static bool isConfigured = false;

    /// <summary>
    /// Adjust is started only when an Adjust component sits on the same object, using its app token
    /// in the production environment and routing deferred deep links to OnDeferredDeeplink. The
    /// token table is filled whether or not Adjust started. Its names must match the strings the
    /// Register methods build, such as MultiplayerMissionFailed or TUT_4_EVADE.
    /// </summary>
    private void InitialiseAdjust()
    {
        Adjust adjust = GetComponent<Adjust>();
        if (adjust)
        {
            string appToken = adjust.appToken;
            AdjustEnvironment environment = AdjustEnvironment.Production;

            AdjustConfig adjustConfig = new AdjustConfig(appToken, environment);
            adjustConfig.setLogLevel(AdjustLogLevel.Verbose);
            adjustConfig.setLaunchDeferredDeeplink(true);
            adjustConfig.setDeferredDeeplinkDelegate(OnDeferredDeeplink, "Adjust");
            Debug.Log("[SSLog] Activated DeferredDeeplink from Unity");

            Adjust.start(adjustConfig);
        }

        // Keys are the event names before any deltaDNA lowercasing; the tokens are opaque
        // identifiers matched on the Adjust side.
        _AdjustTokenMap.Add("MissionCompleted"       , "rh9py8");
        _AdjustTokenMap.Add("MissionFailed"          , "ypn69b");
        _AdjustTokenMap.Add("MissionStarted"         , "m596xi");
        _AdjustTokenMap.Add("MultiplayerMissionCompleted", "zcsumg");
        _AdjustTokenMap.Add("MultiplayerMissionFailed"   , "sbdmos");
        _AdjustTokenMap.Add("MultiplayerMissionStarted"  , "p9k9lf");
        _AdjustTokenMap.Add("InAppPurchaseCompleted", "swh4ah");
        _AdjustTokenMap.Add("NUF1", "ezo3mo");
        _AdjustTokenMap.Add("NUF2", "ym04mj");
        _AdjustTokenMap.Add("NUF3", "bxobby");
        _AdjustTokenMap.Add("NUF4", "fpm3os");
        _AdjustTokenMap.Add("NUF5", "ees3qt");
        _AdjustTokenMap.Add("NUF6", "tipmvl");
        _AdjustTokenMap.Add("STORYBOARD", "wkz2oy");
        _AdjustTokenMap.Add("TUT_1_MISSILE", "98e90l");
        _AdjustTokenMap.Add("TUT_2_GUN", "eqva9g");
        _AdjustTokenMap.Add("TUT_3_FLARE", "l24i4q");
        _AdjustTokenMap.Add("TUT_4_EVADE", "gnoic4");
        _AdjustTokenMap.Add("TUT_5_JOYSTICK", "d46117");
        _AdjustTokenMap.Add("TUT_6_ABILITY", "t1rf2s");
        _AdjustTokenMap.Add("TUT_7_BOSS", "dd3zpj");
    }

    /// <summary>
    /// Receives the deferred deep link from Adjust and only logs it.
    /// </summary>
    private void OnDeferredDeeplink(string deeplink)
    {
        Debug.Log("[SSLog] Deferred Deeplink:" + deeplink);
    }

    /// <summary>
    /// Sends a mission start to all three services. deltaDNA gets missionStarted or
    /// multiplayerMissionStarted with user, loadout and mission parameters, and Unity Analytics and
    /// Adjust get the same hash. When bMultiPlayer is true, multiPlayerData must be non-null,
    /// because its league, elo and rank are read directly.
    /// </summary>
    public static void RegisterStartMissionEvent(string missionID, bool bMultiPlayer = false, MultiplayerEventData multiPlayerData = null )
    {
        // The capitalised name is both the Unity Analytics event and the Adjust token key;
        // GetDDNAEventName derives the deltaDNA name from it.
        string strEventType = bMultiPlayer ? "MultiplayerMissionStarted" : "MissionStarted";

        if (IsDeltaDNAEnabled)
        {
            GameEvent gameEvent = new GameEvent(GetDDNAEventName(strEventType));
            gameEvent = AddUserInfoParams(gameEvent);
            gameEvent = AddPlaneInfoParams(gameEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
            gameEvent = AddMissionInfoParams(gameEvent, missionID);
            DDNA.Instance.RecordEvent(gameEvent);
        }

        Dictionary<string, object> hashData = new Dictionary<string, object>();
        AddUserInfoToHash( hashData );
        AddPlaneInfoToHash(hashData);
        AddMissionInfoToHash(hashData, missionID);

        // League data is added only for multiplayer and the tutorial flag only for single-player,
        // so a hash never carries both.
        if (bMultiPlayer)
        {
            AddMPMissionInfoToHash(hashData, multiPlayerData.leagueId, multiPlayerData.elo, multiPlayerData.rank);
        }
        else
        {
            AddTutorialInfoToHash(hashData, missionID);
        }
        
        if (_bUnityAnalyticsEnabled)
        {
            registerUnityAnalyticsEvent(strEventType, hashData);
        }

        // registerAdjustEvent checks _bAdjustEnabled itself, so no flag test is needed here.
        registerAdjustEvent(strEventType, hashData);
    }

    /// <summary>
    /// Lowercases only the first character, e.g. MissionFailed gives missionFailed. The name must
    /// be non-empty, since letters[0] is read.
    /// </summary>
    static string GetDDNAEventName(string strEventName)
    {
        //Change 1st letter to lower case
        char[] letters = strEventName.ToCharArray();
        letters[0] = char.ToLower(letters[0]);

        return new string(letters);
    }

    /// <summary>
    /// Sends a mission end as completed or failed, adding a Multiplayer prefix for multiplayer. For
    /// example, a lost multiplayer match gives MultiplayerMissionFailed for Unity Analytics and
    /// Adjust, and multiplayerMissionFailed for deltaDNA. The fired missile count is read once from
    /// the achievement manager and used for both payloads.
    /// </summary>
    public static void RegisterEndMissionEvent(string missionID, MissionResultData missionResult, 
        bool bMultiPlayer = false, MultiplayerEventData multiPlayerData = null )
    {
        string strEventPrefix = bMultiPlayer ? "Multiplayer" : string.Empty;
        int missileFired = GetFiredMissileCount();

        string strEventType = missionResult.bMissionSuccess ? "MissionCompleted" : "MissionFailed";
        strEventType = strEventPrefix + strEventType;

        if (IsDeltaDNAEnabled)
        {
            GameEvent gameEvent = new GameEvent(GetDDNAEventName(strEventType));
            gameEvent = AddUserInfoParams(gameEvent);
            gameEvent = AddPlaneInfoParams(gameEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
            gameEvent = AddMissionInfoParams(gameEvent, missionID);
            // Accuracy arrives as a fraction and is scaled to a truncated percentage, e.g. 0.756
            // gives 75. Dodged is passed unscaled because AddMissionResultInfoParams scales it.
            gameEvent = AddMissionResultInfoParams(gameEvent, missionResult.timeInSeconds, (int)(missionResult.accuracy * 100.0f),
                missionResult.dodged, missileFired, missionResult.missionXPReward, missionResult.bMissionSuccess);
            DDNA.Instance.RecordEvent(gameEvent);
        }

        Dictionary<string, object> hashData = new Dictionary<string, object>();
        AddUserInfoToHash(hashData);
        AddPlaneInfoToHash(hashData);
        AddMissionInfoToHash(hashData, missionID);
        if (bMultiPlayer)
        {
            // Elo and rank fall back to 0 when the result has no elo data, while the league still
            // comes from multiPlayerData, which must be non-null.
            int elo = 0;
            int rank = 0;
            if (missionResult.eloResult != null)
            {
                elo = missionResult.eloResult.newElo;
                rank = missionResult.eloResult.newRank;
            }
            AddMPMissionInfoToHash(hashData, multiPlayerData.leagueId, elo, rank);
        }

        // Here dodged is scaled before the call. The hash helper stores only time, and only for
        // single-player missions.
        AddMissionResultInfoToHash(hashData, missionResult.timeInSeconds, (int)(missionResult.accuracy * 100.0f),
            (int)(missionResult.dodged * 100.0f), missileFired, missionResult.missionXPReward, missionResult.bMissionSuccess, bMultiPlayer);

        if (_bUnityAnalyticsEnabled)
        {
            registerUnityAnalyticsEvent(strEventType, hashData);
        }

        
        registerAdjustEvent(strEventType, hashData);
    }

    /// <summary>
    /// Reports a failed login. For a failure that is not a connection error, Unity Analytics uses
    /// the value login and deltaDNA uses authentication, so the two services label the same failure
    /// differently.
    /// </summary>
    public static void RegisterLoginErrorEvent(bool bConnectionError )
    {
        if (_bUnityAnalyticsEnabled)
        {
            string errorType = "LoginFailed";

            Dictionary<String, object> hashData = new Dictionary<string, object>(){
                { "errorType", bConnectionError ? "connection" : "login" },
            };

            registerUnityAnalyticsEvent(errorType, hashData);
        }

        if (IsDeltaDNAEnabled)
        {
            string strType = "loginFailed";

            GameEvent gameEvent = new GameEvent(strType);

            // The unknown value is always replaced by one of the two branches below.
            string strErrorType = "unknown";
            if (bConnectionError) strErrorType = "connection";
            else strErrorType = "authentication"; 

            gameEvent.AddParam("errorType", strErrorType);
            DDNA.Instance.RecordEvent(gameEvent);
        }
    }

    /// <summary>
    /// Builds a deltaDNA event named after strEventName with its first letter lowered. It carries
    /// user and loadout data, the currency spent and the product bought, plus a Product listing
    /// every received item when Items is set. The caller records it.
    /// </summary>
    static private GameEvent registerItemPurchaseCompletedEvent(string strEventName, ItemPurchaseInfo itemPurchaseInfo)
    {
        string strType = GetDDNAEventName(strEventName);

        GameEvent itemPurchaseEvent = new GameEvent(strType);
        itemPurchaseEvent = AddUserInfoParams(itemPurchaseEvent);
        itemPurchaseEvent = AddPlaneInfoParams(itemPurchaseEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
        itemPurchaseEvent.AddParam("currencyType", itemPurchaseInfo.CurrencyType.ToString());
        itemPurchaseEvent.AddParam("currencySpent", itemPurchaseInfo.CurrencyAmount);
        itemPurchaseEvent.AddParam("productType", itemPurchaseInfo.ItemType.ToString());
        itemPurchaseEvent.AddParam("productID", itemPurchaseInfo.ItemID);

        if (itemPurchaseInfo.Items != null )
        {
            Product items = new Product();

            for ( int i = 0; i < itemPurchaseInfo.Items.Count; ++i )
            {
                ItemInfo itemInfo = itemPurchaseInfo.Items[i];
                items.AddItem(itemInfo.ItemID, itemInfo.ItemType.ToString(), itemInfo.Count);
            }

            itemPurchaseEvent.AddParam("productsReceived", items);
        }

        return itemPurchaseEvent;
    }

    /// <summary>
    /// Builds the deltaDNA transaction event for an in-game purchase. The currency paid is listed
    /// under productsSpent as an item of type GRIND, and received items go under productsReceived
    /// when Items is set. The caller records it.
    /// </summary>
    static private GameEvent registerTransactionEvent(ItemPurchaseInfo itemPurchaseInfo)
    {
        string strType = "transaction";

        GameEvent itemPurchaseEvent = new GameEvent(strType);
        itemPurchaseEvent = AddUserInfoParams(itemPurchaseEvent);
        itemPurchaseEvent = AddPlaneInfoParams(itemPurchaseEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
        itemPurchaseEvent.AddParam("transactionType", "PURCHASE");      // Required
        itemPurchaseEvent.AddParam("transactionName", "Purchasing Items"); // Optional
        Product productSpent = new Product();
        productSpent.AddItem(
            itemPurchaseInfo.CurrencyType.ToString(),
            "GRIND",
            itemPurchaseInfo.CurrencyAmount);

        itemPurchaseEvent.AddParam("productsSpent", productSpent);

        // Joining the user ID with a fresh GUID gives each call its own transaction ID, so two
        // identical purchases can still be told apart.
        string transactionId = DDNA.Instance.UserID + Guid.NewGuid().ToString();
        itemPurchaseEvent.AddParam("transactionID", transactionId);

        itemPurchaseEvent.AddParam("productType", itemPurchaseInfo.ItemType.ToString());
        itemPurchaseEvent.AddParam("productID", itemPurchaseInfo.ItemID);

        if (itemPurchaseInfo.Items != null)
        {
            Product productsEarned = new Product();

            for (int i = 0; i < itemPurchaseInfo.Items.Count; ++i)
            {
                ItemInfo itemInfo = itemPurchaseInfo.Items[i];
                productsEarned.AddItem(itemInfo.ItemID, itemInfo.ItemType.ToString(), itemInfo.Count);
            }

            itemPurchaseEvent.AddParam("productsReceived", productsEarned);
        }
        return itemPurchaseEvent;
    }

    /// <summary>
    /// Sends an in-game purchase to Unity Analytics as ItemPurchaseCompleted and to deltaDNA as a
    /// transaction event; Adjust gets nothing for it. The hash stores the currency and item types
    /// as enum integers.
    /// </summary>
    public static void RegisterPurchaseItemEvent(ItemPurchaseInfo itemPurchaseInfo)
    {
        string strEventType = "ItemPurchaseCompleted";

        Dictionary<string, object> hashData = new Dictionary<string, object>();
        AddUserInfoToHash(hashData);
        AddPlaneInfoToHash(hashData);
        hashData.Add("currencyType", (int)itemPurchaseInfo.CurrencyType);
        hashData.Add("currencySpent", itemPurchaseInfo.CurrencyAmount);
        hashData.Add("productType", (int)itemPurchaseInfo.ItemType);
        hashData.Add("productReceived", itemPurchaseInfo.ItemID);

        if ( _bUnityAnalyticsEnabled )
        {
            registerUnityAnalyticsEvent(strEventType, hashData);
        }

        if (IsDeltaDNAEnabled)
        {
            // With this local flag set to true, deltaDNA receives the transaction form of the
            // event.
            bool IS_USING_TRANSACTION = true;
            if (IS_USING_TRANSACTION)
            {
                GameEvent itemPurchaseEvent = registerTransactionEvent(itemPurchaseInfo);
                DDNA.Instance.RecordEvent(itemPurchaseEvent);

            }
            else
            {
                GameEvent itemPurchaseEvent = registerItemPurchaseCompletedEvent(strEventType, itemPurchaseInfo);
                DDNA.Instance.RecordEvent(itemPurchaseEvent);
            }
        }
    }

    /// <summary>
    /// Sends an upgrade to deltaDNA and Unity Analytics; Adjust gets nothing for it. The deltaDNA
    /// event name depends on the upgrade type, and any type other than plane, missile or gun keeps
    /// the name UpgradeCompleted as written, without lowercasing.
    /// </summary>
    public static void RegisterUpgradeEvent(ItemUpgradeInfo upgradeInfo)
    {
        string strEventType = "UpgradeCompleted";

        if (IsDeltaDNAEnabled)
        {
            string strEventName = strEventType;

            switch ( upgradeInfo.UpgradeType)
            {
                case UpgradeType.plane:
                    strEventName = "upgradePlane";
                    break;
                case UpgradeType.missile:
                    strEventName = "upgradeRocket";
                    break;
                case UpgradeType.gun:
                    strEventName = "upgradeGun";
                    break;
                default:
                    break;
            }

            GameEvent upgradeCompletedEvent = new GameEvent(strEventName);
            upgradeCompletedEvent = AddUserInfoParams(upgradeCompletedEvent);
            upgradeCompletedEvent = AddPlaneInfoParams(upgradeCompletedEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
            upgradeCompletedEvent.AddParam("upgradeLevel", upgradeInfo.UpgradeLevel);
            // The index is shifted to one-based, e.g. index 0 is sent as upgradeType 1; the Unity
            // hash below keeps the raw index.
            upgradeCompletedEvent.AddParam("upgradeType", upgradeInfo.UpgradeIndex + 1  );

            DDNA.Instance.RecordEvent(upgradeCompletedEvent);
        }

        Dictionary<string, object> hashData = new Dictionary<string, object>();
        // false leaves the player's soft and hard currency balances out of the hash; only the
        // amount spent is added below.
        AddUserInfoToHash(hashData, false);
        AddPlaneInfoToHash(hashData);
        hashData.Add("currencyType", (int)upgradeInfo.CurrencyType);
        hashData.Add("currencySpent", upgradeInfo.CurrencyAmount);
        hashData.Add("upgType", (int)upgradeInfo.UpgradeType);
        hashData.Add("upgLevel", upgradeInfo.UpgradeLevel);
        hashData.Add("upgIndex", upgradeInfo.UpgradeIndex);

        if ( _bUnityAnalyticsEnabled )
        {
            registerUnityAnalyticsEvent(strEventType, hashData);
        }
    }


    public static void RegisterSellItemEvent(string strItemName, int iItemAmount, string strItemType,
        string strCurrencyType, int iCurrencyAmount)

    {
    }

    /// <summary>
    /// Reports a real-money purchase to three services. Unity Analytics gets a transaction with the
    /// receipt. Adjust gets the InAppPurchaseCompleted event with revenue in the local currency.
    /// deltaDNA gets a transaction whose received product is the hard currency and whose spent
    /// product is the local price in minor units.
    /// </summary>
    public static void RegisterInAppPurchaseEvent(string strIdentifier, string strReceipt, string transactionId,
        string strCurrencyCode, decimal localizedPrice, int hardCurrencyAmount)
    {
        Debug.Log("[SSLog] IAP Event - id: " + strIdentifier + "currency: " + strCurrencyCode +
            "price: " + localizedPrice);

        if (_bUnityAnalyticsEnabled)
        {
            Analytics.Transaction(strIdentifier, localizedPrice, strCurrencyCode, strReceipt, null);
        }

        if (_bAdjustEnabled)
        {
            string strEventType = "InAppPurchaseCompleted";

            // Unlike registerAdjustEvent, this looks up the token directly so that revenue can be
            // set, and a missing token is skipped without a warning.
            if (_AdjustTokenMap.ContainsKey(strEventType))
            {
                string token = _AdjustTokenMap[strEventType];
                AdjustEvent adjEvent = new AdjustEvent(token);
                // Adjust takes revenue as a double, so the decimal price is converted here.
                adjEvent.setRevenue(System.Convert.ToDouble(localizedPrice), strCurrencyCode);
                Adjust.trackEvent(adjEvent);
            }
        }

        if (IsDeltaDNAEnabled)
        {
            string strType = "transaction";
            GameEvent gameEvent = new GameEvent(strType);

            string strCurrencyType = "hardCurrency";
            string strTransactionType = "GOOGLE";

            // The local price is scaled by the currency's multiplier and then truncated toward
            // zero by the int cast. For example, a multiplier of 100 and a price of 2.50 give 250.
            // Decimal keeps the price exact: in double, 19.99 would give 1998.
            decimal dRealCashInCents = System.Convert.ToDecimal(InAppPurchaseHelper.GetCurrencyMultiplier(strCurrencyCode))
                * localizedPrice;
            int iRealCashInCents = (int)dRealCashInCents;

            gameEvent = AddUserInfoParams(gameEvent);
            gameEvent = AddPlaneInfoParams(gameEvent, _sStrPlaneName, _sStrMissileName, _sStrGunName);
            gameEvent = AddInAppPurchaseParams(gameEvent, strIdentifier, transactionId, strReceipt, strTransactionType,
                strCurrencyType, hardCurrencyAmount, strCurrencyCode, iRealCashInCents);
            DDNA.Instance.RecordEvent(gameEvent);
        }
    }

    /// <summary>
    /// Reports the player's current new-user-flow step, read from the profile, so the global app
    /// data and its profile must exist. Adjust gets NUF followed by the step, e.g. step 3 gives
    /// NUF3. Only steps 1 to 6 have tokens, and any other step logs a warning.
    /// </summary>
    public static void RegisterNUFEvent()
    {
        string strEventType = "NewUserFlow";

        Dictionary<string, object> hashData = new Dictionary<string, object>();

        int nufIndex = GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile.nufIndex;
        hashData.Add("nufIndex", nufIndex);

        if ( _bUnityAnalyticsEnabled )
        {
            registerUnityAnalyticsEvent(strEventType, hashData);
        }

        if (_bAdjustEnabled)
        {
            strEventType = "NUF" + nufIndex.ToString();
            registerAdjustEvent(strEventType, null);
        }

        if (IsDeltaDNAEnabled)
        {
            strEventType = "newUserFlow";

            GameEvent nufEvent = new GameEvent(strEventType);
            nufEvent = nufEvent.AddParam("step", nufIndex);
            DDNA.Instance.RecordEvent(nufEvent);
        }
    }

    /// <summary>
    /// Reports that the storyboard was entered. Unity Analytics files it under the Tutorial event
    /// as stage TUT_0_STORYBOARD, ahead of the TUT_1 to TUT_7 stages sent by RegisterTutorialEvent.
    /// </summary>
    public static void RegisterStoryBoardEvent()
    {
        string strEventType = "STORYBOARD";

        if (_bAdjustEnabled)
        {
            registerAdjustEvent(strEventType, null);
        }

        if (_bUnityAnalyticsEnabled)
        {
            string strUnityEvent = "Tutorial";
            Dictionary<string, object> hashData = new Dictionary<string, object>();
            hashData.Add("stage", "TUT_0_STORYBOARD");
            registerUnityAnalyticsEvent(strUnityEvent, hashData);
        }

        if (IsDeltaDNAEnabled)
        {
            strEventType = "storyBoard";

            GameEvent storyBoardEvent = new GameEvent(strEventType);
            storyBoardEvent = storyBoardEvent.AddParam("entered", 1);
            DDNA.Instance.RecordEvent(storyBoardEvent);
        }
    }

    /// <summary>
    /// When true, RegisterTutorialEvent returns before anything is sent; nothing in this class sets
    /// it.
    /// </summary>
    public static bool DisableTutorialEvent { get; set; }

    /// <summary>
    /// Maps a tutorial stage to a TUT_ name, which is used as the Adjust token key, the Unity
    /// Analytics Tutorial stage and the deltaDNA gameplayTutorial stage. Stages without a case
    /// leave the name null, and nothing is sent.
    /// </summary>
    public static void RegisterTutorialEvent(Tutorial.TutorialStage eStage)
    {
        if (DisableTutorialEvent)
        {
            return;
        }

        //Map TutorialStage to Event Type
        string strEventType = null;

        switch(eStage)
        {
            case Tutorial.TutorialStage.MissileAttackStage1:
                strEventType = "TUT_1_MISSILE";
                break;
            case Tutorial.TutorialStage.GunAttackStage:
                strEventType = "TUT_2_GUN";
                break;
            case Tutorial.TutorialStage.MissileDefenceStage:
                strEventType = "TUT_3_FLARE";
                break;
            case Tutorial.TutorialStage.GunDefenceStage:
                strEventType = "TUT_4_EVADE";
                break;
            case Tutorial.TutorialStage.AutoPilotEngaged:
                strEventType = "TUT_5_JOYSTICK";
                break;
            case Tutorial.TutorialStage.PressAbilityButton:
                strEventType = "TUT_6_ABILITY";
                break;
            case Tutorial.TutorialStage.Boss:
                strEventType = "TUT_7_BOSS";
                break;
            default:
                break;
        }

        if ( strEventType != null )
        {
            // registerAdjustEvent checks _bAdjustEnabled itself, and with a null hash the Adjust
            // event carries no parameters.
            registerAdjustEvent(strEventType, null);
        
            if ( _bUnityAnalyticsEnabled )
            {
                string strUnityEvent = "Tutorial";
                Dictionary<string, object> hashData = new Dictionary<string, object>();
                hashData.Add("stage", strEventType);
                registerUnityAnalyticsEvent(strUnityEvent, hashData);
            }

            if ( _bDeltaDNAEnabled )
            {
                string strTutorialEvent = "gameplayTutorial";
                GameEvent tutorialEvent = new GameEvent(strTutorialEvent);
                tutorialEvent = tutorialEvent.AddParam("stage", strEventType);   
                DDNA.Instance.RecordEvent(tutorialEvent);
            }
        }    
    }

    /// <summary>
    /// Reports a level reached. The deltaDNA event also carries a readable name, e.g. level 5 gives
    /// level5, and the Unity hash leaves out the currency balances.
    /// </summary>
    public static void RegisterLevelUpEvent(int level)
    {
        string strEventType = "levelUp";

        if ( _bUnityAnalyticsEnabled )
        {
            Dictionary<string, object> hashData = new Dictionary<string, object>();
            AddUserInfoToHash(hashData, false);
            hashData.Add("nextLevel", level);
            registerUnityAnalyticsEvent(strEventType, hashData);
        }

        if ( _bDeltaDNAEnabled )
        {
            GameEvent levelUpEvent = new GameEvent(strEventType);
            levelUpEvent = AddUserInfoParams(levelUpEvent);
            levelUpEvent.AddParam("nextLevel", level);
            levelUpEvent.AddParam("levelUpName", "level" + level.ToString());
            DDNA.Instance.RecordEvent(levelUpEvent);
        }
    }

    /// <summary>
    /// Sends each onboarding step at most once and in order. The last step sent is kept in
    /// PlayerPrefs under userProgression, and a call counts only when eStep is exactly one above
    /// it. With 4 stored, FirstCarrierScreen (5) is sent and stored, while a repeat of 5 or a jump
    /// to 6 is ignored. Once End is stored, no further step is sent.
    /// </summary>
    public static void RegisterUserProgressionEvent(ProgressionStep eStep)
    {
        PlayerProfileData playerProfile = StratoUtility.GetPlayerProfileData();
        string strProgressionEvent = "userProgression";

        // Only progress if the step is one up
        int iCurrentStep = 0;
        if ( PlayerPrefs.HasKey(strProgressionEvent))
        {
            iCurrentStep = PlayerPrefs.GetInt(strProgressionEvent);
        }

        // A profile at nufIndex 0 is treated as new, so the stored step is read as 0;
        // ClickedStoryBoard is then accepted again and overwrites the stored value.
        if ( playerProfile.nufIndex == 0 ) // Reset State
        {
            iCurrentStep = 0;
        }

        // Only step progression
        if ( iCurrentStep != (int)ProgressionStep.End && iCurrentStep == (int)eStep - 1 )
        {
            // iCurrentStep is updated here so that the profile below receives the new step.
            iCurrentStep = (int)eStep;

            // Progression Registration
            if ( _bUnityAnalyticsEnabled )
            {
                Dictionary<string, object> hashData = new Dictionary<string, object>();
                // The Unity hash holds the enum value itself, while deltaDNA gets its integer.
                hashData.Add("step", eStep);
                hashData.Add("desc", eStep.ToString());
                registerUnityAnalyticsEvent(strProgressionEvent, hashData);
            }

            // Progression Registration
            if (_bDeltaDNAEnabled)
            {
                GameEvent progressionEvent = new GameEvent(strProgressionEvent);
                progressionEvent.AddParam("step", (int)eStep);
                progressionEvent.AddParam("desc", eStep.ToString());
                DDNA.Instance.RecordEvent(progressionEvent);
            }

            // Actual Storage
            PlayerPrefs.SetInt(strProgressionEvent, (int)eStep );
            // Save writes the new step to disk right away instead of waiting for the application
            // to quit.
            PlayerPrefs.Save();

            GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile.userProgression = iCurrentStep;
        }
    }

    /// <summary>
    /// Updates the loadout names attached to later events. A null argument keeps that slot's
    /// previous value, so one part can be changed on its own.
    /// </summary>
    static public void StorePlaneInfo(string strPlaneName, string strMissileName, string strGunName)
    {
        if ( strPlaneName != null )
        {
            _sStrPlaneName = strPlaneName;
        }

        if ( strMissileName != null )
        {
            _sStrMissileName = strMissileName;
        }

        if ( strGunName != null )
        {
            _sStrGunName = strGunName;
        }
    }

    /// <summary>
    /// Appends level, platform, XP, fuel and both currency balances from the global player profile;
    /// the global app data and its profile must exist.
    /// </summary>
    private static GameEvent AddUserInfoParams(GameEvent eventParams)
    {
        PlayerProfileData playerProfile = GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile;

        GameEvent res = eventParams
            .AddParam("userLevel", GlobalAppData.GlobalAppDataInstance.GetPlayerLevel(-1).PlayerLevel)
            .AddParam("platform", GetPlatformName())
            .AddParam("userXP", playerProfile.XP)
            .AddParam("userFuel", playerProfile.fuel)
            .AddParam("userSC", playerProfile.softCurrency)
            .AddParam("userHC", playerProfile.hardCurrency);

        return res;
    }

    /// <summary>
    /// Resolves a display name for the mission. DM, AI and MP have fixed names, and a known mission
    /// uses its localised name asset under Localisation/briefings, or its uniqueID when the asset
    /// is missing. Any other ID ends as No Name. isTutorial is true when the ID equals the tutorial
    /// mission ID.
    /// </summary>
    private static GameEvent AddMissionInfoParams(GameEvent eventParams, string missionID )
    {
        GlobalAppData instance = GlobalAppData.GlobalAppDataInstance;
        bool isTutorial = string.Compare(missionID, instance.TutorialMissionID) == 0;

        string missionName = string.Empty;
        if ( missionID == "DM" )
        {
            missionName = "Daily Mission";
        }
        else if ( missionID == "AI" )
        {
            missionName = "AI Boss Battle";
        }
        else if ( missionID == "MP" )
        {
            missionName = "Multiplayer";
        }
        else if (instance.gameDataHandler.Missions.ContainsKey(missionID))
        {
            MissionsData data = instance.gameDataHandler.Missions[missionID];
            LocalisationEntry localisation = Resources.Load<LocalisationEntry>("Localisation/briefings/" + data.uniqueID + "_name");
            missionName = localisation == null ? data.uniqueID : localisation.localisedString;
        }

        if (string.IsNullOrEmpty(missionName))
        {
            missionName = "No Name";
        }

        // userScore is always sent as 0.
        GameEvent res = eventParams.AddParam("userScore", 0)
            .AddParam("missionName", missionName)
            .AddParam("missionID", missionID)
            .AddParam("isTutorial", isTutorial );
        return res;
    }

    /// <summary>
    /// Adds the given loadout names; every caller here passes the stored static names.
    /// </summary>
    private static GameEvent AddPlaneInfoParams(GameEvent eventParams, string strPlaneName, string strMissileName, string strGunName)
    {
        GameEvent res = eventParams
            .AddParam("selectedPlane", strPlaneName)
            .AddParam("equippedRocket", strMissileName)
            .AddParam("equippedGun", strGunName);
        return res;
    }

    /// <summary>
    /// Fills the deltaDNA transaction fields for a hard-currency purchase: productsReceived holds
    /// the virtual currency amount, and productsSpent holds the real currency in minor units.
    /// </summary>
    private static GameEvent AddInAppPurchaseParams(GameEvent eventParams, string strIdentifier, string strTransactionId, string strReceipt,
        string strPlatform, string strCurrencyType, int iCurrencyAmount, string strCurrencyCode, int iRealCashInCents)
    {
        GameEvent res = eventParams
        .AddParam("productID", strIdentifier)
        .AddParam("transactionID", strTransactionId)
        .AddParam("transactionReceipt", strReceipt)
        .AddParam("transactionType", "PURCHASE")
        .AddParam("transactionName", "Buying HardCurrency")
        .AddParam("currencyCode", strCurrencyCode)
        .AddParam("productsReceived", new Product().AddVirtualCurrency(strCurrencyType, "GRIND", iCurrencyAmount))
        .AddParam("productsSpent", new Product().SetRealCurrency(strCurrencyCode, iRealCashInCents));

        return res;        
    }

    private static GameEvent AddItemPurchaseParams(GameEvent eventParams)
    {
        return eventParams;
    }


    /// <summary>
    /// Dodged arrives as a fraction and is scaled to a truncated percentage here, e.g. 0.42 gives
    /// 42. XP gained is added only on success.
    /// </summary>
    private static GameEvent AddMissionResultInfoParams(GameEvent eventParams, 
            int iTimeSec, int iAccuracyPercentage, float fDodged, int iMissileFired, int iXPGained, bool bMissionSuccess)
    {
        GameEvent res = eventParams
            .AddParam("time", iTimeSec)
            .AddParam("accuracy", iAccuracyPercentage)
            .AddParam("dodged", (int)(fDodged * 100.0f) )
            .AddParam("missilesFired", iMissileFired );

        if (bMissionSuccess)
        {
            res = res.AddParam("xpGained", iXPGained);
        }
        return res;
    }

    /// <summary>
    /// Returns ANDROID on Android. On iOS it returns IOS_TABLET when the device model contains iPad
    /// and IOS_MOBILE otherwise. Every other platform, the editor included, gives UNKNOWN.
    /// </summary>
    private static string GetPlatformName()
    {
        string platform = string.Empty;

        string strType = SystemInfo.deviceModel;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platform = "ANDROID"; break;

            case RuntimePlatform.IPhonePlayer:
                if (strType.Contains("iPad"))
                {
                    platform = "IOS_TABLET"; break;
                }
                else
                {
                    platform = "IOS_MOBILE"; break;
                }

            default:
                platform = "UNKNOWN"; break;
        }
        return platform;
    }

    /// <summary>
    /// Reads the player's launched missile count from the achievement manager's combat status, so
    /// the manager instance must exist when a mission ends.
    /// </summary>
    static int GetFiredMissileCount()
    {
        CombatAchievementStatus combatStatus = AchievementStatusManager.Instance.GetCombatAchievementStatus();
        return combatStatus.GetLaunchedMissileCount(Faction.Player);
    }

    /// <summary>
    /// Adds the prefix unless the name already has it, inserting the version and an underscore when
    /// version is above 0. For example, MissionStarted with version 2 gives GB_2_MissionStarted,
    /// and a name already starting with GB_ is returned unchanged.
    /// </summary>
    static string ProcessEventName(string strEventName, int version = 0)
    {
        if (!strEventName.StartsWith(GOOGLE_BETA_PREFIX))
        {
            string str = version > 0 ? version.ToString() + "_" : string.Empty;
            strEventName = GOOGLE_BETA_PREFIX + str + strEventName;
        }

        return strEventName;
    }

    private static void registerUnityAnalyticsEvent(string strEventName, Dictionary<string, object> hashData)
    {
        // A result other than Ok is only logged as a warning, so an analytics failure never
        // interrupts the caller.
        AnalyticsResult result = Analytics.CustomEvent(strEventName, hashData);
        if (result != AnalyticsResult.Ok)
        {
        	Debug.LogWarning("[SSLog] Unity Analytics has a problem. " + result.ToString());
	    }
    }

    /// <summary>
    /// Looks up the token for the event name; with no token, the event is only logged and dropped.
    /// Hash entries, when given, become callback parameters.
    /// </summary>
    private static void registerAdjustEvent(string strEventName, Dictionary<string, object> hashData)
    {
        if (!_bAdjustEnabled) return;

        if (_AdjustTokenMap.ContainsKey(strEventName))
        {
            string token = _AdjustTokenMap[strEventName];
            AdjustEvent adjustEvent = new AdjustEvent(token);
            AddParamsToAdjustEvent(adjustEvent, hashData);
            Adjust.trackEvent(adjustEvent);
        }
        else
        {
            Debug.LogWarning("[SSLog] " + strEventName + " - no Adjust Event Token for the event name");
        }
    }

    /// <summary>
    /// Adds the level as a string and, when bCurrencyInfo is true, the soft and hard currency.
    /// Nothing is added for a null hash or a missing profile. Dictionary.Add throws on a repeated
    /// key, so each helper may run once per hash; the key sets of these helpers do not overlap.
    /// </summary>
    private static void AddUserInfoToHash(Dictionary<string, object> hashData, bool bCurrencyInfo = true)
    {
        if (hashData != null)
        {
            PlayerProfileData playerProfile = StratoUtility.GetPlayerProfileData();
            if (playerProfile != null)
            {
                hashData.Add("userLevel",     StratoUtility.GetPlayerLevel().ToString());
                
                if (bCurrencyInfo)
                {
                    hashData.Add("userSC", playerProfile.softCurrency);
                    hashData.Add("userHC", playerProfile.hardCurrency);
                }
            }
        }
    }

    /// <summary>
    /// Copies the stored loadout names into the hash.
    /// </summary>
    private static void AddPlaneInfoToHash(Dictionary<string, object> hashData)
    {
        if (hashData != null)
        {
            hashData.Add("selectedPlane", _sStrPlaneName);
            hashData.Add("equippedRocket", _sStrMissileName);
            hashData.Add("equippedGun", _sStrGunName);
        }
    }

    /// <summary>
    /// Stores the tutorial flag as 1 or 0 rather than as a bool.
    /// </summary>
    private static void AddTutorialInfoToHash(Dictionary<string, object> hashData, string missionID )
    {
        if (hashData != null)
        {
            GlobalAppData instance = GlobalAppData.GlobalAppDataInstance;
            bool isTutorial = string.Compare(
                missionID, instance.TutorialMissionID) == 0;

            hashData.Add("isTutorial", isTutorial ? 1 : 0);
        }
    }

    /// <summary>
    /// Multiplayer missions get no missionID or missionType entries, while the autopilot state is
    /// added for every mission as 1 or 0.
    /// </summary>
    private static void AddMissionInfoToHash(Dictionary<string, object> hashData, 
        string missionID )
    {
        if (hashData != null)
        {
            GameMission.MissionType missionType =
                GameMission.GetType(missionID);

            if ( missionType != GameMission.MissionType.Multiplayer )
            {
                hashData.Add("missionID", missionID);
                hashData.Add("missionType", (int)missionType);
            }

            hashData.Add("autoPilot", AutoPilotManager.Enabled ? 1 : 0);
        }
    }

    /// <summary>
    /// Adds league, elo and league position under user-prefixed keys.
    /// </summary>
    private static void AddMPMissionInfoToHash(Dictionary<string, object> hashData,
        int leagueID, int elo, int rank )
    {
        if (hashData != null)
        {
            hashData.Add("userLeague", leagueID );
            hashData.Add("userELO", elo);
            hashData.Add("userLeaguePosition", rank);
        }
    }

    /// <summary>
    /// Of the result values, only time is stored, and only for single-player missions.
    /// </summary>
    private static void AddMissionResultInfoToHash(Dictionary<string, object> hashData, 
        int spentTime, int accuracy, int dodged, int missilesFired, int xpReward, bool isWin, bool isMultiplayer )
    {
        if (hashData != null && !isMultiplayer)
        {
            hashData.Add("time", spentTime);
        }
    }

    
    /// <summary>
    /// Converts each hash value to a string for use as an Adjust callback parameter. A null hash
    /// adds none, which is the case for NUF, storyboard and tutorial events.
    /// </summary>
    private static void AddParamsToAdjustEvent(AdjustEvent adjEvent, Dictionary<string, object> hashData)
    {
        if (hashData != null)
        {
            foreach(KeyValuePair<string, object> entry in hashData )
            {
                adjEvent.addCallbackParameter(entry.Key, entry.Value.ToString());
            }
        }
    }
}
