using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters;
using System.Windows.Media;
using FantasiaPhone;

namespace Fantasia.Brushes
{
	//Generic version based on Effect which doesn't need intermediary alpha mask - can operate directly on constant and work faster (hardware-accelerated);
	//doesn't have full quality brshe hardness because it's too costly to calculate brush texture independent from image location (hardness depends on source image).
	//Example of such brush is coloring brush- hardness is still useful.
	public abstract class EffectBrushDirect<T> : EffectBrush, IOpacityBrush, ISizeBrush, IFaceTypeBrush where T : SilverlightFilter, new()
	{
		/// <summary>
		/// Shared by all instances of a given T, along with _size; a brush that sets filter
		/// parameters changes them for the others of the same type.
		/// </summary>
		public static T Effect = default(T);

		PaintBrushFace _brushFace;
		SilverlightBitmap _originalBitmap;
		SilverlightBitmap _opacityBitmap;
		protected SilverlightBitmap _effectBitmap;

        private FantasiaPhone.BrushSettings _settings;
        
		protected Color _color;
		SilverlightBitmap _previewBitmapWithEffect;
		PaintBrushFace _previewBrushFace;

		static protected int _size = 30;

		double _lastOneOverZoom = 1;

		protected byte _opacity = 10;
		BrushFaceType _faceType = BrushFaceType.Rectangle;

		public override SilverlightFilter GetFilterIfAny()
		{
			return Effect;
		}

		public EffectBrushDirect()
		{
			//Notes:
			//Don't initialize stuff here because it will be overwritten later without notice - initialize at constructor of _actual_ brush

			this.SupportsReset = false; //Mark that we require an old image
			this.FillColor = 0xff888888; //Gray background to distinguish empty spaces

			if (Effect == null)
				Effect = new T(); //This is fine - static constructor will still be called later and override derived classes' settrings
		}

        /// <summary>
        /// Synchronized brush settings - opacity, size, face type, hardness, etc.
        /// </summary>
        public FantasiaPhone.BrushSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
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
				// Setting this to null makes the next draw run the filter on the current commit
				// surface again.
				_effectBitmap = null;
				_previewBitmapWithEffect = null;
				_previewBrushFace = null;
			}
		}

		public override void SetImage(ImageData image)
		{
			base.SetImage(image);

			// The effect bitmap is built from the image, so a new image makes it stale.
			_effectBitmap = null;
			_previewBitmapWithEffect = null;
		}

		public override void StartStroke(float x, float y)
		{
			base.StartStroke(x, y);

			CreateBrushAndEffectIfNeeded();
			// A start point is drawn as a stroke that begins and ends at the same spot.
			_image.DrawEffectNoInvalidate((int) x, (int) y, (int) x, (int) y, _brushFace, _originalBitmap, _opacityBitmap, _effectBitmap);
		}

		public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
		{
			CreateBrushAndEffectIfNeeded();
			_image.DrawEffectNoInvalidate((int) _prevX, (int) _prevY, (int) x, (int) y, _brushFace, _originalBitmap, _opacityBitmap, _effectBitmap);
		}

		public override void SignalZoomChanged(double newOneOverZoom)
		{
			if (_lastOneOverZoom == newOneOverZoom)
				return;

			_lastOneOverZoom = newOneOverZoom;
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

				_brushFace = BrushStore.CreateNewBrush(_faceType, size, size, false, _color, _opacity, (byte) (_opacity / 2), 0.2f, 0f, 0f); //We're a mix of simple opaque brush and opaque selection brush - use same hardness as selection brush
			}
			// Computed lazily from the commit surface as it is at that moment, so later strokes do
			// not change it until the color changes or the image is set again (new picture, undo, redo).
			if (_effectBitmap == null)
			{
				SetEffectParameters();
				_effectBitmap = ApplyEffect(_image.CommitSurface);
			}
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
				return EffectBrushDirect<T>._size;
			}
			set
			{
				// Static per T, so this also resizes other brushes of the same effect type. The face
				// is dropped even at an equal size, which another instance may have set already.
				EffectBrushDirect<T>._size = (int)value;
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

		protected override void PreviewStrokes()
		{
			if (_previewBrushFace == null)
			{
				_previewBrushFace = BrushStore.CreateNewBrush(_faceType, EffectBrushDirect<T>._size, EffectBrushDirect<T>._size, false, _color, _opacity, (byte)(_opacity / 2), 0.2f, 0f, 0f);
			}

			if (_previewBitmapWithEffect == null)
			{
				SetEffectParameters();
				// The preview's effect bitmap is cached apart from the stroke effect so previews
				// never touch the real image's effect.
				_previewBitmapWithEffect = (SilverlightBitmap)Effect.ApplyOnConstant(_surface, Globals.Bitmaps.EffectPreview, this.FillColor, null);
			}

			bool bNeedToStart = false;
			float[,] strokes = ProceduralBrush.FurballStrokes;
			int n = strokes.GetLength(0);
			int x = 0, y = 0;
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

						_image.DrawEffectNoInvalidate(x, y, x, y, _previewBrushFace, _surface, _opacityBitmap, _previewBitmapWithEffect);
						bNeedToStart = false;
					}
					else
					{
						int xend = (int)strokes[i, 0];
						int yend = (int)strokes[i, 1];
						xend += dx;
						yend += dy;

						_image.DrawEffectNoInvalidate(x, y, xend, yend, _previewBrushFace, _surface, _opacityBitmap, _previewBitmapWithEffect);

						x = xend;
						y = yend;
					}
				}
			}

			_image.Invalidate();
		}
	}
}
