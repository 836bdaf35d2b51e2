using System;

namespace Fantasia.Imaging.Silverlight.Particles
{
    /// <summary>
    /// A swarm of noise particles emitted around (PosX, PosY). While RefreshParticles is set,
    /// dead particles are spawned again after a short random wait, so the swarm keeps flowing
    /// from the emitter; once it is cleared the remaining particles live out their lives.
    /// </summary>
    public class ParticleSystem
    {
        private const int MIN_LIFE = 30;
        private const int MAX_LIFE = 150;
        /// <summary>
        /// Dead particles wait up to this many updates before they are spawned again, which spreads
        /// the emission over time.
        /// </summary>
        private const int MAX_SPAWN_WAIT = 60;
        /// <summary>
        /// Particles are spawned within this many pixels of the emitter.
        /// </summary>
        private const int SPAWN_SPREAD = 6;

        private readonly NoiseParticle[] _particles;
        private readonly Random _random = new Random();

        /// <summary>
        /// Straight ARGB colours of a particle at the start and at the end of its life.
        /// </summary>
        public uint StartColor;
        public uint EndColor;

        /// <summary>
        /// Speed in ten-thousandths of a pixel per unit of update delta.
        /// </summary>
        public float SpeedRatio;

        public int PosX;
        public int PosY;
        public bool RefreshParticles;

        public ParticleSystem(NoiseParticle[] particles, float speedRatio)
        {
            _particles = particles;
            SpeedRatio = speedRatio;
            StartColor = 0xffffffff;
            EndColor = 0x4fffffff;
        }

        /// <summary>
        /// Clears the swarm and starts emitting anew: every particle is dead and waits a random
        /// number of updates before its first spawn at the emitter.
        /// </summary>
        public void StartParticles()
        {
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Kill(_random.Next(MAX_SPAWN_WAIT));
            }
        }

        /// <summary>
        /// Spawns, moves and draws the particles into pixels (premultiplied ARGB, width by
        /// height, the size the particles were made for). Returns true when anything was drawn.
        /// </summary>
        public bool UpdateAndRender(int[] pixels, int width, int height, float delta)
        {
            float distance = delta * SpeedRatio / 10000f;
            bool drew = false;

            for (int i = 0; i < _particles.Length; i++)
            {
                NoiseParticle particle = _particles[i];
                if (!particle.IsAlive)
                {
                    if (!RefreshParticles || !particle.ReadyToSpawn())
                    {
                        continue;
                    }
                    float x = PosX + _random.Next(-SPAWN_SPREAD, SPAWN_SPREAD + 1);
                    float y = PosY + _random.Next(-SPAWN_SPREAD, SPAWN_SPREAD + 1);
                    particle.Spawn(x, y, _random.Next(MIN_LIFE, MAX_LIFE + 1));
                }

                if (particle.UpdateAndRender(pixels, distance, StartColor, EndColor))
                {
                    drew = true;
                }
                if (!particle.IsAlive)
                {
                    particle.Kill(_random.Next(MAX_SPAWN_WAIT));
                }
            }
            return drew;
        }
    }
}
