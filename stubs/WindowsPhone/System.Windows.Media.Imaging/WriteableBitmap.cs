// Stand-in for the phone platform: System.Windows.Media.Imaging.WriteableBitmap, premultiplied ARGB32 pixels in an int[].
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
	public sealed class WriteableBitmap : BitmapSource
	{
		public WriteableBitmap(int pixelWidth, int pixelHeight)
		{
			SetPixels(pixelWidth, pixelHeight, new int[pixelWidth * pixelHeight]);
		}

		public WriteableBitmap(BitmapSource source)
		{
			SetPixels(source.PixelWidth, source.PixelHeight, (int[])source.PixelData.Clone());
		}

		public int[] Pixels
		{
			get { return PixelData; }
		}

		/// <summary>
		/// Nothing is drawn on screen here, so there is nothing to redraw.
		/// </summary>
		public void Invalidate()
		{
		}

		/// <summary>
		/// The element and transform of the last Render call, as tests read them: text is not drawn here.
		/// </summary>
		internal static UIElement LastRendered { get; private set; }

		internal static Transform LastRenderTransform { get; private set; }

		/// <summary>
		/// Composites the Image elements of the element's subtree (their source pixels under their transforms, then the
		/// given one, inside the clips of the image and the elements holding it) over the pixels; text and shapes are not
		/// drawn.
		/// </summary>
		public void Render(UIElement element, Transform transform)
		{
			LastRendered = element;
			LastRenderTransform = transform;
			Matrix toBitmap = transform == null ? Matrix.Identity : transform.Value;
			RenderTree(element, element, toBitmap, new List<(Geometry, Matrix)>());
		}

		private void RenderTree(UIElement root, UIElement element, Matrix toBitmap, List<(Geometry Clip, Matrix FromBitmap)> clips)
		{
			if (element.Visibility == Visibility.Collapsed)
			{
				return;
			}

			Geometry clip = element.Clip;
			if (clip != null)
			{
				Matrix clipToBitmap = Matrix.Multiply(Matrix.Multiply(element.GetRootMatrix(), root.GetRootMatrix().Invert()), toBitmap);
				clips = new List<(Geometry, Matrix)>(clips) { (clip, Matrix.Multiply(clip.Transform == null ? Matrix.Identity : clip.Transform.Value, clipToBitmap).Invert()) };
			}

			var image = element as Controls.Image;
			if (image != null && image.Source is BitmapSource source && source.PixelWidth > 0 && source.PixelHeight > 0)
			{
				Matrix toRoot = Matrix.Multiply(image.GetRootMatrix(), root.GetRootMatrix().Invert());
				// An image given no size shows its picture at the picture's own size.
				double width = double.IsNaN(image.Width) ? source.PixelWidth : image.ActualWidth;
				double height = double.IsNaN(image.Height) ? source.PixelHeight : image.ActualHeight;
				Draw(source, width / source.PixelWidth, height / source.PixelHeight, Matrix.Multiply(toRoot, toBitmap), image.Opacity, clips);
			}

			foreach (UIElement child in element.LogicalChildren)
			{
				RenderTree(root, child, toBitmap, clips);
			}
		}

		private void Draw(BitmapSource source, double scaleX, double scaleY, Matrix toBitmap, double opacity, List<(Geometry Clip, Matrix FromBitmap)> clips)
		{
			Matrix fromSource = Matrix.Multiply(Matrix.CreateScale(scaleX, scaleY, 0, 0), toBitmap);
			Matrix toSource = fromSource.Invert();
			int[] pixels = Pixels;
			int[] sourcePixels = source.PixelData;
			int alphaScale = (int)(Math.Max(0, Math.Min(1, opacity)) * 256);

			for (int y = 0; y < PixelHeight; y++)
			{
				for (int x = 0; x < PixelWidth; x++)
				{
					Point at = toSource.Transform(new Point(x + 0.5, y + 0.5));
					int sx = (int)Math.Floor(at.X);
					int sy = (int)Math.Floor(at.Y);
					if (sx < 0 || sy < 0 || sx >= source.PixelWidth || sy >= source.PixelHeight
						|| clips.Exists(c => !c.Clip.LocalContains(c.FromBitmap.Transform(new Point(x + 0.5, y + 0.5)))))
					{
						continue;
					}

					int color = sourcePixels[sy * source.PixelWidth + sx];
					if (alphaScale < 256)
					{
						color = Scale(color, alphaScale);
					}
					int inverseAlpha = 255 - ((color >> 24) & 0xFF);
					pixels[y * PixelWidth + x] = color + Scale(pixels[y * PixelWidth + x], inverseAlpha * 256 / 255);
				}
			}
		}

		private static int Scale(int color, int factor256)
		{
			int a = ((color >> 24) & 0xFF) * factor256 >> 8;
			int r = ((color >> 16) & 0xFF) * factor256 >> 8;
			int g = ((color >> 8) & 0xFF) * factor256 >> 8;
			int b = (color & 0xFF) * factor256 >> 8;
			return (a << 24) | (r << 16) | (g << 8) | b;
		}
	}
}
