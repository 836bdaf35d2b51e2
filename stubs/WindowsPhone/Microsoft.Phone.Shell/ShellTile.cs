// Stand-in for the phone platform: Microsoft.Phone.Shell.ShellTile, the app's tiles on Start kept in a list.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// The app's primary tile (NavigationUri "/") comes first and stays; Create pins a secondary tile and prints it. The
	/// secondary tiles stay on Start when the app closes: they are kept in a file of the application's user store.
	/// </summary>
	public sealed class ShellTile
	{
		private const string FileName = "__ShellTiles";

		private static readonly List<ShellTile> s_tiles = Load();

		private ShellTile(Uri navigationUri, ShellTileData data)
		{
			NavigationUri = navigationUri;
			Data = data;
		}

		public static IEnumerable<ShellTile> ActiveTiles
		{
			get
			{
				lock (s_tiles)
				{
					return s_tiles.ToArray();
				}
			}
		}

		public Uri NavigationUri { get; }

		/// <summary>
		/// What the tile shows (null for the primary tile until updated).
		/// </summary>
		internal ShellTileData Data { get; private set; }

		/// <summary>
		/// Pins a secondary tile that starts the app at <paramref name="navigationUri"/>; one tile per URI.
		/// </summary>
		public static void Create(Uri navigationUri, ShellTileData initialData)
		{
			if (navigationUri == null)
			{
				throw new ArgumentNullException(nameof(navigationUri));
			}
			if (initialData == null)
			{
				throw new ArgumentNullException(nameof(initialData));
			}
			lock (s_tiles)
			{
				foreach (ShellTile tile in s_tiles)
				{
					if (tile.NavigationUri.OriginalString == navigationUri.OriginalString)
					{
						throw new InvalidOperationException("A tile for '" + navigationUri.OriginalString + "' is already pinned.");
					}
				}
				s_tiles.Add(new ShellTile(navigationUri, initialData));
				Save();
			}
			Console.WriteLine("[phone] Tile pinned to Start: \"" + initialData.Title + "\" -> " + navigationUri.OriginalString);
		}

		public void Update(ShellTileData data)
		{
			Data = data;
		}

		/// <summary>
		/// Unpins a secondary tile; the primary tile cannot be deleted.
		/// </summary>
		public void Delete()
		{
			lock (s_tiles)
			{
				if (s_tiles.IndexOf(this) == 0)
				{
					throw new InvalidOperationException("The application's primary tile cannot be deleted.");
				}
				s_tiles.Remove(this);
				Save();
			}
			Console.WriteLine("[phone] Tile removed from Start: " + NavigationUri.OriginalString);
		}

		private static List<ShellTile> Load()
		{
			List<ShellTile> tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), null) };
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (store.FileExists(FileName))
				{
					using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
					{
						for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
						{
							string[] parts = line.Split('\t');
							tiles.Add(new ShellTile(new Uri(parts[0], UriKind.Relative), new StandardTileData { Title = parts[1] }));
						}
					}
				}
			}
			return tiles;
		}

		private static void Save()
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
			using (StreamWriter writer = new StreamWriter(store.CreateFile(FileName)))
			{
				for (int i = 1; i < s_tiles.Count; i++)
				{
					writer.WriteLine(s_tiles[i].NavigationUri.OriginalString + "\t" + s_tiles[i].Data.Title);
				}
			}
		}
	}
}
