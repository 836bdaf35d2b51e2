// Stand-in for the phone platform: Windows.Storage.StorageFile, a file on the disk.
namespace Windows.Storage
{
	public sealed class StorageFile
	{
		internal StorageFile(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}
}
