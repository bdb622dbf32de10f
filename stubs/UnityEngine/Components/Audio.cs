// Stands in for the Unity engine's AudioClip, AudioSource and AudioListener: playback is timed, no sound is made.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };

        /// <summary>Stand-in helper: a clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float lengthSeconds) =>
            Create(name, (int)Math.Round(lengthSeconds * 44100.0), 1, 44100, false);
    }

    /// <summary>
    /// isPlaying is true from Play until the clip's length (divided by |pitch|) has passed in real time
    /// (Time.realtimeSinceStartup, so pausing the game with timeScale does not stop it); PlayDelayed adds
    /// the delay; a looping source plays until stopped. A disabled or inactive source is not playing.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _endTime;

        public AudioClip clip { get; set; }
        private float _volume = 1f;
        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying =>
            _playing && clip != null && isActiveAndEnabled && (loop || Time.realtimeSinceStartup < _endTime);

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            _playing = clip != null;
            if (!_playing) return;
            float p = Math.Abs(pitch);
            _endTime = Time.realtimeSinceStartup + Math.Max(0f, delay) + (p > 0f ? clip.length / p : float.PositiveInfinity);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
