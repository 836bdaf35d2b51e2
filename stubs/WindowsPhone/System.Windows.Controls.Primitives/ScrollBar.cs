// Stand-in for the phone platform: System.Windows.Controls.Primitives.ScrollBar; a finger on it sets the value from its position.
namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// Vertical unless set. Like a Slider, a press sets Value from the position along the bar (left or bottom is Minimum)
	/// and moves keep doing so until the release.
	/// </summary>
	public sealed class ScrollBar : RangeBase
	{
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBar), new PropertyMetadata(Orientation.Vertical));

		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		internal override Orientation DragOrientation
		{
			get { return Orientation; }
		}

		internal override bool IsDraggable
		{
			get { return true; }
		}
	}
}
