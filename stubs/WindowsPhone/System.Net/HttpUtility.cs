// Stand-in for the phone platform: System.Net.HttpUtility of the phone's System.Windows.dll.
namespace System.Net
{
	public static class HttpUtility
	{
		public static string UrlEncode(string value)
		{
			return WebUtility.UrlEncode(value);
		}

		public static string UrlDecode(string value)
		{
			return WebUtility.UrlDecode(value);
		}
	}
}
