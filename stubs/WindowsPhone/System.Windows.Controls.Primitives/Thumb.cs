// Stand-in for the phone platform: System.Windows.Controls.Primitives.Thumb, which turns a press-move-release into a drag.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// The press is marked handled (parents do not see it) and the mouse is captured for the drag. The release is not
	/// marked handled, so MouseLeftButtonUp handlers on the thumb still run after DragCompleted. Changes are measured in
	/// the coordinates of the thumb's parent: DragDelta gives the movement since the last event, DragCompleted the total.
	/// </summary>
	public sealed class Thumb : Control
	{
		private bool _isDragging;
		private Point _lastRootPosition;
		private double _totalX;
		private double _totalY;

		public event DragStartedEventHandler DragStarted;

		public event DragDeltaEventHandler DragDelta;

		public event DragCompletedEventHandler DragCompleted;

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (_isDragging)
			{
				return;
			}
			e.Handled = true;
			_isDragging = true;
			_lastRootPosition = e.GetPosition(null);
			_totalX = 0;
			_totalY = 0;
			CaptureMouse();
			Point position = e.GetPosition(this);
			DragStarted?.Invoke(this, new DragStartedEventArgs(position.X, position.Y) { OriginalSource = this });
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_isDragging)
			{
				MoveTo(e.GetPosition(null));
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (_isDragging)
			{
				MoveTo(e.GetPosition(null));
				EndDrag(false);
			}
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			if (_isDragging)
			{
				EndDrag(true);
			}
		}

		private void MoveTo(Point rootPosition)
		{
			Point from = UIElement.FromRoot(_lastRootPosition, ParentElement);
			Point to = UIElement.FromRoot(rootPosition, ParentElement);
			_lastRootPosition = rootPosition;
			double changeX = to.X - from.X;
			double changeY = to.Y - from.Y;
			if (changeX == 0 && changeY == 0)
			{
				return;
			}
			_totalX += changeX;
			_totalY += changeY;
			DragDelta?.Invoke(this, new DragDeltaEventArgs(changeX, changeY) { OriginalSource = this });
		}

		private void EndDrag(bool canceled)
		{
			_isDragging = false;
			ReleaseMouseCapture();
			DragCompleted?.Invoke(this, new DragCompletedEventArgs(_totalX, _totalY, canceled) { OriginalSource = this });
		}
	}
}
