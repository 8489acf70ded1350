// Stand-in for the engine's ParticleSystem (UnityEngine): play state and module settings as data, no simulation.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        bool mainPlayOnAwake = true;
        int mainMaxParticles = 1000;
        MinMaxGradient mainStartColor = new MinMaxGradient(Color.white);
        float shapeRadius = 1f;

        public bool isPlaying { get { return playing; } }
        public uint randomSeed { get; set; }
        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Nothing is removed here, so a playing system still reports its one particle from
        /// GetParticles afterwards. The engine's Clear empties the system.
        /// </summary>
        public void Clear() { }

        // No simulation: a playing system reports one live particle (its emission has started), else none.
        public int GetParticles(Particle[] particles)
        {
            return playing && mainMaxParticles > 0 && particles != null && particles.Length > 0 ? 1 : 0;
        }

        void OnEnable()
        {
            if (mainPlayOnAwake)
            {
                playing = true;
            }
        }

        void OnDisable()
        {
            playing = false;
        }

        public struct Particle
        {
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool playOnAwake { get { return system.mainPlayOnAwake; } set { system.mainPlayOnAwake = value; } }
            public int maxParticles { get { return system.mainMaxParticles; } set { system.mainMaxParticles = value; } }
            public MinMaxGradient startColor { get { return system.mainStartColor; } set { system.mainStartColor = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }
    }
}
