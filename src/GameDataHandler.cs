/*
 * Reads every game table in the constructor from CSV text assets and keeps the player profile
 * handed to it. LoadRows turns a table into rows of string cells keyed by the header.
 * DictionaryToObject maps each row onto a data class. LoadTable indexes those objects by a key the
 * caller picks. Caching a profile raises no event; listeners hear of it only when OnProfileUpdated
 * is called afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The cached player profile and the game tables, read once from the CSV text assets in
/// Resources/Data (a header row of property names, then one row per entry).
/// </summary>
public class GameDataHandler {
    public PlayerProfileData PlayerProfile { get; private set; }

    public Dictionary<string, MissionsData> Missions;
    public Dictionary<string, RocketArchetypeData> RocketArchetypes;
    public List<UpgradeData> missileUpgrades = new List<UpgradeData>();
    public Dictionary<string, StoryConfig> storyConfigTable;
    public Dictionary<string, DeepLinkConfig> deepLinkTable;
    public List<PlayerLevelData> PlayerLevels = new List<PlayerLevelData>();
    public GlobalVariablesData globalVariables;

    public event Action ProfileUpdated;

    public GameDataHandler() {
        Missions = LoadTable<MissionsData>("Missions", (MissionsData m) => m.uniqueID);
        RocketArchetypes = LoadTable<RocketArchetypeData>("RocketArchetypes", (RocketArchetypeData r) => r.uniqueID);
        foreach (Dictionary<string, object> row in LoadRows("MissileUpgrades")) {
            UpgradeData upgrade = OnlineServicesManager.DictionaryToObject<UpgradeData>(row);
            // Each row needs an increase cell holding colon-separated numbers parsed with the
            // invariant culture, so "0.1:0.25" becomes {0.1f, 0.25f} whatever the device locale.
            upgrade.increase = Array.ConvertAll(row["increase"].ToString().Split(':'), (string s) => float.Parse(s, CultureInfo.InvariantCulture));
            missileUpgrades.Add(upgrade);
        }
        storyConfigTable = LoadTable<StoryConfig>("StoryConfig", (StoryConfig s) => s.storyId);
        deepLinkTable = LoadTable<DeepLinkConfig>("DeepLinks", (DeepLinkConfig d) => d.id);
        foreach (Dictionary<string, object> row in LoadRows("PlayerLevels")) {
            PlayerLevels.Add(OnlineServicesManager.DictionaryToObject<PlayerLevelData>(row));
        }
        // Only the first data row of GlobalVariables is used, so that table needs at least one row
        // below its header.
        globalVariables = OnlineServicesManager.DictionaryToObject<GlobalVariablesData>(LoadRows("GlobalVariables")[0]);
    }

    private static Dictionary<string, T> LoadTable<T>(string tableName, Func<T, string> key) where T : new() {
        Dictionary<string, T> table = new Dictionary<string, T>();
        foreach (Dictionary<string, object> row in LoadRows(tableName)) {
            T entry = OnlineServicesManager.DictionaryToObject<T>(row);
            // When two rows share a key, the later row replaces the earlier one.
            table[key(entry)] = entry;
        }
        return table;
    }

    private static List<Dictionary<string, object>> LoadRows(string tableName) {
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        TextAsset asset = Resources.Load<TextAsset>("Data/" + tableName);
        // Empty entries are removed, so \r\n endings and blank lines yield no empty rows and
        // lines[0] is always the header. Cells are split on plain commas with no quoting, so no
        // cell can contain a comma.
        string[] lines = asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        string[] header = lines[0].Split(',');
        for (int i = 1; i < lines.Length; i++) {
            string[] cells = lines[i].Split(',');
            Dictionary<string, object> row = new Dictionary<string, object>();
            // A short row gets only the leading keys, and extra cells are ignored. With header
            // "a,b,c", the line "1,2" gives {a:"1", b:"2"}.
            for (int c = 0; c < header.Length && c < cells.Length; c++) {
                row[header[c].Trim()] = cells[c].Trim();
            }
            rows.Add(row);
        }
        return rows;
    }

    public void CachePlayerProfileData(PlayerProfileData profile) {
        PlayerProfile = profile;
    }

    public void OnProfileUpdated() {
        // The null check keeps the call harmless when no listener is subscribed.
        if (ProfileUpdated != null)
            ProfileUpdated();
    }

    /// <summary>
    /// Turns the loot script's item list text, e.g. ["ri_1", "pp_2"], into its item IDs.
    /// </summary>
    public string[] convertObjectToStringArray(string strObject) {
        // Brackets, both kinds of quote and all spaces are stripped before splitting. So ["ri_1",
        // 'pp_2'] becomes "ri_1,pp_2" and then {"ri_1", "pp_2"}, while "[]" gives an empty array.
        // Spaces inside an ID are removed too.
        string strItems = strObject.Replace("[", "").Replace("]", "").Replace("\"", "").Replace("'", "").Replace(" ", "");
        return strItems.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
