// Stand-in for the phone platform: System.Windows.Controls.Primitives.RangeBase, a value kept between a minimum and a maximum.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// Value is kept within Minimum..Maximum (a Maximum below Minimum counts as Minimum); the value last set is kept, so a
	/// Value set before its Maximum (XAML attribute order) comes back once the range allows it. ValueChanged follows every
	/// change of Value, also one caused by moving the bounds.
	/// </summary>
	public abstract class RangeBase : Control
	{
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnRangeChanged));
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0, OnRangeChanged));
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnValueChanged));

		private bool _coercing;
		private double _requestedValue;
		private bool _isDragging;

		public event RoutedPropertyChangedEventHandler<double> ValueChanged;

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// The direction a finger moves the value in (Slider and ScrollBar).
		/// </summary>
		internal virtual Orientation DragOrientation
		{
			get { return Orientation.Horizontal; }
		}

		/// <summary>
		/// True for the controls a finger drags (Slider, ScrollBar): the value follows the finger along the control's
		/// length, minimum at the left (horizontal) or bottom (vertical).
		/// </summary>
		internal virtual bool IsDraggable
		{
			get { return false; }
		}

		protected virtual void OnValueChanged(double oldValue, double newValue)
		{
			ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue) { OriginalSource = this });
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!IsDraggable || !IsEnabled)
			{
				return;
			}
			e.Handled = true;
			_isDragging = true;
			CaptureMouse();
			MoveValueTo(e.GetPosition(this));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_isDragging)
			{
				MoveValueTo(e.GetPosition(this));
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!_isDragging)
			{
				return;
			}
			e.Handled = true;
			MoveValueTo(e.GetPosition(this));
			_isDragging = false;
			ReleaseMouseCapture();
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			_isDragging = false;
		}

		private void MoveValueTo(Point position)
		{
			double length = DragOrientation == Orientation.Horizontal ? ActualWidth : ActualHeight;
			if (!(length > 0))
			{
				return;
			}
			double fraction = DragOrientation == Orientation.Horizontal ? position.X / length : 1.0 - position.Y / length;
			fraction = Math.Max(0, Math.Min(1, fraction));
			Value = Minimum + fraction * (Maximum - Minimum);
		}

		private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RangeBase range = (RangeBase)d;
			range.ApplyRequestedValue(range.Value);
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RangeBase range = (RangeBase)d;
			if (range._coercing)
			{
				return;
			}
			range._requestedValue = (double)e.NewValue;
			range.ApplyRequestedValue((double)e.OldValue);
		}

		/// <summary>
		/// Stores the value last asked for, clamped to the range (so widening the range later brings it back), and raises
		/// ValueChanged when that differs from <paramref name="oldValue"/>.
		/// </summary>
		private void ApplyRequestedValue(double oldValue)
		{
			double clamped = Clamp(_requestedValue);
			if (clamped != Value)
			{
				_coercing = true;
				try
				{
					SetValue(ValueProperty, clamped);
				}
				finally
				{
					_coercing = false;
				}
			}
			if (oldValue != clamped)
			{
				OnValueChanged(oldValue, clamped);
			}
		}

		private double Clamp(double value)
		{
			double minimum = Minimum;
			double maximum = Math.Max(minimum, Maximum);
			return value < minimum ? minimum : value > maximum ? maximum : value;
		}
	}
}
