// Stand-in for the phone platform: Windows.Storage.StorageFolder, a folder on the disk.
namespace Windows.Storage
{
	public sealed class StorageFolder
	{
		internal StorageFolder(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public enum NameCollisionOption
	{
		GenerateUniqueName,
		ReplaceExisting,
		FailIfExists,
	}
}
