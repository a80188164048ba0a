// The start: builds the game's boot scene the way the Unity scene holds it, runs the frame loop
// for a few seconds and prints what the managers did. The host's part only.
using System;
using com.adjust.sdk;
using DeltaDNA;
using Facebook.Unity;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        GameObject appRoot = new GameObject("GlobalAppData");
        appRoot.AddComponent<GlobalAppData>();

        GameObject online = new GameObject("OnlineServicesManager");
        online.AddComponent<OnlineServicesManager>();

        GameObject analytics = new GameObject("AnalyticsManager");
        analytics.SetActive(false);
        Adjust adjust = analytics.AddComponent<Adjust>();
        Host.SetField(adjust, "appToken", "boot-scene-app-token");
        analytics.AddComponent<AnalyticsManager>();
        analytics.SetActive(true);

        GameObject audio = new GameObject("AudioManager");
        // As with the analytics object, the three audio sources are handed to AudioManager before
        // activation, so its Awake already sees them.
        audio.SetActive(false);
        AudioSource music = audio.AddComponent<AudioSource>();
        // Resources.Load returns null when Audio/Music is absent, which leaves the source with no
        // clip and music.isPlaying false at the end.
        music.clip = Resources.Load<AudioClip>("Audio/Music");
        AudioSource gameplay = audio.AddComponent<AudioSource>();
        AudioSource sfx = audio.AddComponent<AudioSource>();
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        Host.SetField(audioManager, "MusicAudioSource", music);
        Host.SetField(audioManager, "GameplayAudioSource", gameplay);
        Host.SetField(audioManager, "SFXAudioSource", sfx);
        audio.SetActive(true);

        // Every check below reads the state left by the managers after this run.
        Host.Run(3f);

        GameDataHandler data = GlobalAppData.GlobalAppDataInstance.gameDataHandler;
        // Adjust counts as started only if its started config carries the token set on this
        // component. A start with any other token counts as a failure.
        bool adjustStarted = Adjust.StartedConfig != null && Adjust.StartedConfig.AppToken == adjust.appToken;
        Console.WriteLine("Facebook initialised: " + FB.IsInitialized + " (app activated: " + FB.AppActivated + ")");
        Console.WriteLine("Analytics started: deltaDNA " + DDNA.Instance.HasStarted + " (client " + DDNA.Instance.ClientVersion
            + "), Adjust " + adjustStarted + " (app token " + (Adjust.StartedConfig == null ? "none" : Adjust.StartedConfig.AppToken) + ")");
        Console.WriteLine("Music playing: " + music.isPlaying + " at volume " + AudioManager.AudioManagerInstance.MusicVolume);
        Console.WriteLine("Tables loaded: " + data.Missions.Count + " missions, " + data.RocketArchetypes.Count + " missile archetypes, "
            + data.missileUpgrades.Count + " missile upgrades, " + data.PlayerLevels.Count + " player levels, "
            + data.storyConfigTable.Count + " stories, " + data.deepLinkTable.Count + " deep links; tutorial mission "
            + GlobalAppData.GlobalAppDataInstance.TutorialMissionID);
        // The exit code is 0 only when all five checks pass, namely Facebook initialised, deltaDNA
        // started, Adjust started with this token, music playing and at least one mission loaded.
        // Otherwise it is 1.
        return FB.IsInitialized && DDNA.Instance.HasStarted && adjustStarted && music.isPlaying && data.Missions.Count > 0 ? 0 : 1;
    }
}
