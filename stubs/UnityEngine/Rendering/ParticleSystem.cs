// Stand-in for the Unity engine: ParticleSystem. Plain: it keeps its settings and its playing and emission
// state on the stand-in clock (Unity's defaults: looping, 5 seconds, playing from the start) and emits no particles.
namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMax = constant; }
            /// <summary>
            /// Always Constant in this stub; Unity reports the mode the curve was set up with.
            /// </summary>
            public ParticleSystemCurveMode mode { get { return ParticleSystemCurveMode.Constant; } }
            public float constantMax { get; set; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_System;
            public bool enabled { get { return m_System.m_Emitting; } set { m_System.m_Emitting = value; } }
            public MinMaxCurve rate { get { return new MinMaxCurve(m_System.emissionRate); } set { m_System.emissionRate = value.constantMax; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_System;
            public float radius { get { return m_System.m_Radius; } set { m_System.m_Radius = value; } }
        }

        bool m_Playing = true, m_Emitting = true;
        float m_Start = Time.time, m_Radius = 1f;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        /// <summary>
        /// Always 0 here, since the stub emits nothing; Unity counts the particles that are alive.
        /// </summary>
        public int particleCount { get { return 0; } }
        public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
        public ShapeModule shape { get { return new ShapeModule { m_System = this }; } }
        public bool isPlaying { get { return m_Playing && (loop || Time.time - m_Start < duration); } }
        public bool isStopped { get { return !isPlaying; } }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren))
                if (!p.isPlaying) { p.m_Playing = true; p.m_Start = Time.time; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.m_Playing = false; }
        public void Clear() { }
        /// <summary>
        /// Leaves the array untouched and returns 0; Unity fills it with the live particles and
        /// returns how many it wrote.
        /// </summary>
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }
}
