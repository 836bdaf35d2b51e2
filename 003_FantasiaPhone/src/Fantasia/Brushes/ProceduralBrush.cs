/*
 * Base for all painting brushes: it keeps the target ImageData, the surface strokes read from and
 * the last stroke point, and turns point sequences into StartStroke, Stroke and EndStroke calls
 * that subclasses draw. Callers give an image with SetImage before BeginStrokesBatch captures its
 * commit surface, and finish with EndStrokesBatch. Preview fills a bitmap with a background chosen
 * by FillColor, puts the image into preview mode, points _surface at that bitmap while a sample
 * path is stroked, then restores both.
 */
using System;
using System.Windows.Media;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Brushes
{
	public abstract class ProceduralBrush
	{
		/// <summary>
		/// Picks which preview jpg resource LoadPreviewPixelsIfNeeded reads; ScaleFactor below
		/// shifts preview paths to stay centered on a larger preview.
		/// </summary>
		public static string ScaleSuffix = "scale-100";
        public static float ScaleFactor = 1f;
        
		/// <summary>
		/// Preview size at scale factor 1; with ScaleFactor 2 a path is shifted by (720-360)/2 =
		/// 180 across and (200-100)/2 = 50 down.
		/// </summary>
		private const int PREVIEW_WIDTH_SCALE1 = 360;
		private const int PREVIEW_HEIGHT_SCALE1 = 100;

		protected SilverlightBitmap _surface;
		protected ImageData _image;
		static Random r = new Random();

		protected float _prevX, _prevY;

		//-----------------------------------------

		public static float[,] RainbowStrokes = new float[,]
				{
					{0, -20},
					{-1, -1},
					{246, 96},{236, 90},{220, 80},{187, 65},{174, 60},{149, 50},{128, 42},{121, 40},{108, 40},{108, 40},
					{-1, -1},
					{260, 96},{244, 78},{233, 70},{221, 64},{192, 52},{171, 45},{149, 42},{129, 39},{120, 38},{94, 38},{87, 38},{71, 38},{71, 38},
					{-1, -1},
					{299, 111},{275, 97},{265, 90},{238, 81},{219, 73},{202, 68},{170, 61},{152, 57},{111, 52},{93, 47},{84, 46},{61, 42},{61, 42},
					{-1, -1},
					{284, 110},{271, 100},{259, 91},{217, 68},{205, 62},{193, 56},{181, 50},{155, 40},{140, 35},{105, 28},{66, 24},{36, 22},{36, 22},
					{-1, -1},
					{266, 104},{255, 99},{244, 94},{234, 89},{223, 84},{194, 73},{160, 63},{145, 58},{117, 50},{105, 48},{92, 45},{46, 38},{34, 38},{34, 38},
					{-1, -1},
					{253, 97},{243, 92},{233, 87},{223, 82},{213, 77},{189, 67},{175, 63},{146, 52},{132, 45},{104, 35},{91, 32},{78, 29},{33, 24},{33, 24},
					{-1, -1},
					{236, 80},{227, 75},{218, 71},{210, 67},{201, 62},{193, 58},{184, 54},{145, 42},{125, 38},{84, 33},{53, 30},{53, 30},
					{-1, -1},
					{250, 87},{270, 69},{282, 65},{291, 63},{298, 62},{309, 64},{319, 67},{323, 68},{328, 71},{334, 75},{335, 77},{337, 78},{338, 80},{338, 81},{336, 84},{334, 86},{330, 89},{322, 93},{314, 98},{310, 100},{304, 102},{293, 101},{279, 98},{270, 95},{263, 90},{258, 87},{252, 80},{250, 75},{251, 72},{252, 69},{259, 59},{264, 53},{270, 51},{282, 50},{292, 52},{297, 53},{304, 53},{318, 56},{344, 62},{344, 62}
				};
		/// <summary>
		/// Stroke tables: row 0 is an offset added to every point, a {-1, -1} row starts a new
		/// stroke at the row after it, and every other row continues the current stroke.
		/// </summary>
		public static float[,] FurballStrokes = new float[,]
				{
					{-40, 00},
					{-1, -1},
					{251, 41},
					{231, 46},
					{229, 48},
					{229, 50},
					{229, 52},
					{230, 53},
					{234, 53},
					{246, 53},
					{252, 52},
					{258, 49},
					{260, 48},
					{261, 46},
					{262, 44},
					{257, 42},
					{241, 40},
					{237, 40},
					{229, 41},
					{224, 42},
					{222, 44},
					{218, 49},
					{217, 53},
					{216, 56},
					{217, 56},
					{217, 57},
					{220, 60},
					{233, 64},
					{236, 65},
					{255, 62},
					{256, 60},
					{258, 59},
					{261, 57},
					{262, 54},
					{261, 52},
					{251, 46},
					{248, 45},
					{242, 43},
					{233, 44},
					{225, 47},
					{-1, -1},
					{243, 54},
					{240, 56},
					{238, 57},
					{234, 58},
					{227, 58},
					{222, 58},
					{210, 59},
					{208, 59},
					{207, 59},
					{197, 59},
					{188, 59},
					{180, 58},
					{174, 56},
					{173, 56},
					{173, 55},
					{168, 55},
					{162, 55},
					{143, 60}
				};
		public static float[,] SquaresStrokes = new float[,]
				{
					{0, 0},
					{-1, -1},
					{40, 42},
					{66, 45},
					{76, 45},
					{86, 46},
					{97, 47},
					{107, 48},
					{118, 48},
					{128, 49},
					{139, 50},
					{149, 51},
					{188, 50},
					{212, 50},
					{260, 51},
					{282, 50},
					{282, 50},
				};

        /// <summary>
        /// Static, so one copy is shared by every brush; it is only copied into a preview whose
        /// pixel count matches.
        /// </summary>
        public static int[] PreviewPixels360x100 = null; //Loaded from jpg only at the first coloring brush preview

		//-----------------------------------------

		public abstract void Stroke(float x, float y, float dx, float dy, float timeDeltaMsec);

		/// <summary>
		/// Set from SupportsReset at each StartStroke and cleared by Reset.
		/// </summary>
		public bool CanReset;
        
        public float[,] PreviewStrokesData;

		public bool SupportsReset = true;

		/// <summary>
		/// Chooses the Preview background: 0 is the sample picture, 1 depends on Color, any other
		/// value is filled as an ARGB pixel.
		/// </summary>
		protected uint FillColor = 1;

		protected bool FillPreviewRightPartHighContrastColor = false; //Special flag for color overlay brushes only

        //Use these parameters to work around Silverlight drawing and input input issues on some old machines:
		public int MaximumStrokeLengthSquared = 25 * 25;
		public bool CanPreview = true;


		public abstract Color Color
		{
			get;
			set;
		}

		public virtual SilverlightFilter GetFilterIfAny()
		{
			return null;
		}

		public virtual void StartStroke(float x, float y)
		{
			_prevX = x; _prevY = y;
			this.CanReset = this.SupportsReset;
		}

		public virtual void EndStroke(float x, float y)
		{
		}

		public virtual void SetImage(ImageData image)
		{
			_image = image;
		}

		public virtual void Reset() //tell the brush it's too late to directly undo - use this to also release memory at this point since we may need it for selection operations
		{
			this.CanReset = false;
		}

		public virtual void ResetSourceSurface() //request for a brush to reset and get the original bitmap (in the case of non-scalable brushes)
		{
		}

		public virtual void SignalZoomChanged(double newOneOverZoom)
		{
		}

		public void BeginStrokesBatch()
		{
			// Needs SetImage first, since _image is dereferenced here.
			_surface = _image.CommitSurface;
		}

		/// <summary>
		/// The delta is taken before _prevX and _prevY move, so inside the abstract Stroke they
		/// still hold the segment's start point; updating them earlier would make every segment
		/// zero length.
		/// </summary>
		public void Stroke(float x, float y, float timeDeltaMsec)
		{
			var dx = x - _prevX;
			var dy = y - _prevY;
			this.Stroke(x, y, dx, dy, timeDeltaMsec);
			_prevX = x; _prevY = y;
		}

		public void EndStrokesBatch()
		{
			_image.EndDraw();
		}

		public void ForceInvalidate()
		{
			_image.Invalidate();
		}

		//-----------------------------------------

		private void PreviewStrokes(float[,] strokes)
		{
			int n = strokes.GetLength(0);

			// Centers the path when the preview is larger than its scale-1 size; at ScaleFactor 1
			// both offsets are 0.
			float dx = (ScaleFactor * PREVIEW_WIDTH_SCALE1 - PREVIEW_WIDTH_SCALE1) / 2;
			float dy = (ScaleFactor * PREVIEW_HEIGHT_SCALE1 - PREVIEW_HEIGHT_SCALE1) / 2;
			float x0 = strokes[0, 0] + dx;
			float y0 = strokes[0, 1] + dy;

			for (int i = 1; i < n; i++)
			{
				// A -1 marker skips to the next row and starts a new stroke there instead of
				// joining it to the previous point.
				if (strokes[i, 0] == -1)
				{
					i++;
					this.StartStroke(strokes[i, 0] + x0, strokes[i, 1] + y0);
				}
				else
				{
                    this.Stroke(strokes[i, 0] + x0, strokes[i, 1] + y0, 10);
				}
			}
		}

		protected virtual void PreviewStrokes()
		{
            // Brushes with no stroke table get a sine wave.
            if (PreviewStrokesData == null)
            {
                PreviewStrokesSine();
                return;
            }
            PreviewStrokes(PreviewStrokesData);
		}

		private void PreviewStrokesSine()
		{
			// Example: a 360x100 surface gives y0 = 50, amplitude 50-35 = 15 and w = 300, so x
			// runs 40..330 in steps of 10 and 3π/w spans one and a half periods.
			int y0 = _surface.Height >> 1;
			StartStroke(40, y0);
			int w = _surface.Width - 60;
			double f = (3 * Math.PI) / w;
			for (int x = 0; x < w; x += 10)
				this.Stroke(x + 40, y0 + (y0 - 35) * (float)Math.Sin(x * f), 10);
		}

		protected virtual void LoadPreviewPixelsIfNeeded()
		{
			if (PreviewPixels360x100 != null) return;

			var res = Application.GetResourceStream(new Uri("/Fantasia.Secondary;component/Images/preview." + ScaleSuffix + ".jpg", UriKind.Relative));
			using (var stream = res.Stream)
			{
				//Create small 1x1 image and expand it to the jpg size - otherwise syncronous call will take forever
				WriteableBitmap previewBitmap = new WriteableBitmap(1, 1);
				previewBitmap.SetSource(stream);
				// Kept in a static field, so the resource is decoded only once.
				PreviewPixels360x100 = previewBitmap.Pixels;
			}
		}

		protected virtual void Preview(SilverlightBitmap bitmap, bool useOpacityMask, int[] updated, int updatedColor, int[] updatedColorMap)
		{
			if (_image == null)
				return;

			var previousSurface = _surface;
			if (FillColor == 0)
			{
				//Set sample picture background
				LoadPreviewPixelsIfNeeded();
				// A preview whose size differs from the jpg gets a solid fill instead.
				if (PreviewPixels360x100.Length == bitmap.Pixels.Length)
				{
					Array.Copy(PreviewPixels360x100, 0, bitmap.Pixels, 0, PreviewPixels360x100.Length);
				}
				else
				{
					bitmap.Fill(unchecked((int)0xffff0000));
				}

				if (FillPreviewRightPartHighContrastColor)
				{
					int w = bitmap.Width;
					int w2 = w / 2;
					int H = bitmap.Height;
					int H2 = H / 2;
					int toSkip = 0;

					// toSkip jumps over the left half and then writes the right half, so each row
					// advances by the full width: with w = 360 it moves 180 then writes 180. The
					// top H2 rows get white, the next H2 rows black; an odd height leaves the last
					// row as it was.
					for (int y = 0; y < H2; y++)
					{
						toSkip += w2;

						for (int x = w2; x < w; x++)
						{
							bitmap.Pixels[toSkip] = unchecked((int)0xffffffff);
							toSkip++;
						}
					}
					for (int y = 0; y < H2; y++)
					{
						toSkip += w2;

						for (int x = w2; x < w; x++)
						{
							bitmap.Pixels[toSkip] = unchecked((int)0xff000000);
							toSkip++;
						}
					}
				}
			}
			else if (FillColor == 1)
			{
				//Set gradient background
				var c = this.Color;
				// Sum of the three channels, from 0 to 765; below 100 gets a two-color DuoFill,
				// anything brighter a plain black fill.
				int gray = c.R + c.G + c.B;

				if (gray < 100)
				{
					bitmap.DuoFill(unchecked((int)0xff000000), unchecked((int)0xff888888));
				}
				else
				{
					bitmap.Fill(unchecked((int)0xff000000));
				}
			}
			else
			{
				//Just erase all
                bitmap.Fill((int)FillColor);
			}

			//Do preview
			_image.EnterPreviewMode(bitmap, updated, updatedColor, updatedColorMap, useOpacityMask);
			// Subclasses read _surface while drawing the preview, so it must point at the preview
			// bitmap here and be restored after ExitPreviewMode.
			_surface = bitmap;
			if (CanPreview)
				PreviewStrokes();
			_image.ExitPreviewMode();

			//Get back original surface
			_surface = previousSurface;
		}

		/// <summary>
		/// Uses no opacity mask; the effect brushes call the longer overload with a mask of
		/// precomputed effect pixels.
		/// </summary>
		public virtual void Preview(SilverlightBitmap bitmap)
		{
			Preview(bitmap, false, null, 0, null);
		}

		//Receives approximately 20 updates per second
		public virtual void Update(float timeMsec)
		{
		}

		public virtual void UpdatePreview(SilverlightBitmap previewSurface, float timeMsec)
		{
		}

		public virtual void Selected()
		{
		}

		public virtual void Deselected()
		{
		}

		public virtual void SetToInitialState()
		{
		}
	}
}
