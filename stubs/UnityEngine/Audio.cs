// Stand-in for UnityEngine's audio types and UnityEngine.Audio's mixer (plain engine stand-in: sources keep their settings and "play" a clip for its length of unscaled time; mixers keep exposed values and their current snapshot; no sound).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>Sound data: a name, a sample count and a frequency, from which its length follows.</summary>
    public sealed class AudioClip : Object
    {
        [SerializeField] int sampleCount;
        [SerializeField] int sampleRate = 44100;

        AudioClip() { }

        /// <summary>A blank clip of lengthSamples samples at frequency samples a second (its samples are silence and not kept).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }

        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }

    /// <summary>
    /// The ear of the scene. Its static pause holds every source that does not ignore it: their playing time stops
    /// while paused.
    /// </summary>
    public sealed class AudioListener : Behaviour
    {
        static bool paused;
        static double pausedTotal;
        static double pausedAt;
        static double lastSeen;

        public static bool pause
        {
            get { return paused; }
            set
            {
                double now = Now();
                if (value == paused) return;
                if (value) pausedAt = now;
                else pausedTotal += now - pausedAt;
                paused = value;
            }
        }

        static double Now()
        {
            double now = Time.unscaledTime;
            if (now < lastSeen)
            {
                // The engine's clock was reset (tests): start the listener's clock again.
                pausedTotal = 0;
                pausedAt = now;
            }
            lastSeen = now;
            return now;
        }

        /// <summary>Unscaled seconds that passed while the listener was not paused.</summary>
        internal static double Clock
        {
            get
            {
                double now = Now();
                return now - pausedTotal - (paused ? now - pausedAt : 0);
            }
        }

        internal static double RealClock { get { return Now(); } }
    }

    /// <summary>
    /// Plays clips: after Play it reports isPlaying for the clip's length divided by the pitch, in unscaled seconds
    /// not counting time held by AudioListener.pause, or until Stop; a looping source plays on. Plays on enable when
    /// playOnAwake is set and stops when disabled.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip clipValue;
        [SerializeField] float pitchValue = 1f;
        [SerializeField] bool playOnAwakeValue = true;
        bool playing;
        double startClock;
        int owner;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }

        /// <summary>Setting another clip stops the source, as in Unity.</summary>
        public AudioClip clip
        {
            get { return clipValue; }
            set { if (!ReferenceEquals(clipValue, value)) { Stop(); clipValue = value; } }
        }

        double Clock { get { return ignoreListenerPause ? AudioListener.RealClock : AudioListener.Clock; } }

        /// <summary>A copy made by Instantiate does not play until told to.</summary>
        void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            playing = false;
        }

        float ClipSeconds { get { return clipValue != null ? clipValue.length : 0f; } }

        double Rate { get { return Math.Abs(pitchValue); } }

        /// <summary>Seconds of the clip played so far (unwrapped), negative during a PlayDelayed wait.</summary>
        double Position() { return (Clock - startClock) * Rate; }

        public float pitch
        {
            get { return pitchValue; }
            set
            {
                Own();
                if (playing && value != pitchValue)
                {
                    // Keep the position in the clip: the rest plays at the new rate.
                    double position = Position();
                    pitchValue = value;
                    startClock = Clock - (Rate > 1e-6 ? position / Rate : 0);
                    return;
                }
                pitchValue = value;
            }
        }

        bool Playing()
        {
            if (!playing) return false;
            if (loop) return true;
            if (clipValue != null && Position() < ClipSeconds) return true;
            playing = false;
            return false;
        }

        public bool isPlaying { get { Own(); return Playing(); } }

        /// <summary>The playing position in the clip in seconds; setting it seeks.</summary>
        public float time
        {
            get
            {
                Own();
                float length = ClipSeconds;
                if (!Playing() || length <= 0f) return 0f;
                double position = Math.Max(0, Position());
                return loop ? (float)(position % length) : (float)Math.Min(position, length);
            }
            set
            {
                Own();
                float seconds = Mathf.Clamp(value, 0f, ClipSeconds);
                if (playing) startClock = Clock - (Rate > 1e-6 ? seconds / Rate : 0);
            }
        }

        public void Play()
        {
            Own();
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clipValue == null) return;
            playing = true;
            startClock = Clock;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            if (playing) startClock = Clock + Math.Max(0f, delay);
        }

        public void Stop()
        {
            Own();
            playing = false;
        }

        internal override void OnBecameEnabled()
        {
            Own();
            if (playOnAwakeValue && clipValue != null) Play();
        }

        internal override void OnBecameDisabled()
        {
            Own();
            playing = false;
        }
    }

    /// <summary>A low-pass filter on the object's source: keeps its settings.</summary>
    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    /// <summary>
    /// A mixer: values set on exposed parameter names are kept and read back; snapshots are found by name, and a
    /// transition makes the target snapshot (the heaviest one for TransitionToSnapshots) the mixer's current one.
    /// Unity makes mixers in the editor; here the host makes one with its snapshot names, the first being where it
    /// starts.
    /// </summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        internal AudioMixerSnapshot current;

        AudioMixer() { }

        public AudioMixer(string name, params string[] snapshotNames)
        {
            this.name = name;
            foreach (string snapshotName in snapshotNames ?? new string[0])
                snapshots.Add(new AudioMixerSnapshot(snapshotName));
            current = snapshots.FirstOrDefault();
        }

        public AudioMixerUpdateMode updateMode { get; set; }

        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            values[name] = value;
            return true;
        }

        /// <summary>False (and 0) for a name that holds no value.</summary>
        public bool GetFloat(string name, out float value)
        {
            if (name != null && values.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || weights == null || snapshots.Length != weights.Length)
                throw new ArgumentException("The number of snapshots and weights must be the same");
            int best = -1;
            for (int i = 0; i < snapshots.Length; i++)
                if (snapshots[i] != null && (best < 0 || weights[i] > weights[best])) best = i;
            if (best >= 0) current = snapshots[best];
        }
    }

    /// <summary>A stored state of a mixer.</summary>
    public class AudioMixerSnapshot : Object
    {
        AudioMixerSnapshot() { }
        internal AudioMixerSnapshot(string name) { this.name = name; }
    }
}
