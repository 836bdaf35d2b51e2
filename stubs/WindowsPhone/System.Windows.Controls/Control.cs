// Stand-in for the phone platform: System.Windows.Controls.Control with its class handling of mouse events.
using System.Windows.Input;

namespace System.Windows.Controls
{
	public abstract class Control : FrameworkElement
	{
		protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
		}

		protected virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		protected virtual void OnLostMouseCapture(MouseEventArgs e)
		{
		}

		internal override void OnRoutedEvent(RoutedEvent routedEvent, RoutedEventArgs e)
		{
			if (routedEvent == MouseLeftButtonDownEvent)
			{
				OnMouseLeftButtonDown((MouseButtonEventArgs)e);
			}
			else if (routedEvent == MouseLeftButtonUpEvent)
			{
				OnMouseLeftButtonUp((MouseButtonEventArgs)e);
			}
			else if (routedEvent == MouseMoveEvent)
			{
				OnMouseMove((MouseEventArgs)e);
			}
			else if (routedEvent == LostMouseCaptureEvent)
			{
				OnLostMouseCapture((MouseEventArgs)e);
			}
		}
	}
}
