// Stand-in for the phone platform: Microsoft.Phone.Info.UserExtendedProperties, the user's anonymous id as a plain value.
namespace Microsoft.Phone.Info
{
	public static class UserExtendedProperties
	{
		// "A=" + 32 hex digits + the rest, the shape the phone gives.
		private const string Anid = "A=5374616E64496E50686F6E6555736572&E=000&W=0";

		/// <summary>
		/// "ANID" gives the anonymous user id; any other name gives null.
		/// </summary>
		public static object GetValue(string propertyName)
		{
			TryGetValue(propertyName, out object value);
			return value;
		}

		public static bool TryGetValue(string propertyName, out object propertyValue)
		{
			if (propertyName == "ANID")
			{
				propertyValue = Anid;
				return true;
			}
			propertyValue = null;
			return false;
		}
	}
}
