// Stand-in for the phone platform: System.Windows.DependencyPropertyChangedEventArgs.
namespace System.Windows
{
	public class DependencyPropertyChangedEventArgs : EventArgs
	{
		internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
		{
			Property = property;
			OldValue = oldValue;
			NewValue = newValue;
		}

		public DependencyProperty Property { get; }

		public object OldValue { get; }

		public object NewValue { get; }
	}
}
