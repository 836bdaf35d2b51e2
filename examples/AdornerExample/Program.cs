// An example of a program using the Adorners library, on the phone stand-in: the desktop Adorner around a rectangle on
// a Canvas, with a CursorPlane (zoom 0.5) for its cursor and a CropFrame. It drags the move thumb, the top-left resize
// thumb and the bottom-right rotate thumb by the amounts given (default 40 30 -20 -10 -165 55) and prints after each
// drag the adorner's place, size and angle, the cursor shown with its angle, and the size the crop frame shows.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Adorners;
using Adorners.Frames;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace AdornerExample
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// move dx dy, resize dx dy, rotate dx dy
			double[] amounts = { 40, 30, -20, -10, -165, 55 };
			for (int i = 0; i < amounts.Length && i < args.Length; i++)
			{
				amounts[i] = double.Parse(args[i]);
			}

			var canvas = new Canvas();
			var rectangle = new Rectangle { Width = 200, Height = 100 };
			Canvas.SetLeft(rectangle, 100);
			Canvas.SetTop(rectangle, 100);
			var adorner = new Adorner { X = 100, Y = 100, Width = 200, Height = 100 };
			var cursor = new CursorPlane { Zoom = 0.5 };
			cursor.SetSystemCursorElement(canvas);
			canvas.Children.Add(rectangle);
			canvas.Children.Add(adorner);
			canvas.Children.Add(cursor);
			new Application().RootVisual = canvas;

			var frame = new CropFrame();
			adorner.SetCursor(cursor);
			adorner.SetAdornerFrame(frame);

			Drag(adorner, "thumbMove", amounts[0], amounts[1]);
			Print("move", adorner, cursor, frame);
			Drag(adorner, "resize00", amounts[2], amounts[3]);
			Print("resize", adorner, cursor, frame);
			Drag(adorner, "rotate11", amounts[4], amounts[5]);
			Print("rotate", adorner, cursor, frame);
		}

		private static void Drag(Adorner adorner, string thumb, double dx, double dy)
		{
			PhoneInput.Press((UIElement)adorner.FindName(thumb), new Point(0, 0));
			for (int step = 1; step <= 10; step++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
				PhoneInput.Move(new Point(dx * step / 10, dy * step / 10));
			}
			PhoneInput.Release(new Point(dx, dy));
		}

		private static void Print(string drag, Adorner adorner, CursorPlane cursor, CropFrame frame)
		{
			// The cursor shown is the one shape of the plane left visible (pathSize, pathRotate, pathMove, ...).
			string shown = "none";
			foreach (FrameworkElement shape in ((Panel)cursor.FindName("LayoutRoot")).Children)
			{
				if (shape.Visibility == Visibility.Visible)
				{
					var rotate = cursor.FindName(shape.Name + "Rotate") as RotateTransform;
					shown = shape.Name.Substring(4) + (rotate != null ? " at " + Math.Round(rotate.Angle, 2) : " (not turned)");
				}
			}
			Console.WriteLine("{0}: X {1} Y {2} Width {3} Height {4} Angle {5}, cursor {6}, crop frame shows {7}", drag,
				Math.Round(adorner.X, 2), Math.Round(adorner.Y, 2), Math.Round(adorner.Width, 2), Math.Round(adorner.Height, 2),
				Math.Round(adorner.Angle, 2), shown, ((TextBlock)frame.FindName("textSize1")).Text);
		}
	}
}
