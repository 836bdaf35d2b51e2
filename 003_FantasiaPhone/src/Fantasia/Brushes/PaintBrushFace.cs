using System;
using System.Windows.Media;
using Fantasia.Utilities;
using FantasiaPhone;

namespace Fantasia.Brushes
{
    /// <summary>
    /// One brush tip: Width by Height premultiplied ARGB pixels whose alpha is the coverage (0
    /// means not covered and is skipped by the blit kernels), plus the dab spacing and jitter the
    /// line walkers read. The coverage is built once from the face type, size, hardness,
    /// opacity and angle; ChangeColor only repaints the colour under it.
    /// </summary>
    public class PaintBrushFace
    {
        private readonly BrushFaceType _type;
        private readonly int _width;
        private readonly int _height;
        private readonly bool _isEraser;
        private readonly byte _opacity;
        private readonly byte _hardness;
        private readonly float _angleDeg;
        private readonly int[] _data;

        private float _spacing;
        private float _jitter;
        private int _jitterAbs;
        private int _pixelCountToDrawOn;
        private int _pixelCountSoFar;

        /// <summary>
        /// Radial and Rectangle faces get a falloff set by hardness (0..255); a bitmap face
        /// (Bitmap | index) is tip number index scaled to the size. The coverage is scaled by
        /// opacity and turned by angleDeg around the centre. An eraser face holds the inverse
        /// coverage (255 where nothing is erased), which is what an alpha-reducing blit needs.
        /// Spacing and jitter are fractions of the face size. The colour starts black.
        /// </summary>
        public PaintBrushFace(BrushFaceType type, int width, int height, bool isEraser, byte opacity, byte hardness, float spacing, float jitter, float angleDeg)
        {
            _type = type;
            _width = width;
            _height = height;
            _isEraser = isEraser;
            _opacity = opacity;
            _hardness = hardness;
            _angleDeg = angleDeg;

            byte[] coverage = CreateCoverage();

            float turn = angleDeg % 360f;
            if (turn != 0)
            {
                coverage = Rotate(coverage, width, height, turn);
            }

            int len = width * height;
            _data = new int[len];
            for (int i = 0; i < len; i++)
            {
                int a = isEraser ? 255 - coverage[i] : coverage[i];
                _data[i] = a << 24;
            }

            Spacing = spacing;
            Jitter = jitter;

            // A new face draws at the very first point of a stroke.
            _pixelCountSoFar = _pixelCountToDrawOn;
        }

        private PaintBrushFace(PaintBrushFace source)
        {
            _type = source._type;
            _width = source._width;
            _height = source._height;
            _isEraser = source._isEraser;
            _opacity = source._opacity;
            _hardness = source._hardness;
            _angleDeg = source._angleDeg;
            _data = (int[])source._data.Clone();
            _spacing = source._spacing;
            _jitter = source._jitter;
            _jitterAbs = source._jitterAbs;
            _pixelCountToDrawOn = source._pixelCountToDrawOn;
            _pixelCountSoFar = source._pixelCountToDrawOn;
        }

        public BrushFaceType Type
        {
            get { return _type; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public bool IsEraser
        {
            get { return _isEraser; }
        }

        public byte Opacity
        {
            get { return _opacity; }
        }

        public byte Hardness
        {
            get { return _hardness; }
        }

        public float AngleDeg
        {
            get { return _angleDeg; }
        }

        public int[] Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Distance between dabs as a fraction of the face size; 0.2 on a 30 pixel face stamps
        /// every 6 pixels of the stroke. At least every pixel.
        /// </summary>
        public float Spacing
        {
            get { return _spacing; }
            set
            {
                _spacing = value;
                int count = (int)(value * Math.Max(_width, _height) + 0.5f);
                _pixelCountToDrawOn = count < 1 ? 1 : count;
            }
        }

        /// <summary>
        /// Random offset range of each dab as a fraction of the face size.
        /// </summary>
        public float Jitter
        {
            get { return _jitter; }
            set
            {
                _jitter = value;
                int jitterAbs = (int)(value * Math.Max(_width, _height) + 0.5f);
                _jitterAbs = jitterAbs < 0 ? 0 : jitterAbs;
            }
        }

        /// <summary>
        /// The jitter range in pixels; dabs move by up to half of it either way. 0 means none.
        /// </summary>
        public int JitterAbs
        {
            get { return _jitterAbs; }
        }

        /// <summary>
        /// Line pixels walked since the last dab; the walker stamps when it reaches
        /// PixelCountToDrawOn and starts again from 0.
        /// </summary>
        public int PixelCountSoFar
        {
            get { return _pixelCountSoFar; }
            set { _pixelCountSoFar = value; }
        }

        public int PixelCountToDrawOn
        {
            get { return _pixelCountToDrawOn; }
        }

        /// <summary>
        /// An independent copy, ready to draw at the first point of a stroke.
        /// </summary>
        public PaintBrushFace Clone()
        {
            return new PaintBrushFace(this);
        }

        /// <summary>
        /// Repaints the face in the colour's red, green and blue, keeping every pixel's alpha.
        /// </summary>
        public void ChangeColor(Color color)
        {
            uint r = color.R;
            uint g = color.G;
            uint b = color.B;
            int[] data = _data;
            int len = data.Length;
            for (int i = 0; i < len; i++)
            {
                uint a = (uint)data[i] >> 24;
                if (a == 0)
                {
                    continue;
                }
                data[i] = (int)(a << 24 |
                    (r * a * 32897 >> 23) << 16 |
                    (g * a * 32897 >> 23) << 8 |
                    (b * a * 32897 >> 23));
            }
        }

        private byte[] CreateCoverage()
        {
            if ((_type & BrushFaceType.Bitmap) == BrushFaceType.Bitmap)
            {
                int index = (int)_type - (int)BrushFaceType.Bitmap;
                OpacityBitmap tip = Globals.Bitmaps.GetBrush(index).Face;
                return GenericHelper.CreateBrush(tip, _width, _height, _opacity);
            }

            int size = Math.Max(_width, _height);
            float hardness = _hardness / 255f;
            float alpha = _opacity / 255f;
            byte[] square;

            switch (_type)
            {
                case BrushFaceType.Radial:
                    if (size < 3)
                    {
                        // GenericHelper.CreateBrush has radius 0 here and returns an empty face, so
                        // such tiny faces are a solid dot.
                        square = new byte[size * size];
                        for (int i = 0; i < square.Length; i++)
                        {
                            square[i] = _opacity;
                        }
                        break;
                    }
                    square = GenericHelper.CreateBrush(size, hardness, 0, alpha);
                    break;
                case BrushFaceType.Rectangle:
                    square = CreateRectangle(size, hardness, alpha);
                    break;
                default:
                    throw new ArgumentException("Unknown brush face type: " + _type);
            }

            if (_width == _height)
            {
                return square;
            }

            // Faces are made square; any other shape is the square scaled to it.
            OpacityBitmap squareBitmap = new OpacityBitmap { Width = size, Height = size, Data = square };
            return GenericHelper.CreateBrush(squareBitmap, _width, _height, 255);
        }

        /// <summary>
        /// A square face whose edge falls off like the radial one, but by the larger of the
        /// horizontal and vertical distances from the centre instead of the round distance. The
        /// falloff ends half a pixel outside the outermost pixels, so a hard face fills the whole
        /// square.
        /// </summary>
        private static byte[] CreateRectangle(int size, float hardness, float alpha)
        {
            int radius = (size + 1) >> 1;
            byte[] table = GenericHelper.CreateBrushLookupTable(radius, hardness, 0, alpha);
            byte[] face = new byte[size * size];
            float center = (size - 1) * 0.5f;
            int last = table.Length - 1;

            int i = 0;
            for (int y = 0; y < size; y++)
            {
                float dy = Math.Abs(y - center);
                for (int x = 0; x < size; x++)
                {
                    float d = Math.Max(Math.Abs(x - center), dy);
                    int index = (int)(d * 4);
                    face[i++] = table[index > last ? last : index];
                }
            }
            return face;
        }

        /// <summary>
        /// Turns the coverage by angleDeg around the centre with bilinear sampling; the size stays
        /// the same, so corners that turn out of it are cut off.
        /// </summary>
        private static byte[] Rotate(byte[] source, int width, int height, float angleDeg)
        {
            byte[] result = new byte[width * height];
            double rad = angleDeg * Math.PI / 180.0;
            double cos = Math.Cos(rad);
            double sin = Math.Sin(rad);
            double cx = (width - 1) * 0.5;
            double cy = (height - 1) * 0.5;

            int i = 0;
            for (int y = 0; y < height; y++)
            {
                double dy = y - cy;
                for (int x = 0; x < width; x++)
                {
                    double dx = x - cx;
                    // Where this pixel comes from before the turn.
                    double sx = cos * dx + sin * dy + cx;
                    double sy = -sin * dx + cos * dy + cy;
                    result[i++] = Sample(source, width, height, sx, sy);
                }
            }
            return result;
        }

        private static byte Sample(byte[] source, int width, int height, double x, double y)
        {
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            double fx = x - x0;
            double fy = y - y0;

            double top = Lerp(At(source, width, height, x0, y0), At(source, width, height, x0 + 1, y0), fx);
            double bottom = Lerp(At(source, width, height, x0, y0 + 1), At(source, width, height, x0 + 1, y0 + 1), fx);
            return (byte)(Lerp(top, bottom, fy) + 0.5);
        }

        private static int At(byte[] source, int width, int height, int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return 0;
            }
            return source[y * width + x];
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
    }
}
