// Stand-in for the phone platform: System.Windows.Controls.TextChangedEventArgs and TextChangedEventHandler.
namespace System.Windows.Controls
{
	public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

	public sealed class TextChangedEventArgs : RoutedEventArgs
	{
		internal TextChangedEventArgs()
		{
		}
	}
}
