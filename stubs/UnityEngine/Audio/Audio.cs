// Stand-in for UnityEngine's audio module (engine module, see README): AudioClip, AudioSource,
// AudioListener, AudioRolloffMode. Nothing is heard: a source keeps its settings and reports
// isPlaying for clip.length seconds of unscaled time after Play (for ever while looping). With
// playOnAwake it starts when it goes live (at once when its object is activated or instantiated,
// else when the physics step sees it) unless the game played or stopped it first, and it stops
// when its object is deactivated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public class AudioClip : Object
    {
        public AudioClip() { }
        /// <summary>Host: a blank clip of the given length.</summary>
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
        public float length { get; set; } = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour, IPlayOnAwake
    {
        bool playing, paused;
        float startAt, pausedAt, playEnd;    // unscaled times

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        /// <summary>The one-shot clips this source was asked to play, oldest first.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        static float Now => Time.unscaledTime;

        public bool isPlaying
        {
            get
            {
                if (paused) return false;
                if (playing && Now >= startAt && (loop || Now < startAt + (clip != null ? clip.length : 0f))) return true;
                return Now < playEnd;
            }
        }

        public float time
        {
            get
            {
                if (!playing || clip == null || clip.length <= 0f) return 0f;
                float t = Mathf.Max(0f, (paused ? pausedAt : Now) - startAt);
                return loop ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set { if (playing) startAt = (paused ? pausedAt : Now) - value; }
        }

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            Physics.Handled(this);
            if (clip == null) return;
            playing = true; paused = false;
            startAt = Now + delay;
        }

        bool IPlayOnAwake.PlaysOnAwake => playOnAwake;
        void IPlayOnAwake.AutoPlay() { if (clip != null) { playing = true; paused = false; startAt = Now; } }
        void IPlayOnAwake.AutoStop() { playing = paused = false; playEnd = 0f; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            oneShots.Add(clip);
            playEnd = Mathf.Max(playEnd, Now + clip.length);
        }

        public void Stop() { Physics.Handled(this); playing = false; paused = false; playEnd = 0f; }
        public void Pause() { Physics.Handled(this); if (isPlaying) { paused = true; pausedAt = Now; } }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startAt += Now - pausedAt;
            if (playEnd > 0f) playEnd += Now - pausedAt;
        }
    }
}
