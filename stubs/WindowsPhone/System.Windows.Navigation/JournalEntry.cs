// Stand-in for the phone platform: System.Windows.Navigation.JournalEntry, one page of the back stack.
namespace System.Windows.Navigation
{
	public sealed class JournalEntry
	{
		internal JournalEntry(Uri source, Uri mappedUri, object content)
		{
			Source = source;
			MappedUri = mappedUri;
			Content = content;
		}

		/// <summary>
		/// The page's URI as it was navigated to (before mapping).
		/// </summary>
		public Uri Source { get; }

		internal Uri MappedUri { get; }

		/// <summary>
		/// The page instance that Back returns to.
		/// </summary>
		internal object Content { get; }
	}
}
