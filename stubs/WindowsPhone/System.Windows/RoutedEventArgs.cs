// Stand-in for the phone platform: System.Windows.RoutedEventArgs and RoutedEventHandler.
namespace System.Windows
{
	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	public class RoutedEventArgs : EventArgs
	{
		public RoutedEventArgs()
		{
		}

		public object OriginalSource { get; internal set; }

		/// <summary>
		/// Backs the Handled property of the argument types that have one; bubbling stops calling ordinary handlers once it is set.
		/// </summary>
		internal bool IsHandled { get; set; }
	}
}
