// Stand-in for the phone platform: System.Windows.Markup.XamlReader, loading XAML text without a code-behind instance.
namespace System.Windows.Markup
{
	public static class XamlReader
	{
		public static object Load(string xaml)
		{
			if (xaml == null)
			{
				throw new ArgumentNullException(nameof(xaml));
			}
			return XamlLoader.Load(xaml);
		}
	}
}
