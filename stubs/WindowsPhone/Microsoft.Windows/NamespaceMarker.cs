// Stand-in for the phone platform: the namespace Microsoft.Windows, which an app file names in a using but calls nothing from.
namespace Microsoft.Windows
{
	internal static class NamespaceMarker
	{
	}
}
