// Stand-in for the phone platform: System.Windows.Controls.Slider; a finger on it sets the value from its position.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
	/// <summary>
	/// Minimum 0 and Maximum 10 unless set. A press captures the mouse and sets Value from the position along the slider's
	/// actual length (left or bottom is Minimum); moves and the release keep doing so.
	/// </summary>
	public class Slider : RangeBase
	{
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Slider), new PropertyMetadata(Orientation.Horizontal));

		public Slider()
		{
			Maximum = 10.0;
		}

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
