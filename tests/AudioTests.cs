/*
 * Builds an AudioManager over three AudioSources and checks several behaviours. Saved PlayerPrefs
 * volumes and mutes are applied on Awake, and settings changes are written back to PlayerPrefs.
 * Music keeps playing through a pause, and preset 3D sounds are configured from the audio table.
 * AutoPilotManager's temporary override is checked as it sits over its saved setting.
 */
using UnityEngine;
using Xunit;

public class AudioTests
{
    /// <summary>
    /// These are kept so the assertions can inspect the sources the manager was given.
    /// </summary>
    AudioSource music, gameplay, sfx;

    AudioManager Manager(params AudioManager.AudioData[] table)
    {
        music = Scene.Add<AudioSource>("music");
        // Music gets a clip so Awake has something to start playing.
        music.clip = new AudioClip();
        gameplay = Scene.Add<AudioSource>("gameplay");
        sfx = Scene.Add<AudioSource>("sfx");
        return Scene.Add<AudioManager>("audio", "MusicAudioSource", music, "GameplayAudioSource", gameplay,
            "SFXAudioSource", sfx, "audioDataTable", table);
    }

    [Fact]
    public void AwakeAppliesSavedVolumesAndMutes()
    {
        Scene.Reset();
        PlayerPrefs.SetFloat("SFXVolume", 0.5f);
        // A stored value of 2 does not mute; only 1 does, as the assertion shows.
        PlayerPrefs.SetInt("SFXMuted", 2);
        PlayerPrefs.SetFloat("MusicVolume", 0.3f);
        PlayerPrefs.SetInt("MusicMuted", 1);
        Assert.Same(Manager(), AudioManager.AudioManagerInstance);
        Assert.Equal((0.5f, false), (sfx.volume, sfx.mute));
        Assert.Equal((0.3f, true), (music.volume, music.mute));
        // The gameplay source follows the music volume and mute, and keeps playing through a
        // listener pause.
        Assert.Equal((0.3f, true), (gameplay.volume, gameplay.mute));
        Assert.True(gameplay.ignoreListenerPause);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void SettingsChangesAreSavedToPlayerPrefs()
    {
        Scene.Reset();
        AudioManager audio = Manager();
        audio.ToggleMusicMute();
        audio.ToggleSFXMute();
        audio.SetMusicVolume(0.4f);
        audio.SetSFXvolume(0.6f);
        // Each toggle flips its saved 0/1 flag; toggling music a second time below brings the flag
        // back to 0 and unmutes gameplay.
        Assert.True(gameplay.mute);
        Assert.Equal(0.4f, gameplay.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("MusicMuted"));
        Assert.Equal(1, PlayerPrefs.GetInt("SFXMuted"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("SFXVolume"));
        audio.ToggleMusicMute();
        Assert.Equal(0, PlayerPrefs.GetInt("MusicMuted"));
        Assert.False(gameplay.mute);
    }

    [Fact]
    public void PlayStopAndPauseKeepMusicThroughThePause()
    {
        Scene.Reset();
        AudioManager audio = Manager();
        AudioClip song = new AudioClip(), shot = new AudioClip();
        audio.StopMusic();
        audio.PlayMusic(song, true);
        audio.PlaySFX(shot, false);
        Assert.Equal((song, true, true), (music.clip, music.loop, music.isPlaying));
        Assert.Equal((shot, false, true), (sfx.clip, sfx.loop, sfx.isPlaying));
        audio.PauseAudio(true);
        // Pausing stops sound effects but leaves music playing.
        Assert.True(music.isPlaying);
        Assert.False(sfx.isPlaying);
        audio.PauseAudio(false);
        audio.StopMusic();
        audio.StopSFX();
        Assert.False(music.isPlaying);
        Assert.False(sfx.isPlaying);
    }

    [Fact]
    public void PresetSoundsAreScaledMutedAndPlaced()
    {
        Scene.Reset();
        AudioClip clip = new AudioClip();
        AudioManager audio = Manager(new AudioManager.AudioData { id = "gun", audioClip = clip, volume = 0.8f, pitch = 2f, loop = true });
        audio.SetSFXvolume(0.5f);
        audio.ToggleSFXMute();
        AudioSource own = Scene.Add<AudioSource>("plane");

        AudioManager.SFX3D sound = audio.CreateSFX3D("gun", own.transform);
        Assert.Same(own, sound.audioSource);
        // The AudioSource already on the transform is reused, and no second one is added.
        Assert.Single(own.gameObject.GetComponents<AudioSource>());
        // The volume is the preset's 0.8 times the SFX volume of 0.5, giving 0.4, and the SFX mute
        // carries over.
        Assert.Equal((clip, 0.4f, 2f, true, true), (own.clip, own.volume, own.pitch, own.loop, own.mute));
        sound.Play();
        Assert.Equal(new[] { clip }, own.oneShotClips);
        // An id missing from the table gives null.
        Assert.Null(audio.CreateSFX3D("none", own.transform));

        Assert.NotSame(audio.Create3DGunSFT("gun", own.transform).audioSource, audio.Create3DGunSFT("gun", own.transform).audioSource);
        // Unlike CreateSFX3D, each Create3DGunSFT call adds its own source, so one existing source
        // plus two new ones makes three.
        Assert.Equal(3, own.gameObject.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void AutoPilotTemporaryOverrideWinsUntilStopped()
    {
        Scene.Reset();
        // AutoPilotManager keeps static state, and Initialize reads this saved flag.
        PlayerPrefs.SetInt("AUTO_PILOT_ENABLED", 1);
        AutoPilotManager.Initialize();
        bool? told = null;
        System.Action<bool> listener = b => told = b;
        AutoPilotManager.OnAutoPilotTemporarilyChanged += listener;
        try
        {
            Assert.True(AutoPilotManager.Enabled);
            AutoPilotManager.EnableTemporarily(false);
            Assert.False(told);
            Assert.False(AutoPilotManager.Enabled);
            AutoPilotManager.Enabled = true;
            // While the temporary state is active, setting Enabled does not change what Enabled
            // reports.
            Assert.False(AutoPilotManager.Enabled);
            AutoPilotManager.StopTemporaryState();
            // Stopping the override returns Enabled to the saved setting.
            Assert.True(AutoPilotManager.Enabled);
            AutoPilotManager.Enabled = false;
            Assert.Equal(0, PlayerPrefs.GetInt("AUTO_PILOT_ENABLED"));
        }
        finally
        {
            // The static event and the override outlive the test, so both are undone even when an
            // assertion fails.
            AutoPilotManager.OnAutoPilotTemporarilyChanged -= listener;
            AutoPilotManager.StopTemporaryState();
        }
    }
}
