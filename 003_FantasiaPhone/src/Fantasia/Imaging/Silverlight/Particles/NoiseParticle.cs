using System;

namespace Fantasia.Imaging.Silverlight.Particles
{
    /// <summary>
    /// A particle that moves along the flow of a noise field and leaves a light trail. The field
    /// is read through a cache holding, per pixel, a direction 0..255 (a full turn) or -1 for not
    /// computed yet; particles of one swarm share the cache and fill it as they pass.
    /// </summary>
    public class NoiseParticle
    {
        private const int DIRECTIONS = 256;

        private static readonly float[] _cos = new float[DIRECTIONS];
        private static readonly float[] _sin = new float[DIRECTIONS];

        private readonly int[] _noiseCache;
        private readonly int _width;
        private readonly int _height;
        private readonly PerlinNoiseGenerator _generator;
        private readonly int _respawnDelay;

        private float _x;
        private float _y;
        private int _age;
        private int _life;
        private int _wait;
        private bool _isAlive;

        static NoiseParticle()
        {
            for (int i = 0; i < DIRECTIONS; i++)
            {
                double angle = i * 2 * Math.PI / DIRECTIONS;
                _cos[i] = (float)Math.Cos(angle);
                _sin[i] = (float)Math.Sin(angle);
            }
        }

        /// <param name="noiseCache">One entry per pixel of a width by height picture.</param>
        /// <param name="respawnDelay">Updates the particle waits at least before it is spawned
        /// again once dead.</param>
        public NoiseParticle(int[] noiseCache, int width, int height, PerlinNoiseGenerator generator, int respawnDelay)
        {
            _noiseCache = noiseCache;
            _width = width;
            _height = height;
            _generator = generator;
            _respawnDelay = respawnDelay;
        }

        internal bool IsAlive
        {
            get { return _isAlive; }
        }

        /// <summary>
        /// Kills the particle; it may be spawned again after the delay plus extraWait updates.
        /// </summary>
        internal void Kill(int extraWait)
        {
            _isAlive = false;
            _wait = _respawnDelay + extraWait;
        }

        /// <summary>
        /// Counts down the wait of a dead particle; true once it may be spawned.
        /// </summary>
        internal bool ReadyToSpawn()
        {
            if (_wait > 0)
            {
                _wait--;
                return false;
            }
            return true;
        }

        internal void Spawn(float x, float y, int life)
        {
            _x = x;
            _y = y;
            _age = 0;
            _life = life;
            _isAlive = true;
        }

        /// <summary>
        /// Moves the particle by distance pixels along the field, one pixel step at a time, and
        /// draws each step src-over in a colour going from startColor to endColor (straight ARGB)
        /// over its life. Returns false when nothing was drawn; the particle then dies if it left
        /// the picture or reached the end of its life.
        /// </summary>
        internal bool UpdateAndRender(int[] pixels, float distance, uint startColor, uint endColor)
        {
            if (!_isAlive)
            {
                return false;
            }

            _age++;
            if (_age >= _life)
            {
                _isAlive = false;
                return false;
            }

            uint color = Interpolate(startColor, endColor, _age * 256 / _life);

            int steps = (int)Math.Ceiling(distance);
            if (steps < 1)
            {
                steps = 1;
            }
            float step = distance / steps;
            bool drew = false;

            for (int i = 0; i < steps; i++)
            {
                int px = (int)_x;
                int py = (int)_y;
                if (_x < 0 || _y < 0 || px >= _width || py >= _height)
                {
                    _isAlive = false;
                    return drew;
                }

                int index = py * _width + px;
                int direction = _noiseCache[index];
                if (direction < 0)
                {
                    float n = _generator.GetValue(px, py);
                    // Half a turn per unit of noise.
                    direction = (int)Math.Floor(n * (DIRECTIONS / 2)) & (DIRECTIONS - 1);
                    _noiseCache[index] = direction;
                }

                Plot(pixels, px, py, color);
                drew = true;

                _x += _cos[direction] * step;
                _y += _sin[direction] * step;
            }
            return drew;
        }

        /// <summary>
        /// A dot with its four neighbours at a quarter of its alpha, so the light has a soft
        /// edge.
        /// </summary>
        private void Plot(int[] pixels, int x, int y, uint color)
        {
            uint a = color >> 24;
            Blend(pixels, x, y, color, a);
            uint quarter = a >> 2;
            if (quarter == 0)
            {
                return;
            }
            Blend(pixels, x - 1, y, color, quarter);
            Blend(pixels, x + 1, y, color, quarter);
            Blend(pixels, x, y - 1, color, quarter);
            Blend(pixels, x, y + 1, color, quarter);
        }

        /// <summary>
        /// Src-over of the straight colour at alpha a onto a premultiplied pixel.
        /// </summary>
        private void Blend(int[] pixels, int x, int y, uint color, uint a)
        {
            if (a == 0 || x < 0 || y < 0 || x >= _width || y >= _height)
            {
                return;
            }
            int index = y * _width + x;
            uint d = (uint)pixels[index];
            uint inv = 255 - a;

            uint ra = a + (((d >> 24) * inv * 32897) >> 23);
            uint rr = (((color >> 16) & 0xff) * a + ((d >> 16) & 0xff) * inv) * 32897 >> 23;
            uint rg = (((color >> 8) & 0xff) * a + ((d >> 8) & 0xff) * inv) * 32897 >> 23;
            uint rb = ((color & 0xff) * a + (d & 0xff) * inv) * 32897 >> 23;
            pixels[index] = (int)(ra << 24 | rr << 16 | rg << 8 | rb);
        }

        /// <summary>
        /// Channel by channel from c0 to c1, t from 0 to 256.
        /// </summary>
        private static uint Interpolate(uint c0, uint c1, int t)
        {
            uint result = 0;
            for (int shift = 0; shift < 32; shift += 8)
            {
                int v0 = (int)((c0 >> shift) & 0xff);
                int v1 = (int)((c1 >> shift) & 0xff);
                result |= (uint)(v0 + (((v1 - v0) * t) >> 8)) << shift;
            }
            return result;
        }
    }
}
