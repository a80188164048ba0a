/*
 * Keeps one persistent manager that owns three AudioSources (menu music, gameplay music and 2D
 * effects) and builds positional sound sources from an inspector table. Awake claims the static
 * AudioManagerInstance, loads SFX and music volume and mute from PlayerPrefs, and starts the music
 * source. Each volume setter and mute toggle changes the live sources and writes all four values
 * back to PlayerPrefs. The gameplay source follows the music settings. Positional sounds are made
 * by finding an AudioData entry by id, copying its settings onto an AudioSource on a given
 * transform and wrapping that source in an SFX3D.
 */
using UnityEngine;


public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Serializable so that entries of audioDataTable can be edited in the Unity inspector.
    /// </summary>
    [System.Serializable]

    public class AudioData
    {
        /// <summary>
        /// Compared with == in CreateSFX3D and Create3DGunSFT, so the match is exact and
        /// case-sensitive, and only the first entry with a given id is ever used.
        /// </summary>
        public string id;                           
        public AudioClip audioClip;
        public UnityEngine.Audio.AudioMixerGroup output;             // The MixerGroup for the AudioSource to output its signals to.
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        public bool playOnAwake;
        public bool loop;
        public int priority;                        // Priority 0 = most important. 256 = least important. Middle value = 128.
        /// <summary>
        /// Multiplied by the SFX source's volume when a 3D source is created, so this is relative
        /// to the player's SFX setting rather than absolute.
        /// </summary>
        public float volume;
        public float pitch;                         // The pitch of an AudioSource. Pitch is a simple multiplier where 2.0f gives you twice the normal pitch, 0.5f gives you half. A value of 0 is not permitted.
        public float stereoPan;
        public float spatialBlend;
        public float reverbZoneMix;
        public float dopplerLevel;
        public AudioRolloffMode volumeRolloff;
        public float minDistance;
        public float spread;
        public float maxDistance;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public AudioVelocityUpdateMode velocityUpdateMode;

    }



    /// <summary>
    /// Thin handle around one AudioSource that CreateSFX3D or Create3DGunSFT configured from an
    /// AudioData entry.
    /// </summary>
    public class SFX3D
    {
        public AudioSource audioSource;

        public SFX3D(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }

        /// <summary>
        /// A null clip falls back to the source's assigned clip. PlayOneShot lets repeated calls
        /// overlap instead of restarting, and it leaves audioSource.clip unchanged. The Unity null
        /// check also skips a source that has been destroyed.
        /// </summary>
        public void Play(AudioClip clip = null)
        {
            if(audioSource != null)
			{
                AudioClip clipToPlay = clip;
                if(clipToPlay == null)
				{
                    clipToPlay = audioSource.clip;
				}
                audioSource.PlayOneShot(clipToPlay);
			}
        }

        public void Stop()
        {
        }

    }


    // provide global access
    public static AudioManager AudioManagerInstance = null;


    /// <summary>
    /// May be null, in which case both lookup methods treat it as empty and return null.
    /// </summary>
    public AudioData[] audioDataTable;


    /// <summary>
    /// Awake and most methods use the music and SFX sources without null checks, so both must be
    /// assigned. Every use of the gameplay source is guarded, so that one may be left empty.
    /// </summary>
    [SerializeField] AudioSource MusicAudioSource;
    [SerializeField] AudioSource GameplayAudioSource;
    [SerializeField] AudioSource SFXAudioSource;



    private void Awake()
    {
        {
            // The first instance to wake becomes the global one and survives scene loads. A later
            // copy destroys its GameObject, but Destroy is deferred to the end of the frame, so
            // the rest of this Awake still runs on that copy.
            if (AudioManagerInstance == null)
            {
                AudioManagerInstance = this;

                DontDestroyOnLoad(this);
            }
            else if (AudioManagerInstance != this)
            {
                Destroy(gameObject);
            }

            // Missing keys default to full volume (1.0) and unmuted (0). Mute is stored as an int,
            // and only the value 1 counts as muted.
            float sfxVol = PlayerPrefs.HasKey("SFXVolume") ? PlayerPrefs.GetFloat("SFXVolume") : 1.0f;
            int sfxMute = PlayerPrefs.HasKey("SFXMuted") ? PlayerPrefs.GetInt("SFXMuted") : 0;

            float musicVol = PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 1.0f;
            int musicMute = PlayerPrefs.HasKey("MusicMuted") ? PlayerPrefs.GetInt("MusicMuted") : 0;

            SFXAudioSource.volume = sfxVol;
            SFXAudioSource.mute = sfxMute == 1;

            MusicAudioSource.volume = musicVol;
            MusicAudioSource.mute = musicMute == 1;



            // Ignoring listener pause keeps gameplay music audible while PauseAudio(true) pauses
            // everything else.
            if (GameplayAudioSource)
            {
                GameplayAudioSource.ignoreListenerPause = true;
                GameplayAudioSource.volume = musicVol;
                GameplayAudioSource.mute = musicMute == 1;

            }

            // Starts whatever clip the music source was given in the inspector. No clip is chosen
            // here.
            MusicAudioSource.Play();
        }
    }

    /// <summary>
    /// Writes the same four keys that Awake reads. The gameplay source has no keys of its own
    /// because it is restored from the music values. Save flushes them to storage immediately.
    /// </summary>
    void UpdatePlayerPrefs()
    {
        PlayerPrefs.SetFloat("SFXVolume", SFXAudioSource.volume);
        PlayerPrefs.SetInt("SFXMuted", SFXAudioSource.mute ? 1 : 0);

        PlayerPrefs.SetFloat("MusicVolume", MusicAudioSource.volume);
        PlayerPrefs.SetInt("MusicMuted", MusicAudioSource.mute ? 1 : 0);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Replaces the music clip and restarts from the beginning, even if music is already playing.
    /// </summary>
    public void PlayMusic(AudioClip clip, bool bLoopAudio)
    {
        PlayAudio(clip, true, bLoopAudio);
    }

    public void PlaySFX(AudioClip clip, bool bLoopAudio)
    {
        PlayAudio(clip, false, bLoopAudio);
    }


    /// <summary>
    /// Searches the table for id. It reuses an AudioSource already on the transform, or adds one if
    /// there is none, so repeated calls for the same transform reconfigure one shared source.
    /// Returns null when no entry matches.
    /// </summary>
    public SFX3D CreateSFX3D(string id, Transform transform)
	{
        SFX3D sfx3d = null;

        AudioData[] dataTable = audioDataTable != null ? audioDataTable : new AudioData[0];
        foreach (AudioData data in dataTable)
        {
            if (data.id == id)
            {
                AudioSource audioSource = transform.GetComponent<AudioSource>();
                if(audioSource == null)
				{
                    audioSource = transform.gameObject.AddComponent<AudioSource>();
				}
                if (audioSource != null)
                {
                    audioSource.clip = data.audioClip;
                    audioSource.outputAudioMixerGroup = data.output;// The MixerGroup for the AudioSource to output its signals to.
                    audioSource.bypassEffects = data.bypassEffects;
                    audioSource.bypassListenerEffects = data.bypassListenerEffects;
                    audioSource.bypassReverbZones = data.bypassReverbZones;
                    audioSource.playOnAwake = data.playOnAwake;
                    audioSource.loop = data.loop;
                    audioSource.priority = data.priority;                           // Priority 0 = most important. 256 = least important. Middle value = 128.
                    // The entry volume is scaled by the current SFX volume. For example, 0.8 × 0.5
                    // gives 0.4. The value is set once here, so later SetSFXvolume calls do not
                    // change it.
                    audioSource.volume = data.volume * SFXAudioSource.volume;
                    audioSource.pitch = data.pitch; 						// The pitch of an AudioSource. Pitch is a simple multiplier where 2.0f gives you twice the normal pitch, 0.5f gives you half. A value of 0 is not permitted.
                    audioSource.panStereo = data.stereoPan;
                    audioSource.spatialBlend = data.spatialBlend;
                    audioSource.reverbZoneMix = data.reverbZoneMix;
                    audioSource.dopplerLevel = data.dopplerLevel;
                    audioSource.rolloffMode = data.volumeRolloff;
                    audioSource.minDistance = data.minDistance;
                    audioSource.spread = data.spread;
                    audioSource.maxDistance = data.maxDistance;
                    audioSource.ignoreListenerPause = data.ignoreListenerPause;
                    audioSource.ignoreListenerVolume = data.ignoreListenerVolume;
                    audioSource.velocityUpdateMode = data.velocityUpdateMode;

                    // Copied once at creation, so ToggleSFXMute does not reach 3D sources that
                    // already exist.
                    audioSource.mute = SFXAudioSource.mute;

                    sfx3d = new SFX3D(audioSource);

                }
                // Stops at the first matching id, whether or not a source was configured.
                break;
            }
        }
        return sfx3d;
    }

    /// <summary>
    /// Same lookup and setup as CreateSFX3D, except it always adds a new AudioSource. Each call
    /// therefore gets an independent source, and several can play on the same object.
    /// </summary>
    public SFX3D Create3DGunSFT(string id, Transform transform)
    {
        SFX3D sfx3d = null;

        AudioData[] dataTable = audioDataTable != null ? audioDataTable : new AudioData[0];
        foreach (AudioData data in dataTable)
        {
            if (data.id == id)
            {
                AudioSource audioSource = transform.gameObject.AddComponent<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.clip = data.audioClip;
                    audioSource.outputAudioMixerGroup = data.output;// The MixerGroup for the AudioSource to output its signals to.
                    audioSource.bypassEffects = data.bypassEffects;
                    audioSource.bypassListenerEffects = data.bypassListenerEffects;
                    audioSource.bypassReverbZones = data.bypassReverbZones;
                    audioSource.playOnAwake = data.playOnAwake;
                    audioSource.loop = data.loop;
                    audioSource.priority = data.priority;                           // Priority 0 = most important. 256 = least important. Middle value = 128.
                    audioSource.volume = data.volume * SFXAudioSource.volume;
                    audioSource.pitch = data.pitch; 						// The pitch of an AudioSource. Pitch is a simple multiplier where 2.0f gives you twice the normal pitch, 0.5f gives you half. A value of 0 is not permitted.
                    audioSource.panStereo = data.stereoPan;
                    audioSource.spatialBlend = data.spatialBlend;
                    audioSource.reverbZoneMix = data.reverbZoneMix;
                    audioSource.dopplerLevel = data.dopplerLevel;
                    audioSource.rolloffMode = data.volumeRolloff;
                    audioSource.minDistance = data.minDistance;
                    audioSource.spread = data.spread;
                    audioSource.maxDistance = data.maxDistance;
                    audioSource.ignoreListenerPause = data.ignoreListenerPause;
                    audioSource.ignoreListenerVolume = data.ignoreListenerVolume;
                    audioSource.velocityUpdateMode = data.velocityUpdateMode;

                    audioSource.mute = SFXAudioSource.mute;

                    sfx3d = new SFX3D(audioSource);

                }
                break;
            }
        }
        return sfx3d;
    }

    /// <summary>
    /// Music is set to ignore listener pause and keeps playing during PauseAudio. The SFX source is
    /// not, so it pauses with the listener. Play restarts the clip from the start.
    /// </summary>
    void PlayAudio(AudioClip clip, bool bIsMusic, bool bLoopAudio)
    {
        if (bIsMusic)
        {
            MusicAudioSource.clip = clip;
            MusicAudioSource.loop = bLoopAudio;
            MusicAudioSource.ignoreListenerPause = true;
            MusicAudioSource.Play();
        }
        else
        {
            SFXAudioSource.clip = clip;
            SFXAudioSource.loop = bLoopAudio;
            SFXAudioSource.Play();
        }
    }

    /// <summary>
    /// Flips each source's own flag. The gameplay source stays in step only while its mute matches
    /// the music's, as Awake sets it.
    /// </summary>
    public void ToggleMusicMute()
    {
        MusicAudioSource.mute = !MusicAudioSource.mute;

        if (GameplayAudioSource)
        {
            GameplayAudioSource.mute = !GameplayAudioSource.mute;
        }

        UpdatePlayerPrefs();
    }


    public void StopMusic()
    {
        if (MusicAudioSource.isPlaying)
        {
            MusicAudioSource.Stop();
        }
    }

    /// <summary>
    /// Resumes the current music clip and does not restart it if it is already playing.
    /// </summary>
    public void PlayMusic()
    {
        if (MusicAudioSource.isPlaying == false)
        {
            MusicAudioSource.Play();
        }
    }

    public void StopGameplayMusic()
    {
        if (GameplayAudioSource)
        {
            if (GameplayAudioSource.isPlaying)
            {
                GameplayAudioSource.Stop();
            }
        }
    }

    public void PlayGameplayMusic()
    {
        if (GameplayAudioSource)
        {
            if (GameplayAudioSource.isPlaying == false)
            {
                GameplayAudioSource.Play();
            }
        }
    }

    public void StopSFX()
    {
        if (SFXAudioSource)
        {
            if (SFXAudioSource.isPlaying)
            {
                SFXAudioSource.Stop();
            }
        }
    }

    /// <summary>
    /// The gameplay source gets the same fraction as music, and then all four settings are
    /// persisted.
    /// </summary>
    public void SetMusicVolume(float frac)
    {
        MusicAudioSource.volume = frac;
        if (GameplayAudioSource)
        {
            GameplayAudioSource.volume = frac;
        }

        UpdatePlayerPrefs();
    }

    public void ToggleSFXMute()
    {
        SFXAudioSource.mute = !SFXAudioSource.mute;

        UpdatePlayerPrefs();
    }

    /// <summary>
    /// Pauses every source except those with ignoreListenerPause set: music after PlayAudio,
    /// gameplay music, and 3D sources whose data sets it.
    /// </summary>
    public void PauseAudio(bool bPause)
    {
        AudioListener.pause = bPause;
    }

    /// <summary>
    /// Changes only the shared SFX source and the saved value. Sources already built by CreateSFX3D
    /// keep the volume computed when they were created.
    /// </summary>
    public void SetSFXvolume(float frac)
    {
        SFXAudioSource.volume = frac;

        UpdatePlayerPrefs();
    }
    /// <summary>
    /// These properties read the live source values rather than PlayerPrefs, so they reflect
    /// changes at once.
    /// </summary>
    public float SFXVolume
    {
        get
        {
            return SFXAudioSource.volume;
        }
    }
    public bool isSFXMuted
    {
        get
        {
            return SFXAudioSource.mute;
        }
    }

    public float MusicVolume
    {
        get
        {
            return MusicAudioSource.volume;
        }
    }

    public bool isMusicMuted
    {
        get
        {
            return MusicAudioSource.mute;
        }
    }
}
