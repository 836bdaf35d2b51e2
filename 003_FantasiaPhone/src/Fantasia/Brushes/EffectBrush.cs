using System.Windows.Media;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters;
using FantasiaPhone;

namespace Fantasia.Brushes
{
	//Abstract brush drawing alpha mask from effect- other params are filled by child classes
	public abstract class EffectBrush : ProceduralBrush
	{
		protected EffectBrush()
		{
		}

		protected abstract void SetEffectParameters();
		protected abstract SilverlightBitmap ApplyEffect(SilverlightBitmap bitmap);
	}

	/// <summary>
	/// The static Effect and _size are shared by all instances of a given T, so brushes with the
	/// same filter type also share size and filter parameters.
	/// </summary>
	public abstract class EffectBrush<T> : EffectBrush, IOpacityBrush, ISizeBrush, IFaceTypeBrush where T : SilverlightFilter, new()
	{
		public static T Effect = default(T);

		PaintBrushFace _brushFace;
		protected bool _effectBitmapCalculated;
		protected Color _color;
		SilverlightBitmap _previewBitmapWithEffect;
		PaintBrushFace _previewBrushFace;
		
		protected static int _size = 30;

        private FantasiaPhone.BrushSettings _settings;

		double _lastOneOverZoom = 1;

		protected byte _opacity = 10;
		BrushFaceType _faceType = BrushFaceType.Rectangle;

		public override SilverlightFilter GetFilterIfAny()
		{
			return Effect;
		}

		public EffectBrush()
		{
			//Notes:
			//Don't initialize stuff here because it will be overwritten later without notice - initialize at constructor of _actual_ brush

			this.SupportsReset = false; //Mark that we require an old image
			// A FillColor other than 0 or 1 makes Preview fill the bitmap with it.
			this.FillColor = 0xff888888; //Gray background to distinguish empty spaces

			if (Effect == null)
				Effect = new T(); //This is fine - static constructor will still be called later and override derived classes' settrings
		}

		public override Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				// A new color makes the effect mask and the previews stale, so they are rebuilt
				// when next used.
				_effectBitmapCalculated = false;
				_previewBitmapWithEffect = null;
				_previewBrushFace = null;
			}
		}

		public override void SetImage(ImageData image)
		{
			base.SetImage(image);

			// The effect mask depends on the image, so a new image forces it to be computed again.
			_effectBitmapCalculated = false;
			_previewBitmapWithEffect = null;
		}

		public override void StartStroke(float x, float y)
		{
			base.StartStroke(x, y);

			CreateBrushAndEffectIfNeeded();
			_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int) x, (int) y, (int) x, (int) y, _brushFace);
		}

		public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
		{
			CreateBrushAndEffectIfNeeded();
			_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int) _prevX, (int) _prevY, (int) x, (int) y, _brushFace);
		}

		public override void SignalZoomChanged(double newOneOverZoom)
		{
			if (_lastOneOverZoom == newOneOverZoom)
				return;

			_lastOneOverZoom = newOneOverZoom;
			// The face size depends on zoom; dropping it here makes the next draw rebuild it at
			// the new scale.
			_brushFace = null;
		}

		void CreateBrushAndEffectIfNeeded()
		{
			if (_brushFace == null)
			{
				//Use zoom so that brush size is consistent across zoom levels
                int size = (int)(_lastOneOverZoom * _size);
                if (size < 1) size = 1;
                if (size > Globals.MAX_BRUSH_SIZE) size = Globals.MAX_BRUSH_SIZE;

				// Hardness is half the opacity, e.g. opacity 10 gives hardness 5.
				_brushFace = BrushStore.CreateNewBrush(_faceType, size, size, false, _color, _opacity, (byte) (_opacity / 2), 0.2f, 0f, 0f); //We're a mix of simple opaque brush and opaque selection brush - use same hardness as selection brush
			}
			if (!_effectBitmapCalculated)
			{
				SetEffectParameters();
				RecalcBrush(_image);
			}
		}
		private void RecalcBrush(ImageData image)
		{
			// Also runs as the callback passed to SetOpacityMaskPaintingMode, so the mask can be
			// rebuilt from the current image when it changes.
			SetImage(image);
			var ret = ApplyEffect(_image.CommitSurface);
			_image.SetOpacityMaskPaintingMode(ret.Pixels, 0, null, this.RecalcBrush, true);

			_effectBitmapCalculated = true;
		}

		public override void EndStroke(float x, float y)
		{
			base.EndStroke(x, y);
			CreateBrushAndEffectIfNeeded();

			//This is required to avoid rendering the brush only from one side - like brush hanged down from marks of previous strokes
			_brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
		}

		public byte Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				if (_opacity == value)
					return;
				_opacity = value;
				_brushFace = null;
				_previewBrushFace = null;
			}
		}

		public float Size
		{
			get
			{
				return EffectBrush<T>._size;
			}
			set
			{
				// Static size: changing it here changes it for every brush of this T. The face is
				// dropped even at an equal size, which another instance may have set already.
				EffectBrush<T>._size = (int)value;
				_brushFace = null;
				_previewBrushFace = null;
			}
		}

		public BrushFaceType FaceType
		{
			get
			{
				return _faceType;
			}
			set
			{
				if (_faceType == value)
					return;
				_faceType = value;
				_brushFace = null;
				_previewBrushFace = null;
			}
		}

		public override void Preview(SilverlightBitmap bitmap)
		{
			if (_previewBitmapWithEffect == null)
			{
				SetEffectParameters();
				// The effect is applied to a constant preview bitmap, using FillColor as the
				// background, and cached until color or image changes.
				_previewBitmapWithEffect = (SilverlightBitmap)Effect.ApplyOnConstant(_surface, Globals.Bitmaps.EffectPreview, this.FillColor, null);
			}

			base.Preview(bitmap, true, _previewBitmapWithEffect.Pixels, 0, null);
		}

		protected override void PreviewStrokes()
		{
			if (_previewBrushFace == null)
			{
				// Preview uses the size without zoom, since the sample has a fixed scale.
				_previewBrushFace = BrushStore.CreateNewBrush(_faceType, EffectBrush<T>._size, EffectBrush<T>._size, false, _color, _opacity, (byte)(_opacity / 2), 0.2f, 0f, 0f);
			}

			bool bNeedToStart = false;
			float[,] strokes = FurballStrokes;
			int n = strokes.GetLength(0);
			int x = 0, y = 0;
			// Only FurballStrokes is drawn here; row 0 holds the offset, and -1 rows start a new
			// stroke with a single dot.
			int dx = (int)strokes[0, 0], dy = (int)strokes[0, 1];

			for (int i = 1; i < n; i++)
			{
				if (strokes[i, 0] == -1)
				{
					bNeedToStart = true;
				}
				else
				{
					if (bNeedToStart)
					{
						x = (int)strokes[i, 0];
						y = (int)strokes[i, 1];
						x += dx;
						y += dy;

						_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque(x, y, x, y, _previewBrushFace);
						bNeedToStart = false;
					}
					else
					{
						int xend = (int)strokes[i, 0];
						int yend = (int)strokes[i, 1];
						xend += dx;
						yend += dy;

						_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque(x, y, xend, yend, _previewBrushFace);

						x = xend;
						y = yend;
					}
				}
			}

			// Drawing calls do not invalidate, so one invalidate is done at the end.
			_image.Invalidate();
		}

        /// <summary>
        /// Synchronized brush settings - opacity, size, face type, hardness, etc.
        /// </summary>
        public FantasiaPhone.BrushSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
	}
}
