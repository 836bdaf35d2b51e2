// Stand-in for the phone platform: System.Windows.SizeChangedEventArgs and SizeChangedEventHandler.
namespace System.Windows
{
	public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

	public sealed class SizeChangedEventArgs : RoutedEventArgs
	{
		internal SizeChangedEventArgs(Size previousSize, Size newSize)
		{
			PreviousSize = previousSize;
			NewSize = newSize;
		}

		public Size PreviousSize { get; }

		public Size NewSize { get; }
	}
}
