// Stand-in for the phone platform: System.Windows.Controls.SelectionChangedEventArgs and SelectionChangedEventHandler.
using System.Collections;

namespace System.Windows.Controls
{
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	public class SelectionChangedEventArgs : RoutedEventArgs
	{
		public SelectionChangedEventArgs(IList removedItems, IList addedItems)
		{
			RemovedItems = removedItems ?? throw new ArgumentNullException(nameof(removedItems));
			AddedItems = addedItems ?? throw new ArgumentNullException(nameof(addedItems));
		}

		public IList AddedItems { get; }

		public IList RemovedItems { get; }
	}
}
