// Stand-in for the phone platform: System.Windows.Resources.StreamResourceInfo, what GetResourceStream returns.
using System.IO;

namespace System.Windows.Resources
{
	public class StreamResourceInfo
	{
		public StreamResourceInfo(Stream stream, string contentType)
		{
			Stream = stream;
			ContentType = contentType;
		}

		public Stream Stream { get; }

		public string ContentType { get; }
	}
}
