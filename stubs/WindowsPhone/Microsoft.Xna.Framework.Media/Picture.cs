// Stand-in for the phone platform: Microsoft.Xna.Framework.Media.Picture, a picture saved in the media library's folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Picture : IDisposable
	{
		private readonly string _path;

		internal Picture(string name, string path)
		{
			Name = name;
			_path = path;
		}

		public string Name { get; }

		/// <summary>
		/// The JPEG file's bytes.
		/// </summary>
		public Stream GetImage()
		{
			return new MemoryStream(File.ReadAllBytes(_path), false);
		}

		public void Dispose()
		{
		}
	}
}
