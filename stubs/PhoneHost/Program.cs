// The start: stands in for the phone's part of running the app. It creates the app, launches it on /MainPage.xaml and
// pumps the dispatcher until the app closes. Its arguments: the picture the photo chooser and the camera hand back, and
// optionally "--open <file>", a file another app hands over through the app's file association, or "--tile <n>", the
// tile on Start the app starts from. Standard input is the
// touch screen and the keys, one command a line:
//   tap <name> [x y]              tap the element of that name on the shown page, unless it is collapsed (x y inside
//                                 it, default 1 1); a name such as barFile/rootPanel is the element rootPanel inside
//                                 the element barFile; a number is the child of that index in the panel or list
//                                 before it (listBrush/panelRoot/4)
//   drag <name> x1 y1 x2 y2       press at (x1, y1) in the element, move in steps (a frame each) to (x2, y2), release
//   hold <name> x y <ms>          press at (x, y) in the element, keep the finger still that long, release
//   pinch <name> x1 y1 x2 y2 x3 y3 x4 y4
//                                 two fingers down at (x1, y1) and (x2, y2) in the element move in steps to (x3, y3)
//                                 and (x4, y4), then lift
//   type <name> <text>            tap the element (a TextBox) for the focus and type the rest of the line into it
//   back                          the Back key
//   wait <ms>                     let the app run for a while
//   screen <file.png>             write what the shown page's pictures show (480 x 800) to a PNG file
//   close                         close the app (also at the end of the input)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input.Touch;
using Windows.Phone.Storage.SharedAccess;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace PhoneHost
{
	public static class Program
	{
		private static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(33);

		public static int Main(string[] args)
		{
			if (args.Length > 0)
			{
				PhoneHostSettings.PictureFile = Path.GetFullPath(args[0]);
			}

			// "--open <file>": another app hands the file to this one, which starts through its file association.
			Uri startPage = null;
			if (args.Length > 2 && args[1] == "--open")
			{
				startPage = new Uri("/FileTypeAssociation?fileToken=" + SharedStorageAccessManager.ShareFile(Path.GetFullPath(args[2])), UriKind.Relative);
			}
			// "--tile <n>": the user starts the app from its tile n on Start (0 is its own tile, then the ones it pinned).
			else if (args.Length > 2 && args[1] == "--tile")
			{
				ShellTile tile = ShellTile.ActiveTiles.ElementAtOrDefault(int.Parse(args[2]));
				if (tile == null)
				{
					Console.WriteLine("[phone] no tile " + args[2] + " on Start");
					return 1;
				}
				startPage = tile.NavigationUri;
			}

			var commands = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					commands.Add(line);
				}
				commands.Add("close");
			}) { IsBackground = true };

			new FantasiaPhone.App();
			PhoneLifetime.Launch(startPage);
			reader.Start();

			var clock = Stopwatch.StartNew();
			TimeSpan last = TimeSpan.Zero;
			DateTime busyUntil = DateTime.MinValue;
			while (!PhoneLifetime.IsClosed)
			{
				Dispatcher.Pump(clock.Elapsed - last);
				last = clock.Elapsed;

				string command;
				if (!PhoneLifetime.IsClosed && DateTime.Now >= busyUntil && commands.TryTake(out command))
				{
					busyUntil = Run(command.Trim());
				}
				Thread.Sleep(FrameTime);
			}
			Console.WriteLine("[phone] the app closed");
			return 0;
		}

		/// <summary>
		/// Runs one command; returns until when the next one waits.
		/// </summary>
		private static DateTime Run(string command)
		{
			string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return DateTime.MinValue;
			}

			try
			{
				switch (words[0])
				{
					case "tap":
						PhoneInput.Tap(Shown(words[1]), words.Length > 3 ? new Point(double.Parse(words[2]), double.Parse(words[3])) : new Point(1, 1));
						break;
					case "drag":
						Drag(Shown(words[1]), new Point(double.Parse(words[2]), double.Parse(words[3])), new Point(double.Parse(words[4]), double.Parse(words[5])));
						break;
					case "hold":
						Hold(Shown(words[1]), new Point(double.Parse(words[2]), double.Parse(words[3])), double.Parse(words[4]));
						break;
					case "pinch":
						Pinch(Shown(words[1]), Points(words, 2), Points(words, 4), Points(words, 6), Points(words, 8));
						break;
					case "type":
						PhoneInput.Tap(Shown(words[1]), new Point(1, 1));
						Dispatcher.Pump(FrameTime);
						PhoneInput.Type(command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)[2]);
						break;
					case "back":
						PhoneInput.Back();
						break;
					case "wait":
						return DateTime.Now.AddMilliseconds(double.Parse(words[1]));
					case "screen":
						Screen(words[1]);
						break;
					case "close":
						PhoneLifetime.Close();
						break;
					default:
						Console.WriteLine("[phone] unknown command: " + command);
						break;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
			{
				Console.WriteLine("[phone] " + command + ": " + ex.Message);
			}
			return DateTime.MinValue;
		}

		private static void Drag(UIElement element, Point from, Point to)
		{
			PhoneInput.Press(element, from);
			for (int step = 1; step <= 10; step++)
			{
				// A finger takes time to move: the app's tools update only when real time has passed.
				Thread.Sleep(FrameTime);
				Dispatcher.Pump(FrameTime);
				PhoneInput.Move(new Point(from.X + (to.X - from.X) * step / 10, from.Y + (to.Y - from.Y) * step / 10));
			}
			PhoneInput.Release(to);
		}

		private static void Hold(UIElement element, Point at, double milliseconds)
		{
			PhoneInput.Press(element, at);
			for (double held = 0; held < milliseconds; held += FrameTime.TotalMilliseconds)
			{
				Dispatcher.Pump(FrameTime);
			}
			PhoneInput.Release(at);
		}

		private static void Pinch(UIElement element, Point from1, Point from2, Point to1, Point to2)
		{
			for (int step = 0; step <= 10; step++)
			{
				GestureInput.Pinch(element, new Point(from1.X + (to1.X - from1.X) * step / 10, from1.Y + (to1.Y - from1.Y) * step / 10),
					new Point(from2.X + (to2.X - from2.X) * step / 10, from2.Y + (to2.Y - from2.Y) * step / 10));
				Dispatcher.Pump(FrameTime);
			}
			GestureInput.PinchComplete();
		}

		private static Point Points(string[] words, int index)
		{
			return new Point(double.Parse(words[index]), double.Parse(words[index + 1]));
		}

		/// <summary>
		/// The element of that name on the shown page, looked up in the page and in the controls it holds; each part of a
		/// path "a/b" is looked up inside the element found for the part before it; a part that is a number is the child of
		/// that index in the panel or list found before it.
		/// </summary>
		public static UIElement Find(string path)
		{
			UIElement found = PhoneLifetime.RootFrame.Content as UIElement;
			foreach (string name in path.Split('/'))
			{
				if (!int.TryParse(name, out int index))
				{
					found = Find(found as FrameworkElement, name);
				}
				else if (found is Panel panel)
				{
					found = index < panel.Children.Count ? panel.Children[index] : null;
				}
				else
				{
					found = found is ItemsControl list && index < list.Items.Count ? list.Items[index] as UIElement : null;
				}
				if (found == null)
				{
					throw new ArgumentException("no element named " + path + " on the shown page");
				}
			}
			return found;
		}

		/// <summary>
		/// The element of that name, when it is shown: a finger can't touch what is collapsed on the screen.
		/// </summary>
		private static UIElement Shown(string path)
		{
			UIElement found = Find(path);
			for (UIElement element = found; element != null; element = (element as FrameworkElement)?.Parent as UIElement)
			{
				if (element.Visibility == Visibility.Collapsed)
				{
					throw new ArgumentException(path + " is not shown on the page");
				}
			}
			return found;
		}

		private static UIElement Find(FrameworkElement element, string name)
		{
			if (element == null)
			{
				return null;
			}
			if (element.Name == name)
			{
				return element;
			}
			if (element.FindName(name) is UIElement named)
			{
				return named;
			}

			object content = element is Panel panel ? panel.Children : element is ContentControl control ? control.Content
				: element is UserControl user ? user.Content : (element as Border)?.Child;
			if (content is UIElementCollection children)
			{
				foreach (UIElement child in children)
				{
					UIElement inChild = Find(child as FrameworkElement, name);
					if (inChild != null)
					{
						return inChild;
					}
				}
				return null;
			}
			return Find(content as FrameworkElement, name);
		}

		private static void Screen(string file)
		{
			var screen = new WriteableBitmap(480, 800);
			screen.Render((UIElement)PhoneLifetime.RootFrame.Content, null);
			using (Stream stream = File.Create(file))
			{
				var png = new StbImageWriteSharp.ImageWriter();
				var rgba = new byte[480 * 800 * 4];
				for (int i = 0; i < screen.Pixels.Length; i++)
				{
					int p = screen.Pixels[i];
					int a = (p >> 24) & 0xFF;
					rgba[i * 4] = (byte)(a == 0 ? 0 : ((p >> 16) & 0xFF) * 255 / a);
					rgba[i * 4 + 1] = (byte)(a == 0 ? 0 : ((p >> 8) & 0xFF) * 255 / a);
					rgba[i * 4 + 2] = (byte)(a == 0 ? 0 : (p & 0xFF) * 255 / a);
					rgba[i * 4 + 3] = (byte)a;
				}
				png.WritePng(rgba, 480, 800, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			}
			Console.WriteLine("[phone] screen written to " + file);
		}
	}
}
