// Stand-in for UnityEngine's ParticleSystem (engine module, see README). Nothing is drawn: the
// system keeps its module settings and its play state on the scaled clock. While playing it emits
// for main.duration (for ever when looping); it stays alive startLifetime longer, then stops.
// With playOnAwake it starts when it goes live (at once when its object is activated or
// instantiated, else when the physics step sees it) unless the game played or stopped it first;
// deactivating its object clears it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component, IPlayOnAwake
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }

            public MinMaxCurve(float constant) : this() { this.constant = constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = constant = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

            /// <summary>The largest value the curve gives.</summary>
            internal float Max => mode == ParticleSystemCurveMode.TwoConstants ? constantMax
                : mode == ParticleSystemCurveMode.Constant ? constant : curveMultiplier * (curve != null ? curve.MaxValue : 1f);
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : Max;
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = color = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>A view of the system's main settings: writes go to the system, as in the engine.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public int maxParticles { get => ps.m_MaxParticles; set => ps.m_MaxParticles = value; }
            public ParticleSystemStopAction stopAction { get => ps.m_StopAction; set => ps.m_StopAction = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
            public float rateOverTimeMultiplier { get => ps.m_RateOverTime.Max; set { var c = ps.m_RateOverTime; c.constant = c.constantMax = value; ps.m_RateOverTime = c; } }
        }

        // settings (the modules read and write these)
        float m_Duration = 5f, m_SimulationSpeed = 1f;
        bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true;
        MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_RateOverTime = 10f;
        MinMaxGradient m_StartColor = Color.white;
        int m_MaxParticles = 1000;
        /// <summary>
        /// stopAction is stored, but nothing acts on it when the system stops; Unity then disables
        /// or destroys the object or calls OnParticleSystemStopped.
        /// </summary>
        ParticleSystemStopAction m_StopAction;

        // play state, in seconds of system time
        bool started, paused;
        float startAt, pausedAt, stopAt = float.PositiveInfinity;
        readonly List<float> emitted = new List<float>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        static float Clock => Time.time;
        float Elapsed => ((paused ? pausedAt : Clock) - startAt) * m_SimulationSpeed;
        float EmitEnd => Mathf.Min(stopAt, m_Loop ? float.PositiveInfinity : m_Duration);
        /// <summary>
        /// Every particle lives the curve's largest lifetime here; Unity picks each particle's
        /// lifetime within the range when it is born.
        /// </summary>
        float Lifetime => m_StartLifetime.Max;

        public float time { get => started ? Mathf.Min(Elapsed, m_Loop ? Elapsed % Mathf.Max(m_Duration, 1e-4f) : m_Duration) : 0f; set { startAt = (paused ? pausedAt : Clock) - value / m_SimulationSpeed; started = true; } }
        public bool isEmitting => started && !paused && Elapsed < EmitEnd;
        bool Alive => started && (Elapsed < EmitEnd + Lifetime || emitted.Exists(t => Clock - t < Lifetime));
        public bool isPlaying => !paused && Alive;
        public bool isPaused => paused;
        public bool isStopped => !paused && !Alive;

        public int particleCount
        {
            get
            {
                if (!started && emitted.Count == 0) return 0;
                float now = Clock;
                emitted.RemoveAll(t => now - t >= Lifetime);
                int fromRate = 0;
                if (started && m_EmissionEnabled)
                {
                    float e = Elapsed, from = Mathf.Max(0f, e - Lifetime), to = Mathf.Min(e, EmitEnd);
                    // The count is worked out, not simulated: the largest rate times the emitting
                    // time within the last Lifetime seconds, plus the Emit times still alive,
                    // capped at maxParticles; with rate 10 and lifetime 5, 2 s after Play this
                    // gives 10 × (2 − 0) = 20. Unity counts the particles it actually simulated.
                    fromRate = (int)(m_RateOverTime.Max * Mathf.Max(0f, to - from));
                }
                return Mathf.Min(fromRate + emitted.Count, m_MaxParticles);
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) { Physics.Handled(ps); ps.PlayOne(); }
        }

        void PlayOne()
        {
            if (paused) { paused = false; startAt += Clock - pausedAt; return; }
            if (isEmitting) return;
            started = true; startAt = Clock; stopAt = float.PositiveInfinity;
        }

        bool IPlayOnAwake.PlaysOnAwake => m_PlayOnAwake;
        void IPlayOnAwake.AutoPlay() => PlayOne();
        void IPlayOnAwake.AutoStop() { started = paused = false; emitted.Clear(); }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                Physics.Handled(ps);
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { ps.started = false; ps.emitted.Clear(); }
                else if (ps.started) ps.stopAt = Mathf.Min(ps.stopAt, ps.Elapsed);
                ps.paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                Physics.Handled(ps);
                if (!ps.paused && ps.Alive) { ps.paused = true; ps.pausedAt = Clock; }
            }
        }

        /// <summary>Removes the live particles; a running system keeps emitting from now on.</summary>
        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.emitted.Clear();
                if (ps.started && !ps.isEmitting) ps.started = false;
            }
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) emitted.Add(Clock);
        }

        /// <summary>Moves the system t seconds on (from its start when restart) and leaves it paused, as the engine does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                // fixedTimeStep is ignored; with it set, Unity advances the system in fixed time
                // steps.
                Physics.Handled(ps);
                float at = restart || !ps.started ? 0f : ps.Elapsed;
                ps.started = true; ps.paused = true; ps.pausedAt = Clock; ps.stopAt = float.PositiveInfinity;
                ps.startAt = ps.pausedAt - (at + t) / ps.m_SimulationSpeed;
            }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.Alive) return true;
            return false;
        }
    }

    /// <summary>
    /// Adds nothing to Renderer here; Unity's has render mode, mesh and sorting settings of its
    /// own.
    /// </summary>
    public class ParticleSystemRenderer : Renderer { }
}
