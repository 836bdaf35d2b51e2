// Stand-in for the phone platform: Windows.Storage.ApplicationData; the app's local folder is "PhoneLocalFolder" in the
// user's temporary folder.
namespace Windows.Storage
{
	public sealed class ApplicationData
	{
		private static readonly ApplicationData s_current = new ApplicationData();

		private ApplicationData()
		{
			LocalFolder = new StorageFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PhoneLocalFolder"));
		}

		public static ApplicationData Current
		{
			get { return s_current; }
		}

		public StorageFolder LocalFolder { get; private set; }
	}
}
