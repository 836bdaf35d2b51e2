// Stand-in for the phone platform: the namespace Microsoft.Xna.Framework.GamerServices, which an app file names in a using but calls nothing from.
namespace Microsoft.Xna.Framework.GamerServices
{
	internal static class NamespaceMarker
	{
	}
}
