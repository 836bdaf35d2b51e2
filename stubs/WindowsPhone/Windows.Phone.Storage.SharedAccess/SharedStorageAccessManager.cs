// Stand-in for the phone platform: Windows.Phone.Storage.SharedAccess.SharedStorageAccessManager, the files other apps hand
// to this one through a file association (the host shares them with ShareFile).
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace Windows.Phone.Storage.SharedAccess
{
	public static class SharedStorageAccessManager
	{
		private static readonly Dictionary<string, string> s_sharedFiles = new Dictionary<string, string>();

		/// <summary>
		/// The host's part: shares a file and gives the token the app is launched with.
		/// </summary>
		public static string ShareFile(string path)
		{
			string token = System.Guid.NewGuid().ToString("N");
			s_sharedFiles[token] = path;
			return token;
		}

		public static string GetSharedFileName(string fileToken)
		{
			return Path.GetFileName(s_sharedFiles[fileToken]);
		}

		/// <summary>
		/// Copies the shared file into the folder; done by the time the task is returned.
		/// </summary>
		public static Task<StorageFile> CopySharedFileAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option, string fileToken)
		{
			Directory.CreateDirectory(destinationFolder.Path);
			string path = Path.Combine(destinationFolder.Path, desiredNewName);
			File.Copy(s_sharedFiles[fileToken], path, option == NameCollisionOption.ReplaceExisting);
			return Task.FromResult(new StorageFile(path));
		}
	}
}
