using System.Windows.Media;
using FantasiaPhone;
using Fantasia.Imaging.Silverlight;

namespace Fantasia.Brushes
{
	/// <summary>
	/// Draws through an opacity mask made from the original picture, which restores it where it is
	/// painted.
	/// </summary>
	public class EraserBrush : ProceduralBrush, IOpacityBrush, ISizeBrush, IHardnessBrush
	{
		PaintBrushFace _brushFace;

		protected bool _brushCalculated;

		double _lastOneOverZoom = 1;

		static int _size = 40;
		byte _opacity = 50;
		float _hardness = 0.4f;

		public EraserBrush()
		{
			//Notes:
			//Don't initialize stuff here because it will be overwritten later without notice - initialize at constructor of _actual_ brush

			this.SupportsReset = false; //Mark that we require an old image
			this.FillColor = 0xff888888; //Gray background to distinguish empty spaces

			// int.MaxValue means no stroke length limit is applied.
			MaximumStrokeLengthSquared = int.MaxValue; //This brush is fast - no need to limit stroke length
		}

		public override Color Color
		{
			get;
			set;
		}

		public override void StartStroke(float x, float y)
		{
			base.StartStroke(x, y);

			CreateBrushIfNeeded();
			_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int)x, (int)y, (int)x, (int)y, _brushFace);
		}

		public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
		{
			CreateBrushIfNeeded();
			_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int) _prevX, (int) _prevY, (int) x, (int) y, _brushFace);
		}

		public override void SignalZoomChanged(double newOneOverZoom)
		{
			if (_lastOneOverZoom == newOneOverZoom)
				return;

			_lastOneOverZoom = newOneOverZoom;
			_brushFace = null;
		}

		void CreateBrushIfNeeded()
		{
			if (_brushFace == null)
			{
				//Use zoom so that brush size is consistent across zoom levels
                int size = (int)(_lastOneOverZoom * _size);
                if (size < 1) size = 1;
                if (size > Globals.MAX_BRUSH_SIZE) size = Globals.MAX_BRUSH_SIZE;

				// Always radial, with hardness scaled from 0..1 to a byte; 0.4 gives 102. Only the
				// color changes with the current color; it is not part of the cache key.
				_brushFace = BrushStore.CreateNewBrush(BrushFaceType.Radial, size, size, false, Globals.CurrentColor.Color, _opacity, (byte)(255 * _hardness), 0.2f, 0f, 0f);
			}
			if (!_brushCalculated)
			{
				RecalcBrush(_image);
			}
		}

		public override void EndStroke(float x, float y)
		{
			base.EndStroke(x, y);
			CreateBrushIfNeeded();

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
			}
		}

		public float Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = (int)value;
				_brushFace = null;
			}
		}

		public float Hardness
		{
			get
			{
				return _hardness;
			}
			set
			{
				// No equality check here, unlike Opacity, so every assignment rebuilds
				// the face.
				_hardness = value;
				_brushFace = null;
			}
		}

		public override void SetImage(ImageData image)
		{
			base.SetImage(image);

			// The mask comes from this image's EraserOriginal, so a new image forces it to be
			// loaded again.
			_brushCalculated = false;
		}

		private void RecalcBrush(ImageData image)
		{
			SetImage(image);
			// Passes itself as the callback, so the mask can be rebuilt from the image when it
			// changes.
			_image.SetOpacityMaskPaintingMode(_image.EraserOriginal.Pixels, 0, null, this.RecalcBrush, true);
			_brushCalculated = true;
		}
	}
}
