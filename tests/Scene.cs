using System.Collections.Generic;
using com.adjust.sdk;
using DeltaDNA;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Builds what a test needs the way the game's scenes hold it, on a clean engine and clean
/// stand-ins.
/// </summary>
public static class Scene
{
    public static void Reset()
    {
        Host.Reset();
        Gamedonia.Reset();
        FB.Reset();
        Adjust.Reset();
        DDNA.Reset();
        PlayGamesPlatform.Reset();
        EasyTouch.Reset();
        OnlineServicesManager.OfflineMode = false;
    }

    /// <summary>
    /// A GameObject with component T whose serialized fields are set before it wakes, as a scene
    /// loader does. Pairs are field name, value.
    /// </summary>
    public static T Add<T>(string name, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            Host.SetField(component, (string)fields[i], fields[i + 1]);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// The app root, woken, with the given profile cached (XP 0 when none is given).
    /// </summary>
    public static GlobalAppData AppRoot(PlayerProfileData profile = null)
    {
        GlobalAppData app = Add<GlobalAppData>("GlobalAppData");
        app.gameDataHandler.CachePlayerProfileData(profile ?? new PlayerProfileData());
        return app;
    }

    /// <summary>
    /// The app root and the online services, woken and started.
    /// </summary>
    public static OnlineServicesManager Online(PlayerProfileData profile = null)
    {
        AppRoot(profile);
        OnlineServicesManager online = Add<OnlineServicesManager>("OnlineServicesManager");
        Host.Tick(0.02f);
        return online;
    }

    public static Dictionary<string, object> Row(params object[] pairs)
    {
        Dictionary<string, object> row = new Dictionary<string, object>();
        for (int i = 0; i < pairs.Length; i += 2)
            row[(string)pairs[i]] = pairs[i + 1];
        return row;
    }
}
