using System;

namespace Fantasia.Imaging.Silverlight.Particles
{
    /// <summary>
    /// Fractal Perlin noise over the picture plane, taken from a 3D noise at depth z, so changing
    /// z gives a different but equally smooth field. Each octave doubles the frequency and scales
    /// the amplitude by the persistence.
    /// </summary>
    public class PerlinNoiseGenerator
    {
        private readonly int[] _perm = new int[512];
        private readonly float _amplitude;
        private readonly float _frequency;
        private readonly float _persistence;
        private readonly int _octaves;
        private float _z;

        /// <param name="amplitude">Amplitude of the first octave.</param>
        /// <param name="frequency">Noise cycles per pixel of the first octave.</param>
        /// <param name="persistence">Amplitude factor from one octave to the next.</param>
        /// <param name="octaves">Number of octaves summed.</param>
        /// <param name="zStart">Depth of the slice taken from the 3D noise.</param>
        public PerlinNoiseGenerator(float amplitude, float frequency, float persistence, int octaves, float zStart)
        {
            _amplitude = amplitude;
            _frequency = frequency;
            _persistence = persistence;
            _octaves = octaves;
            _z = zStart;

            // A fixed shuffle, so a given z always yields the same field.
            Random random = new Random(1);
            for (int i = 0; i < 256; i++)
            {
                _perm[i] = i;
            }
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int t = _perm[i];
                _perm[i] = _perm[j];
                _perm[j] = t;
            }
            for (int i = 0; i < 256; i++)
            {
                _perm[256 + i] = _perm[i];
            }
        }

        public void SetZStart(float zStart)
        {
            _z = zStart;
        }

        /// <summary>
        /// The noise at pixel (x, y): about -1..1 times the summed amplitudes.
        /// </summary>
        internal float GetValue(float x, float y)
        {
            float total = 0;
            float frequency = _frequency;
            float amplitude = _amplitude;
            for (int i = 0; i < _octaves; i++)
            {
                total += Noise(x * frequency, y * frequency, _z) * amplitude;
                frequency *= 2;
                amplitude *= _persistence;
            }
            return total;
        }

        private float Noise(float x, float y, float z)
        {
            int xf = (int)Math.Floor(x);
            int yf = (int)Math.Floor(y);
            int zf = (int)Math.Floor(z);
            int xi = xf & 255;
            int yi = yf & 255;
            int zi = zf & 255;
            x -= xf;
            y -= yf;
            z -= zf;

            float u = Fade(x);
            float v = Fade(y);
            float w = Fade(z);

            int[] p = _perm;
            int a = p[xi] + yi;
            int aa = p[a] + zi;
            int ab = p[a + 1] + zi;
            int b = p[xi + 1] + yi;
            int ba = p[b] + zi;
            int bb = p[b + 1] + zi;

            return Lerp(w,
                Lerp(v,
                    Lerp(u, Grad(p[aa], x, y, z), Grad(p[ba], x - 1, y, z)),
                    Lerp(u, Grad(p[ab], x, y - 1, z), Grad(p[bb], x - 1, y - 1, z))),
                Lerp(v,
                    Lerp(u, Grad(p[aa + 1], x, y, z - 1), Grad(p[ba + 1], x - 1, y, z - 1)),
                    Lerp(u, Grad(p[ab + 1], x, y - 1, z - 1), Grad(p[bb + 1], x - 1, y - 1, z - 1))));
        }

        /// <summary>
        /// 6t^5 - 15t^4 + 10t^3: flat at both ends, so cells join without creases.
        /// </summary>
        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private static float Lerp(float t, float a, float b)
        {
            return a + t * (b - a);
        }

        /// <summary>
        /// Dot product with one of the 12 edge directions of a cube, picked by the hash.
        /// </summary>
        private static float Grad(int hash, float x, float y, float z)
        {
            int h = hash & 15;
            float u = h < 8 ? x : y;
            float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }
    }
}
