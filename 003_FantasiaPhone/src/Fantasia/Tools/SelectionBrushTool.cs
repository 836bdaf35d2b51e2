/*
 * Draws onto the image's selection opacity mask with a fixed 20-pixel radial brush. It converts
 * pointer positions to image pixels by dividing by the zoom and joins each drag position to the
 * previous one.
 */
using System.Windows;
using Adorners;
using Fantasia.Brushes;

namespace Fantasia.Tools
{
	public class SelectionBrushTool : Tool
	{
		/// <summary>
		/// Static fields are initialized before instance fields, so this brush is built with _size
		/// already 20.
		/// </summary>
		private PaintBrushFace _currentBrush = BrushStore.GetSelectionBrush(BrushFaceType.Radial, _size, _size, false, 255, 0, 0.2F, 0);
		public bool IsAddingToSelection = true;

		private static int _size = 20;
		private Point _oldPos = new Point(-1, -1);

		protected override CursorType CursorWhenSelected
		{
			get { return CursorType.MoldTool; }
		}

		public override void Selected(ICursor cursor)
		{
			base.Selected(cursor);
		}

		private void UpdateCursorSize()
		{
			_cursor.SetSize(_size, _size);
		}

		public override void MouseEnter(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseEnter(posRelativeToFrame, posRelativeToImage);
			UpdateCursorSize();

			if (_isMouseDown)
			{				
				// Re-anchors the segment start when the pointer returns with the button held.
				_oldPos = new Point(posRelativeToImage.X / _cursor.Zoom, posRelativeToImage.Y / _cursor.Zoom);
			}
		}

		public override void MouseLeftButtonDown(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseLeftButtonDown(posRelativeToFrame, posRelativeToImage);
			Point newPos = new Point(posRelativeToImage.X / _cursor.Zoom, posRelativeToImage.Y / _cursor.Zoom);

			// Equal start and end points stamp one dab; IsAddingToSelection is passed through to
			// the mask call.
			_image.DrawBrushOnSelectionOpacityMask((int)newPos.X, (int)newPos.Y, (int)newPos.X, (int)newPos.Y, _currentBrush, IsAddingToSelection);
			_oldPos = newPos;
		}

		public override void MouseMove(Point posRelativeToFrame, Point posRelativeToImage)
		{
			base.MouseMove(posRelativeToFrame, posRelativeToImage);

			if (_isMouseDown)
			{
				Point newPos = new Point(posRelativeToImage.X / _cursor.Zoom, posRelativeToImage.Y / _cursor.Zoom);

				_image.DrawBrushOnSelectionOpacityMask((int)_oldPos.X, (int)_oldPos.Y, (int)newPos.X, (int)newPos.Y, _currentBrush, IsAddingToSelection);

				_oldPos = newPos;
			}
		}
	}
}
