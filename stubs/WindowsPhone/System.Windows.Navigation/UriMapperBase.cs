// Stand-in for the phone platform: System.Windows.Navigation.UriMapperBase, the frame's address rewriting.
namespace System.Windows.Navigation
{
	public abstract class UriMapperBase
	{
		public abstract Uri MapUri(Uri uri);
	}
}
