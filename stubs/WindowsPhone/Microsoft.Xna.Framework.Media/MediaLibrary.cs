// Stand-in for the phone platform: Microsoft.Xna.Framework.Media.MediaLibrary, saving pictures as files in a folder.
using System;
using System.IO;
using Microsoft.Phone;

namespace Microsoft.Xna.Framework.Media
{
	/// <summary>
	/// SavePicture writes the JPEG into PhoneHostSettings.MediaLibraryFolder as "name.jpg" ("name (2).jpg", ... when
	/// taken) and prints where.
	/// </summary>
	public sealed class MediaLibrary : IDisposable
	{
		private static readonly object s_lock = new object();

		public Picture SavePicture(string name, Stream source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}
			using (MemoryStream buffer = new MemoryStream())
			{
				source.CopyTo(buffer);
				return SavePicture(name, buffer.ToArray());
			}
		}

		public Picture SavePicture(string name, byte[] imageBuffer)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			if (imageBuffer == null)
			{
				throw new ArgumentNullException(nameof(imageBuffer));
			}
			if (name.Length == 0)
			{
				throw new ArgumentException("The picture needs a name.", nameof(name));
			}
			if (imageBuffer.Length < 3 || imageBuffer[0] != 0xFF || imageBuffer[1] != 0xD8 || imageBuffer[2] != 0xFF)
			{
				throw new ArgumentException("The picture is not a JPEG.", nameof(imageBuffer));
			}
			// Unlike the phone, which adds the picture to its Saved Pictures album, this stub
			// writes a file into a host folder and adds a number to the name when that file
			// exists.
			string folder = PhoneHostSettings.MediaLibraryFolder;
			Directory.CreateDirectory(folder);
			string path;
			lock (s_lock)
			{
				path = FreePath(folder, name);
				File.WriteAllBytes(path, imageBuffer);
			}
			Console.WriteLine("[phone] Picture saved to the media library: " + path);
			return new Picture(name, path);
		}

		/// <summary>
		/// Empty in this stub; nothing is released.
		/// </summary>
		public void Dispose()
		{
		}

		private static string FreePath(string folder, string name)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '\\' || char.IsControl(chars[i]))
				{
					chars[i] = '_';
				}
			}
			string stem = new string(chars);
			if (stem.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
			{
				stem = stem.Substring(0, stem.Length - 4);
			}
			string path = Path.Combine(folder, stem + ".jpg");
			for (int n = 2; File.Exists(path); n++)
			{
				path = Path.Combine(folder, stem + " (" + n + ").jpg");
			}
			return path;
		}
	}
}
