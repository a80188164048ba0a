using UnityEngine;

/// <summary>
/// Shortcuts to the localised texts, the cached profile and the player's level.
/// </summary>
public class StratoUtility {
    public static string GetString(string id) {
        LocalisationEntry entry = Resources.Load<LocalisationEntry>("Localisation/" + id);
        return entry != null ? entry.localisedString : id;
    }

    public static PlayerProfileData GetPlayerProfileData() {
        return GlobalAppData.GlobalAppDataInstance.gameDataHandler.PlayerProfile;
    }

    public static int GetPlayerLevel() {
        return GlobalAppData.GlobalAppDataInstance.GetPlayerLevel(-1).PlayerLevel;
    }

    /// <summary>
    /// The ISO 639-1 code the server uses for a language; English when there is none.
    /// </summary>
    public static string ConvertToLangID(SystemLanguage language) {
        switch (language) {
            case SystemLanguage.French: return "fr";
            case SystemLanguage.German: return "de";
            case SystemLanguage.Spanish: return "es";
            case SystemLanguage.Italian: return "it";
            case SystemLanguage.Japanese: return "ja";
            case SystemLanguage.Korean: return "ko";
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional: return "zh";
            case SystemLanguage.Portuguese: return "pt";
            case SystemLanguage.Russian: return "ru";
            case SystemLanguage.Dutch: return "nl";
            case SystemLanguage.Polish: return "pl";
            case SystemLanguage.Turkish: return "tr";
            case SystemLanguage.Arabic: return "ar";
            default: return "en";
        }
    }

    /// <summary>
    /// The link's last path segment, e.g. "game://reward/abc?src=mail" gives "abc".
    /// </summary>
    public static string ParseDeeplinkID(string deepLink) {
        string strLink = deepLink.Split('?')[0].TrimEnd('/');
        return strLink.Substring(strLink.LastIndexOf('/') + 1);
    }
}
