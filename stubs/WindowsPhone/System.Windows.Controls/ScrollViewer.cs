// Stand-in for the phone platform: System.Windows.Controls.ScrollViewer, offsets that shift its content (nothing is drawn).
using System.Windows.Input;

namespace System.Windows.Controls
{
	/// <summary>
	/// The viewport is the viewer's actual size; the extent is the size the content asks for when measured without a
	/// limit in the directions that scroll (a direction whose scroll bar is Disabled does not scroll). The offsets are kept
	/// between 0 and the scrollable size and move the content's position by minus the offset. A finger moved on the
	/// content scrolls it: ManipulationDelta reaching the viewer moves the offsets against the finger.
	/// </summary>
	public class ScrollViewer : ContentControl
	{
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));

		private double _horizontalOffset;
		private double _verticalOffset;

		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
			set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
		}

		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
			set { SetValue(VerticalScrollBarVisibilityProperty, value); }
		}

		public double HorizontalOffset
		{
			get { return _horizontalOffset; }
		}

		public double VerticalOffset
		{
			get { return _verticalOffset; }
		}

		public double ViewportWidth
		{
			// The viewport here is the whole ActualWidth (and ActualHeight below), unlike the
			// phone's ScrollViewer, where the viewport is only the area inside the template's
			// border and padding.
			get { return ActualWidth; }
		}

		public double ViewportHeight
		{
			get { return ActualHeight; }
		}

		internal double ExtentWidth
		{
			get { return MeasureExtent().Width; }
		}

		internal double ExtentHeight
		{
			get { return MeasureExtent().Height; }
		}

		internal double ScrollableWidth
		{
			get { return Math.Max(0, ExtentWidth - ViewportWidth); }
		}

		internal double ScrollableHeight
		{
			get { return Math.Max(0, ExtentHeight - ViewportHeight); }
		}

		public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
		{
			return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
		}

		public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value)
		{
			element.SetValue(HorizontalScrollBarVisibilityProperty, value);
		}

		public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
		{
			return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
		}

		public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value)
		{
			element.SetValue(VerticalScrollBarVisibilityProperty, value);
		}

		public void ScrollToHorizontalOffset(double offset)
		{
			if (double.IsNaN(offset))
			{
				return;
			}
			// In this stub, the clamped offset takes effect at once, unlike the platform, where
			// HorizontalOffset and VerticalOffset change only after the next layout pass.
			_horizontalOffset = Math.Max(0, Math.Min(offset, ScrollableWidth));
		}

		public void ScrollToVerticalOffset(double offset)
		{
			if (double.IsNaN(offset))
			{
				return;
			}
			_verticalOffset = Math.Max(0, Math.Min(offset, ScrollableHeight));
		}

		internal override Point GetChildOffset(UIElement child)
		{
			return child == Content ? new Point(-_horizontalOffset, -_verticalOffset) : base.GetChildOffset(child);
		}

		internal override void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e)
		{
			base.OnRoutedEvent(routedEvent, e);
			if (routedEvent == ManipulationDeltaEvent)
			{
				// Each finger delta moves the offsets one to one, with no inertia after release,
				// unlike the phone's ScrollViewer, which keeps scrolling after a flick.
				Point translation = ((ManipulationDeltaEventArgs)e).DeltaManipulation.Translation;
				if (HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled && translation.X != 0)
				{
					ScrollToHorizontalOffset(_horizontalOffset - translation.X);
				}
				if (VerticalScrollBarVisibility != ScrollBarVisibility.Disabled && translation.Y != 0)
				{
					ScrollToVerticalOffset(_verticalOffset - translation.Y);
				}
			}
		}

		private Size MeasureExtent()
		{
			Size viewport = new Size(ViewportWidth, ViewportHeight);
			if (!(Content is UIElement content))
			{
				return viewport;
			}
			bool horizontal = HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
			bool vertical = VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
			content.Measure(new Size(horizontal ? double.PositiveInfinity : viewport.Width, vertical ? double.PositiveInfinity : viewport.Height));
			Size desired = content.DesiredSize;
			return new Size(horizontal ? desired.Width : viewport.Width, vertical ? desired.Height : viewport.Height);
		}
	}
}
