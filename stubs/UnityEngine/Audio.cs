// Stand-in for UnityEngine (Unity engine): AudioSource, AudioListener, AudioMixerGroup (no sound is made).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio {
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine {
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public sealed class AudioListener : Behaviour {
        /// <summary>Holds every AudioSource whose ignoreListenerPause is false.</summary>
        public static bool pause { get; set; }
    }

    /// <summary>Only records state: Play (with a clip) and Stop set isPlaying, PlayOneShot appends to oneShotClips.</summary>
    public class AudioSource : Behaviour {
        [NonSerialized] private bool playing;

        /// <summary>Stand-in only: every clip passed to PlayOneShot, oldest first.</summary>
        [NonSerialized] public readonly List<AudioClip> oneShotClips = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float minDistance { get; set; } = 1f;
        public float spread { get; set; }
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; } = AudioVelocityUpdateMode.Auto;
        public bool mute { get; set; }

        /// <summary>True after Play until Stop, except while AudioListener.pause holds this source.</summary>
        public bool isPlaying => playing && (ignoreListenerPause || !AudioListener.pause);

        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) {
            if ((object)clip == null)
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            else
                oneShotClips.Add(clip);
        }
    }
}
