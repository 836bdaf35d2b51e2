// Stand-in for the phone platform: System.IO.WindowsRuntimeStorageExtensions, a .NET stream on a storage file.
using System.Threading.Tasks;
using Windows.Storage;

namespace System.IO
{
	public static class WindowsRuntimeStorageExtensions
	{
		public static Task<Stream> OpenStreamForReadAsync(this StorageFile file)
		{
			return Task.FromResult<Stream>(File.OpenRead(file.Path));
		}
	}
}
