/*
 * Paints onto or erases from the image's opacity layer with a radial brush face, drawing each drag
 * as a segment from the previous image pixel to the new one. CreateBrushIfNeeded builds the brush
 * face lazily, and it is set to null whenever size, opacity, hardness or zoom changes, so the next
 * stroke rebuilds it. Size, opacity and hardness are static, so every instance shares them.
 */
using System.Windows;

using System.Windows.Media;
using Adorners;
using Fantasia.Imaging.Silverlight;
using Fantasia.Brushes;
using FantasiaPhone;


namespace Fantasia.Tools
{
	public class OpacityLayerTool : Tool, ISizeBrush, IOpacityBrush
	{
		public bool IsAddingToSelection = true;

		private PaintBrushFace _brushFace;
		private static int _size = 200;
		private static byte _opacity = 255;
		private static byte _hardness = 0;

		private double _lastOneOverZoom = 1.0;

		private int _oldX;
		private int _oldY;

		/// <summary>
		/// Only drops the brush face; the next stroke rebuilds it at the new zoom.
		/// </summary>
		public void UpdateBrushesForScaleChangeIfNeeded()
		{			
			double oneOverZoom = _cursor.OneOverZoom;
			if (_lastOneOverZoom == oneOverZoom)
				return;
			
			_lastOneOverZoom = oneOverZoom;
			_brushFace = null;
		}

		private void CreateBrushIfNeeded()
		{
			if (_brushFace == null)
			{
				// The brush is sized in image pixels: size 200 at oneOverZoom 0.5 gives 100, and
				// at 4 it gives 800, which is clamped to Globals.MAX_BRUSH_SIZE.
				int size = (int)(_cursor.OneOverZoom * _size);
				
				if (size < 1) size = 1;
				if (size > Globals.MAX_BRUSH_SIZE) size = Globals.MAX_BRUSH_SIZE;
				
				_brushFace = BrushStore.GetSelectionBrush(BrushFaceType.Radial, size, size, false, _opacity, _hardness, 0.2F, 0);
			}
		}

		protected override CursorType CursorWhenSelected
		{
			get { return CursorType.MoldTool; }
		}

		public override void Selected(ICursor cursor)
		{
			base.Selected(cursor);
		}

		/// <summary>
		/// The cursor uses the unscaled _size, while the brush face is scaled by oneOverZoom.
		/// </summary>
		private void UpdateCursorSize()
		{
			_cursor.SetSize(_size, _size);
		}

		public float Size
		{
			get { return _size; }
			set 
			{
				// The float is truncated, so 12.7 stores 12, and a value equal to the current one
				// keeps the cached brush face.
				if (_size == (int)value) return;
				_size = (int)value;
				_brushFace = null;				
			}
		}

		public byte Opacity
		{
			get { return _opacity; }
			set 
			{
				if (_opacity == value) return;
				_opacity = value;
				_brushFace = null;							
			}
		}

		public byte Hardness
		{
			get { return _hardness; }
			set 
			{
				if (_hardness == value) return;
				_hardness = value;
				_brushFace = null;				
			}
		}


		public override void MouseEnter(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseEnter(posRelativeToFrame, posRelativeToImage);
			UpdateCursorSize();

			// Re-anchors the segment start when the pointer returns with the button held, so the
			// next move starts from the re-entry point.
			if (_isMouseDown)
			{
				float oneOverZoom = _cursor.OneOverZoom;
				_oldX = (int)(((float)posRelativeToImage.X) * oneOverZoom);
				_oldY = (int)(((float)posRelativeToImage.Y) * oneOverZoom);
			}
		}

		public override void MouseLeftButtonDown(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseLeftButtonDown(posRelativeToFrame, posRelativeToImage);

			float oneOverZoom = _cursor.OneOverZoom;
			int x = (int)(((float)posRelativeToImage.X) * oneOverZoom);
			int y = (int)(((float)posRelativeToImage.Y) * oneOverZoom);
			
			CreateBrushIfNeeded();

			// A zero-length segment stamps a single dab at the press point.
			DrawSelectionMask(x, y, x, y, _brushFace, IsAddingToSelection);
			_image.InvalidateIfTime();			
			
			_oldX = x;
			_oldY = y;
		}

		public override void MouseMove(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseMove(posRelativeToFrame, posRelativeToImage);

			if (!_isMouseDown)							
				return;					
			
			float oneOverZoom = _cursor.OneOverZoom;
			int x = (int)(((float)posRelativeToImage.X) * oneOverZoom);
			int y = (int)(((float)posRelativeToImage.Y) * oneOverZoom);
			
			CreateBrushIfNeeded();
			
			DrawSelectionMask(_oldX, _oldY, x, y, _brushFace, IsAddingToSelection);
			_image.InvalidateIfTime();

			_oldX = x;
			_oldY = y;
		}

		public override void MouseLeftButtonUp(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseLeftButtonUp(posRelativeToFrame, posRelativeToImage);
			if (_brushFace != null)
				_brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
			
			// The stroke end calls Invalidate rather than InvalidateIfTime, so the final state is
			// redrawn whatever the per-move calls did.
			_image.Invalidate();
		}

		private void DrawSelectionMask(int fromX, int fromY, int toX, int toY, PaintBrushFace brush, bool isAddingToSelection)
		{
			// IsAddingToSelection picks the blend-up draw or the blend-down erase.
			if (isAddingToSelection)
				_image.DrawBrushOnOpacityLayerBlendUpNoInvalidateTransparency(fromX, fromY, toX, toY, brush);
			else
				_image.EraseBrushOnOpacityLayerBlendDownNoInvalidateTransparency(fromX, fromY, toX, toY, brush);
		}
	}
}
