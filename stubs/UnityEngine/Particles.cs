// Stand-in for UnityEngine.ParticleSystem and ParticleSystemRenderer (plain engine stand-in: a system "plays" for its duration plus its particles' lifetime in scaled time, or on while looping; modules keep their settings; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    /// <summary>
    /// A particle system without particles: after Play it emits for its duration in seconds of scaled time (for
    /// ever when it loops) and counts as playing until the last particle's lifetime has passed after that, or after
    /// Stop; Clear removes the particles alive. Plays when its object becomes active if playOnAwake is set, and
    /// stops and clears when it is deactivated. Play, Stop and Clear reach the child systems too. Emission being
    /// off only means no new particles would show; the system still plays.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        /// <summary>The emission settings; a copy writes through to its system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        [SerializeField] float durationValue = 5f;
        [SerializeField] bool loopValue = true;
        [SerializeField] bool playOnAwakeValue = true;
        [SerializeField] float lifetimeValue = 5f;
        [SerializeField] bool emissionEnabled = true;
        bool playing;
        float startTime;
        float stoppedAt = float.PositiveInfinity;
        float clearedAt = float.NegativeInfinity;
        bool activated;
        int owner;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>A copy made by Instantiate starts stopped; it plays on activation if playOnAwake is set.</summary>
        void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            playing = activated = false;
            stoppedAt = float.PositiveInfinity;
            clearedAt = float.NegativeInfinity;
        }

        /// <summary>When emission ends: at Stop, or the duration after Play unless looping.</summary>
        float EmitEnd { get { return Math.Min(stoppedAt, loopValue ? float.PositiveInfinity : startTime + durationValue); } }

        bool Alive()
        {
            if (!playing) return false;
            float now = Time.time;
            if (now < EmitEnd) return true;
            float end = EmitEnd + lifetimeValue;
            if (clearedAt >= EmitEnd) end = Math.Min(end, clearedAt);
            if (now < end) return true;
            playing = false;
            return false;
        }

        public bool isPlaying { get { CheckActivation(); return Alive(); } }
        public bool isEmitting { get { CheckActivation(); return Alive() && Time.time < EmitEnd; } }

        /// <summary>
        /// A ParticleSystem is a Component, which gets no activation calls, so it looks at its object once a frame
        /// (after the scripts' Update) and whenever it is used: on becoming active in the hierarchy it plays if
        /// playOnAwake is set, and on becoming inactive it stops and clears.
        /// </summary>
        internal override void Bind(GameObject go)
        {
            base.Bind(go);
            EngineLoop.Schedule(Time.time, Watch);
        }

        void Watch()
        {
            if (!IsAlive(this)) return;
            CheckActivation();
            EngineLoop.Schedule(Time.time, Watch);
        }

        void CheckActivation()
        {
            Own();
            bool active = gameObject != null && gameObject.activeInHierarchy;
            if (active && !activated)
            {
                activated = true;
                if (playOnAwakeValue) PlaySelf();
            }
            else if (!active && activated)
            {
                activated = false;
                playing = false;
            }
        }

        /// <summary>Starts a new cycle unless the system is still emitting.</summary>
        void PlaySelf()
        {
            if (Alive() && Time.time < EmitEnd) return;
            playing = true;
            startTime = Time.time;
            stoppedAt = float.PositiveInfinity;
        }

        void StopSelf()
        {
            if (Alive()) stoppedAt = Math.Min(stoppedAt, Time.time);
        }

        void ClearSelf() { clearedAt = Time.time; }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) { ps.CheckActivation(); ps.PlaySelf(); }
        }

        /// <summary>Stops emitting; the particles alive live out their lifetime.</summary>
        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) { ps.CheckActivation(); ps.StopSelf(); }
        }

        public void Clear()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) { ps.CheckActivation(); ps.ClearSelf(); }
        }
    }

    /// <summary>The renderer of a particle system: keeps its render mode (and the Renderer's settings).</summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; } = ParticleSystemRenderMode.Billboard;
    }
}
