// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener (playback timed by clip length, no sound). Written from the callers in src and Unity's documented behaviour.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Read-only in Unity; settable here so that the player can give a blank placeholder its real length.
        public float length { get; set; } = 1f;
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public int samples { get { return Mathf.RoundToInt(length * frequency); } }

        // A silent clip of 1 s, as Resources makes for a placeholder sound file.
        public static AudioClip CreateBlank(string name) { return new AudioClip { name = name }; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            int f = Mathf.Max(1, frequency);
            return new AudioClip { name = name, channels = channels, frequency = f, length = (float)lengthSamples / f };
        }
        public bool LoadAudioData() { return true; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        // While true, sources (except those with ignoreListenerPause) do not advance.
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        AudioClip source;
        bool playing, paused;
        float position, delay;
        List<float> oneShots = new List<float>();  // seconds left of each PlayOneShot
        internal int bornFrame = Time.frameCount;   // -1: a clone, which plays on awake at once

        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public float spread;
        public float panStereo;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool playOnAwake = true;
        public bool mute;
        public int priority = 128;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public bool bypassEffects;

        // Assigning another clip stops the one playing, as in Unity.
        public AudioClip clip
        {
            get { return source; }
            set { if (!ReferenceEquals(source, value)) { playing = false; paused = false; position = 0f; delay = 0f; } source = value; }
        }
        // Playback position in seconds of the clip; it may be set before Play to start there.
        public float time
        {
            get { return position; }
            set { position = source == null ? 0f : Mathf.Clamp(value, 0f, source.length); }
        }
        public int timeSamples { get { return source == null ? 0 : Mathf.RoundToInt(position * source.frequency); } set { time = source == null ? 0f : (float)value / source.frequency; } }
        public bool isPlaying { get { return !paused && (playing || oneShots.Count > 0); } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delaySeconds)
        {
            if (source == null || !isActiveAndEnabled) return;
            if (playing) position = 0f;
            playing = true; paused = false; delay = Mathf.Max(0f, delaySeconds);
        }
        public void Play(ulong delaySamples) { PlayDelayed(source == null ? 0f : (float)delaySamples / source.frequency); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShots.Add(clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));
        }
        public void Stop() { playing = false; paused = false; position = 0f; delay = 0f; oneShots.Clear(); }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        protected internal override void OnCloned(Object src) { base.OnCloned(src); oneShots = new List<float>(oneShots); bornFrame = -1; }

        internal void Advance(float dt)
        {
            if (paused || dt <= 0f || (AudioListener.pause && !ignoreListenerPause)) return;
            for (int i = oneShots.Count - 1; i >= 0; i--) if ((oneShots[i] -= dt) <= 0f) oneShots.RemoveAt(i);
            if (!playing) return;
            if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; delay = 0f; }
            float len = source == null ? 0f : source.length;
            position += dt * Mathf.Abs(pitch);
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else { playing = false; position = 0f; }
        }
    }

    internal static class AudioSystem
    {
        static HashSet<AudioSource> live = new HashSet<AudioSource>();
        internal static void Register() { live = new HashSet<AudioSource>(); Engine.AddSystem(300, Step); }

        // Advances the sources by Time.deltaTime (so a paused game, timeScale 0, freezes them). A source that becomes
        // enabled on an active object plays its clip when playOnAwake, as Unity's OnEnable does; one made by a script
        // at run time (AddComponent, clip still empty) does not. A source disabled or deactivated stops.
        static void Step()
        {
            var now = new HashSet<AudioSource>(Engine.Live<AudioSource>().Where(a => a.enabled && Object.IsAlive(a)));
            foreach (var a in live) if (!now.Contains(a) && Object.IsAlive(a)) a.Stop();
            foreach (var a in now)
            {
                if (live.Contains(a)) continue;
                bool byScript = a.bornFrame == Time.frameCount;
                a.bornFrame = -1;
                if (a.playOnAwake && !byScript && a.clip != null && !a.isPlaying) a.Play();
            }
            live = now;
            float dt = Time.deltaTime;
            foreach (var a in now) a.Advance(dt);
        }
    }
}
