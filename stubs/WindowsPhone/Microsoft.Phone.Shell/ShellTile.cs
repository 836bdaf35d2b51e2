// Stand-in for the phone platform: Microsoft.Phone.Shell.ShellTile, the app's tiles on Start kept in a list.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// The app's primary tile (NavigationUri "/") comes first and stays; Create pins a secondary tile and prints it.
	/// </summary>
	public sealed class ShellTile
	{
		private static readonly List<ShellTile> s_tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), null) };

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
			}
			Console.WriteLine("[phone] Tile removed from Start: " + NavigationUri.OriginalString);
		}
	}
}
