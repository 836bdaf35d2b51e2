/*
 * Paints two overlapping clouds of 1500 particles each, placed at the touch point. Each particle
 * is built over a per-pixel noise buffer and a Perlin noise generator, and the two generators' z
 * start values differ by 3. Init builds the buffers, generators and both ParticleSystems sized to
 * the target surface. StartStroke, Update and UpdatePreview rerun it whenever the buffers are
 * missing or the surface size has changed. Stroke calls only move the emitters, and Update does
 * the drawing. The colour, speed and z start setters first forward to an optional linked brush,
 * then update this instance and whichever of the settings panel, particle systems and noise state
 * already exist.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Particles;
using Fantasia.Imaging.Silverlight.Utilities;
using FantasiaPhone;

namespace Fantasia.Brushes
{
    public class FairyLightsBrush : ProceduralBrush, ICustomSettingsBrush, IColorBrush
    {
        #region Private Variables

        /// <summary>
        /// Preview frames cycle through 1 to FRAME_COUNT-1, which places the emitters at 1/4, 2/4
        /// and 3/4 of the preview width.
        /// </summary>
        private const int FRAME_COUNT = 4;
        /// <summary>
        /// One int per surface pixel (length width*height), shared by every particle of its system;
        /// Init and the ZStart setter fill it with -1.
        /// </summary>
        private int[] _noise1;
        private int[] _noise2;

        /// <summary>
        /// Null until Init runs, which is why the setters check them before touching them.
        /// </summary>
        private ParticleSystem _gen1;
        private ParticleSystem _gen2;

        /// <summary>
        /// Seeded with _zStart and _zStart + 3; the ZStart setter keeps that offset.
        /// </summary>
        private PerlinNoiseGenerator _noiseGen1;
        private PerlinNoiseGenerator _noiseGen2;

        private FairyLightsSettings _settings;
        private ColorSelectedHandler _colorSelected;
        /// <summary>
        /// Set through SetLinkedBrush; each forwarding setter pushes its value here before changing
        /// this instance.
        /// </summary>
        private FairyLightsBrush _linkedBrush;

        private int _width;
        private int _height;
        /// <summary>
        /// Quarter of the preview width, recomputed when UpdatePreview reinitialises.
        /// </summary>
        private int _quarterWidth;

        private int _frame;
        private Color _color = Color.FromArgb(255, 25, 87, 100);
        private Color _secondaryColor = Color.FromArgb(255, 254, 100, 100);
        /// <summary>
        /// Values handed to Init; once Init has run, the speed ratios are read back from the
        /// particle systems instead.
        /// </summary>
        private float _zStart = 10f;
        private float _primarySpeedRatio = 8500f;
        private float _secondarySpeedRatio = 2000f;

        #endregion Private Variables

        public FairyLightsBrush()
        {
            SupportsReset = false;
            MaximumStrokeLengthSquared = Int32.MaxValue;
        }

        #region Properties

        /// <summary>
        /// Forwards to the linked brush, stores the colour, mirrors it into the settings panel if
        /// one was created, and turns it into primary particle colours once _gen1 exists.
        /// </summary>
        public override Color Color
        {
            get { return _color; }
            set
            {
                if (_linkedBrush != null)
                {
                    _linkedBrush.Color = value;
                }
                _color = value;
                if (_settings != null)
                {
                    _settings.PrimaryColor = value;
                }
                if (_gen1 != null)
                {
                    ComputeGen1Colors(value);
                }
            }
        }

        /// <summary>
        /// Same flow as Color, applied to the secondary system.
        /// </summary>
        public Color SecondaryColor
        {
            get { return _secondaryColor; }
            set
            {
                if (_linkedBrush != null)
                {
                    _linkedBrush.SecondaryColor = value;
                }
                _secondaryColor = value;
                if (_settings != null)
                {
                    _settings.SecondaryColor = value;
                }
                if (_gen2 != null)
                {
                    ComputeGen2Colors(value);
                }
            }
        }

        /// <summary>
        /// Builds the primary system's start and end colours. A colour whose red byte differs from
        /// its green or blue byte (anything not grey) first goes through DeriveColor with -0.12 as
        /// the last argument; greys skip that step. The end colour is derived again, then its alpha
        /// byte is replaced with 0x4F (79 of 255) and its RGB is kept.
        /// </summary>
        private void ComputeGen1Colors(Color value)
        {
            var intColor = (uint)ColorHelper.IntFromColor(value);
            if ((((intColor >> 16) & 0xFF) != ((intColor >> 8) & 0xFF)) || 
                (((intColor >> 16) & 0xFF) != (intColor & 0xFF)))
            {
                value = ColorHelper.DeriveColor(value, 0f, 0f, -0.12f);
            }
            _gen1.StartColor = (uint)ColorHelper.IntFromColor(value);
            _gen1.EndColor = (uint)ColorHelper.IntFromColor(ColorHelper.DeriveColor(value, -22f, 0.02f, 0f));
            _gen1.EndColor = (_gen1.EndColor & 0xFFFFFF) | 0x4F000000;
        }

        /// <summary>
        /// Mirror of ComputeGen1Colors for the secondary system, using different DeriveColor
        /// offsets for the end colour.
        /// </summary>
        private void ComputeGen2Colors(Color value)
        {
            var intColor = (uint)ColorHelper.IntFromColor(value);
            if ((((intColor >> 16) & 0xFF) != ((intColor >> 8) & 0xFF)) ||
                (((intColor >> 16) & 0xFF) != (intColor & 0xFF)))
            {
                value = ColorHelper.DeriveColor(value, 0f, 0f, -0.12f);
            }
            _gen2.StartColor = (uint)ColorHelper.IntFromColor(value);
            _gen2.EndColor = (uint)ColorHelper.IntFromColor(ColorHelper.DeriveColor(value, -23f, -0.07f, -0.06f));
            _gen2.EndColor = (_gen2.EndColor & 0xFFFFFF) | 0x4F000000;
        }

        public void SetColorChangedCallback(ColorSelectedHandler colorSelectedCallback)
        {
            _colorSelected = colorSelectedCallback;
        }

        /// <summary>
        /// Null unlinks; any other object is cast, so a value that is not a FairyLightsBrush throws
        /// InvalidCastException.
        /// </summary>
        public void SetLinkedBrush(object linkedBrush)
        {
            if (linkedBrush == null)
            {
                _linkedBrush = null;
                return;
            }
            _linkedBrush = (FairyLightsBrush) linkedBrush;
        }

        /// <summary>
        /// Reports the primary colour with a null sender; does nothing when no callback was set.
        /// </summary>
        public void InvokeColorChangedCallback()
        {
            if (_colorSelected != null)
            {
                _colorSelected(null, _color);
            }
        }

        public float PrimarySpeedRatio
        {
            get
            {
                if (_gen1 != null)
                {
                    return _gen1.SpeedRatio;
                }
                // Before Init: the speed Init passes to the primary ParticleSystem.
                return _primarySpeedRatio;
            }
            set
            {
                if (_linkedBrush != null)
                {
                    _linkedBrush.PrimarySpeedRatio = value;
                }
                _primarySpeedRatio = value;
                if (_gen1 != null)
                {
                    _gen1.SpeedRatio = value;
                }
            }
        }

        public float SecondarySpeedRatio
        {
            get
            {
                if (_gen2 != null)
                {
                    return _gen2.SpeedRatio;
                }
                // Before Init: the speed Init passes to the secondary ParticleSystem.
                return _secondarySpeedRatio;
            }
            set
            {
                if (_linkedBrush != null)
                {
                    _linkedBrush.SecondarySpeedRatio = value;
                }
                _secondarySpeedRatio = value;
                if (_gen2 != null)
                {
                    _gen2.SpeedRatio = value;
                }
            }
        }

        public float ZStart
        {
            get { return _zStart; }
            set
            {
                // The linked brush is updated before the equality check, so it gets the value even
                // when this brush already holds it.
                if (_linkedBrush != null)
                {
                    _linkedBrush.ZStart = value;
                }
                if (_zStart == value)
                {
                    return;
                }
                _zStart = value;
                // Refilling both buffers with -1 returns them to the state a fresh Init leaves
                // them in.
                if (_noise1 != null)
                {
                    int len = _noise1.Length;
                    for (int i = 0; i < len; i++)
                    {
                        _noise1[i] = -1;
                        _noise2[i] = -1;
                    }
                }
                // Before Init there are no generators, and Init will read the new _zStart itself.
                if (_noiseGen1 == null)
                {
                    return;
                }
                _noiseGen1.SetZStart(_zStart);
                // Keeps the +3 offset Init gives the secondary generator.
                _noiseGen2.SetZStart(_zStart + 3f);
            }
        }

        #endregion Properties

        #region Overrides

        public override void StartStroke(float x, float y)
        {
            base.StartStroke(x, y);
            // Builds or rebuilds everything when no buffers exist yet or the canvas size changed,
            // because the buffers are sized to width*height.
            if(_noise1 == null || _surface.Width != _width || _surface.Height != _height)
            {
                Init(_surface);
            }
            // Both emitters start at the touch point, truncated to whole pixels.
            _gen1.PosX = (int)x;
            _gen1.PosY = (int)y;

            _gen2.PosX = (int)x;
            _gen2.PosY = (int)y;

            // RefreshParticles stays true while the finger is down and is cleared again in
            // EndStroke.
            _gen1.RefreshParticles = true;
            _gen2.RefreshParticles = true;

            _gen1.StartParticles();
            _gen2.StartParticles();
        }

        /// <summary>
        /// Only moves the emitters, since particles are advanced and drawn in Update; this relies
        /// on StartStroke having already run Init.
        /// </summary>
        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            _gen1.PosX = (int) x;
            _gen1.PosY = (int) y;

            _gen2.PosX = (int) x;
            _gen2.PosY = (int) y;
        }

        public override void EndStroke(float x, float y)
        {
            base.EndStroke(x, y);

            _gen1.RefreshParticles = false;
            _gen2.RefreshParticles = false;
        }

        private void Init(SilverlightBitmap surface)
        {
            _width = surface.Width;
            _height = surface.Height;
            // Example: a 480x800 surface gives size 384000, so each buffer holds 384000 ints.
            int size = _width * _height;
            _noise1 = new int[size];

            for (int i = 0; i < size; i++)
            {
                _noise1[i] = -1;
            }

            _noiseGen1 = new PerlinNoiseGenerator(1.2f, 0.02f, 0.9f, 3, _zStart);
            
            _noise2 = new int[size];
            for (int i = 0; i < size; i++)
            {
                _noise2[i] = -1;
            }
            _noiseGen2 = new PerlinNoiseGenerator(1.2f, 0.0125f, 0.9f, 3, _zStart + 3);

            // All particles of one system share the same buffer and generator.
            const int numParticles = 1500;
            NoiseParticle[] particles = new NoiseParticle[numParticles];

            for (int i = 0; i < numParticles; i++)
            {
                particles[i] = new NoiseParticle(_noise1, _width,  _height, _noiseGen1, 0);
            }
            _gen1 = new ParticleSystem(particles, _primarySpeedRatio);

            // Colours can only be computed once _gen1 exists, which is why the Color setter skips
            // this step before Init.
            ComputeGen1Colors(_color);

            particles = new NoiseParticle[numParticles];

            for (int i = 0; i < numParticles; i++)
            {
                particles[i] = new NoiseParticle(_noise2, _width, _height, _noiseGen2, 0);
            }

            _gen2 = new ParticleSystem(particles, _secondarySpeedRatio);

            ComputeGen2Colors(_secondaryColor);
        }

        public override void Update(float timeMsec)
        {

            // Nothing is drawn until the base class has a surface.
            if (_surface == null)
            {
                return;
            }
            if (_noise1 == null || _surface.Width != _width || _surface.Height != _height)
            {
                Init(_surface);
            }
            // Scales frame time down tenfold; a 33 ms frame gives delta 3.3.
            float delta = timeMsec * 0.1f;

            var deadParticlesGen1 = _gen1.UpdateAndRender(_surface.Pixels, _surface.Width, _surface.Height, delta);
            var deadParticlesGen2 = _gen2.UpdateAndRender(_surface.Pixels, _surface.Width, _surface.Height, delta);

            // The bitmap is invalidated only when either UpdateAndRender call returns true.
            if (deadParticlesGen1 || deadParticlesGen2)
            {
                _surface.Bitmap.Invalidate();
            }
        }

        public override void UpdatePreview(SilverlightBitmap previewSurface, float timeMsec)
        {
            float delta = timeMsec * 0.1f;
            // The preview shares the particle systems with the main canvas, so a preview surface
            // of a different size rebuilds them, and the next canvas Update rebuilds them again.
            if(_noise1 == null || previewSurface.Width != _width || previewSurface.Height != _height)
            {
                Init(previewSurface);
                _gen1.PosX = previewSurface.Width / 2;
                _gen1.PosY = previewSurface.Height / 2;
                _gen2.PosX = previewSurface.Width / 2;
                _gen2.PosY = previewSurface.Height / 2;
                _gen1.RefreshParticles = true;
                _gen2.RefreshParticles = true;
                _gen1.StartParticles();
                _gen2.StartParticles();
                _quarterWidth = previewSurface.Width/4;
                _frame = 1;
            }

            // After reinitialising, _frame is 1, so successive calls give frames 2, 3, 1, 2 and so
            // on; with a 200 px preview the emitters jump between x = 100, 150 and 50.
            _frame++;
            if (_frame >= FRAME_COUNT)
            {
                _frame = 1;
            }
            _gen1.PosX = _quarterWidth * _frame;
            _gen2.PosX = _quarterWidth * _frame;
            _gen1.UpdateAndRender(previewSurface.Pixels, previewSurface.Width, previewSurface.Height, delta);
            _gen2.UpdateAndRender(previewSurface.Pixels, previewSurface.Width, previewSurface.Height, delta);

            // Fading the whole preview every frame lets older particle marks darken away.
            Dim(previewSurface.Pixels);
            previewSurface.Bitmap.Invalidate();
        }

        /// <summary>
        /// Multiplies each channel by 240/256 (0.9375) and forces alpha to 255. For example, a
        /// channel of 200 becomes 48000 &gt;&gt; 8 = 187, and repeated calls approach black.
        /// </summary>
        private void Dim(int[] pixels)
        {
            int length = pixels.Length;
            for (int i = 0; i < length; i++)
            {
                int col = pixels[i];
                int r = (col >> 16) & 0xFF;
                int g = (col >> 8) & 0xFF;
                int b = (col) & 0xFF;
                r = (r*240) >> 8;
                g = (g*240) >> 8;
                b = (b*240) >> 8;
                pixels[i] = (unchecked((int)0xFF000000)) | r << 16 | g << 8 | b;
            }
        }

        public override void Selected()
        {
            // SetToInitialState is empty in this brush, so selection changes nothing here.
            SetToInitialState();
        }

        public override void SetToInitialState()
        {
        }

        /// <summary>
        /// Created on first access and seeded with both colours; later colour changes reach it
        /// through the setters.
        /// </summary>
        public FrameworkElement UserInterface
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new FairyLightsSettings(this);
                    _settings.PrimaryColor = _color;
                    _settings.SecondaryColor = _secondaryColor;
                }
                return _settings;
            }
        }

        protected override void PreviewStrokes()
        {
        }

        #endregion Overrides
    }
}
