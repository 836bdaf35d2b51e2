// Stand-in for the phone platform: System.Windows.Navigation.NavigationContext, the query string a page was reached with.
using System.Collections.Generic;

namespace System.Windows.Navigation
{
	public sealed class NavigationContext
	{
		internal NavigationContext(IDictionary<string, string> queryString)
		{
			QueryString = queryString;
		}

		/// <summary>
		/// The "name=value" pairs after '?' in the page's URI (after mapping), values unescaped.
		/// </summary>
		public IDictionary<string, string> QueryString { get; }

		internal static NavigationContext FromUri(Uri uri)
		{
			Dictionary<string, string> query = new Dictionary<string, string>();
			string text = uri == null ? string.Empty : uri.OriginalString;
			int start = text.IndexOf('?');
			if (start >= 0)
			{
				string rest = text.Substring(start + 1);
				int fragment = rest.IndexOf('#');
				if (fragment >= 0)
				{
					rest = rest.Substring(0, fragment);
				}
				foreach (string pair in rest.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int equals = pair.IndexOf('=');
					string name = equals < 0 ? pair : pair.Substring(0, equals);
					string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
					query[Unescape(name)] = Unescape(value);
				}
			}
			return new NavigationContext(query);
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text);
		}
	}
}
