// Stand-in for the phone platform: the default styles of controls, read from Themes/generic.xaml of the control's assembly.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Resources;

namespace System.Windows.Markup
{
	internal static class DefaultStyles
	{
		private const string GenericPath = "Themes/generic.xaml";

		private static readonly Dictionary<Assembly, ResourceDictionary> s_themes = new Dictionary<Assembly, ResourceDictionary>();

		/// <summary>
		/// Applies the style keyed by <paramref name="key"/> (a control type) in its assembly's Themes/generic.xaml, if
		/// there is one, to the properties of <paramref name="element"/> that have no local value.
		/// </summary>
		internal static void Apply(FrameworkElement element, object key)
		{
			if (!(key is Type type))
			{
				return;
			}
			ResourceDictionary themes = Load(type.Assembly);
			if (themes != null && themes.Contains(type) && themes[type] is Style style)
			{
				style.ApplyTo(element);
			}
		}

		private static ResourceDictionary Load(Assembly assembly)
		{
			lock (s_themes)
			{
				if (s_themes.TryGetValue(assembly, out ResourceDictionary cached))
				{
					return cached;
				}
			}
			ResourceDictionary themes = null;
			Uri uri = new Uri("/" + assembly.GetName().Name + ";component/" + GenericPath, UriKind.Relative);
			using (Stream stream = ComponentResources.Open(uri, assembly))
			{
				if (stream != null)
				{
					string text;
					using (StreamReader reader = new StreamReader(stream))
					{
						text = reader.ReadToEnd();
					}
					themes = XamlLoader.Load(text, uri.OriginalString, assembly) as ResourceDictionary
						?? throw new XamlParseException(uri.OriginalString + ": the root element must be a ResourceDictionary");
				}
			}
			lock (s_themes)
			{
				s_themes[assembly] = themes;
			}
			return themes;
		}
	}
}
