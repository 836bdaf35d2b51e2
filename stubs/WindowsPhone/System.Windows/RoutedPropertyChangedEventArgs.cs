// Stand-in for the phone platform: System.Windows.RoutedPropertyChangedEventArgs<T> and its handler.
namespace System.Windows
{
	public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

	public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
	{
		public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; }

		public T NewValue { get; }
	}
}
