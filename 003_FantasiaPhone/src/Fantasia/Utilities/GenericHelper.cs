/*
 * Software pixel routines for a painting surface that work on packed 32-bit ARGB int arrays. They
 * build round brush masks, stamp brush faces onto bitmaps with clipping, keep a per-pixel opacity
 * mask, and blend an edited bitmap back over an original through that mask. The line walkers step
 * between two points and call a supplied stamp method at each point, or at every Nth point when
 * the count is kept on the brush. The DrawOpacity methods write into an int mask and set bit 30 on
 * each pixel they touch; the ApplyOpacityPost methods then recompute only those flagged pixels in
 * an index range and clear the flag, so only pixels drawn since the previous post pass change.
 * Most blends divide by 255 through the multiply-and-shift x*32897>>23.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight;
using Fantasia.Brushes;

namespace Fantasia.Utilities
{
    /// <summary>
    /// Holds only constants and static methods, so every routine works on the arrays, bitmaps and
    /// brush objects passed in, and the caller owns all buffers and their sizes.
    /// </summary>
    public static class GenericHelper
    {
        /// <summary>
        /// Brush lookup tables are sampled four times per pixel of distance from the centre.
        /// </summary>
        private const int SamplesPerPixelForNewBrushes = 4;

        /// <summary>
        /// Flag in bit 30 of each opacity mask entry, marking a pixel changed since the last post
        /// pass; it sits above the 0..255 range and below the sign bit, so opacity sums in the low
        /// bits leave it alone until they reach 2^30.
        /// </summary>
        private const int DIRTY_BIT = 1 << 30;
        /// <summary>
        /// Clears only the dirty flag and keeps every other bit, so the plain opacity can be read
        /// before arithmetic.
        /// </summary>
        private const int NOT_DIRTY_BIT = ~DIRTY_BIT;
        /// <summary>
        /// Written directly when a full-alpha brush pixel saturates the mask: opacity 255 with the
        /// dirty flag set.
        /// </summary>
        private const int DIRTY_AND_MAX_OPACITY = DIRTY_BIT | 255;

        /// <summary>
        /// Halo falloff curve, 1 at the center and 0 at -1 and 1
        /// </summary>
        /// <param name="f">position from -1 to 1</param>
        /// <returns></returns>
        public static double BrushHalo(double f)
        {
            // Three quadratic pieces form a smooth bell: the outer pieces are 0 at f=-1 and f=1,
            // both neighbouring pieces give 0.5 at f=±0.5, and the middle piece gives 1 at f=0.
            if (f < -.5)
            {
                // Reflects f so the left piece measures distance from -1: f=-0.75 becomes -0.25,
                // giving 2*0.0625 = 0.125.
                f = -1 - f;
                return(2 * f * f);
            }
            else if (f < 0.5)
            {
                // Middle piece; f=0.25 gives 1 - 0.125 = 0.875.
                return (1 - 2 * f * f);
            }
            else
            {
                // Mirror of the left piece measured from +1; f=0.75 gives 0.125, the same as
                // f=-0.75.
                f = 1 - f;
                return (2 * f * f);
            }
        }

        /// <summary>
        /// Same three-piece shape as BrushHalo with coefficient 1.6 instead of 2. It still gives 1
        /// at the centre and 0 at ±1, but the pieces do not meet at ±0.5: the middle piece gives
        /// 0.6 there and the outer pieces 0.4.
        /// </summary>
        public static double BrushLightSun(double f)
        {
            if (f < -.5)
            {
                f = -1 - f;
                return (1.6 * f * f);
            }
            else if (f < 0.5)
            {
                return (1 - 1.6 * f * f);
            }
            else
            {
                f = 1 - f;
                return (1.6 * f * f);
            }
        }

        /// <summary>
        /// Returns a lookup table of brush values indexed by distance from the center.
        /// NOTE: only size 4*(int)(1+Sqrt(2*(Radius+1)^2)) used due to 4 times oversampling.
        /// </summary>
        /// <param name="radius">radius of brush</param>
        /// <param name="hardness">hardness of the brush edge from 0 to 1</param>
        /// <param name="minValue">lowest brush value</param>
        /// <param name="alpha">overall opacity of the brush</param>
        /// <returns></returns>
        public static byte[] CreateBrushLookupTable(int radius, float hardness, int minValue, float alpha)
        {
            // The length covers the farthest distance CreateBrush looks up, the corner of the
            // square at sqrt(2)*radius, plus margin. For radius 10: sqrt(2*121) = 15.56, plus 1 is
            // 16.56, ceiling 17, times 4 samples = 68 entries.
            int lookupTableSize = (int)(SamplesPerPixelForNewBrushes * Math.Ceiling((1 + Math.Sqrt(2 * (radius + 1) * (radius + 1)))));
            byte[] lookupTable = new byte[lookupTableSize];
            // Ring buffer of the four newest point samples, a quarter pixel apart; their mean is a
            // box filter one pixel wide, which softens the stepped edge of the falloff.
            double[] readings = new double[SamplesPerPixelForNewBrushes];
            double simpleAverage = 0;
            double power;

            // Hardness sets the exponent applied to distance/radius before BrushHalo: hardness 0
            // gives 0.4, 0.5 gives 0.8 and 0.9 gives 4. A larger exponent keeps the ratio near 0
            // until close to the rim, so the value stays near 1 and drops sharply at the edge.
            if (hardness > 0.99999)
            {
                // Near hardness 1 the formula would divide by almost zero, so a fixed large
                // exponent stands in and gives a nearly hard edge.
                power = 10000;
            }
            else
            {
                power = .4 / (1 - hardness);
            }

            double currentDistance = 0;

            // Share of the 0..255 range above minValue. Each output is compressed into
            // minValue..255: minValue 51 gives 0.8, so a raw 255 stays 255 and a raw 0 becomes 51.
            double colorRatio = (255 - minValue) / 255.0;
            for (int i = 0; i < SamplesPerPixelForNewBrushes; i++)
            {
                // Primes the buffer with samples at 0.375, 0.125, 0.125 and 0.375 pixels, so the
                // first table entry averages across the centre. currentDistance ends at 0.375,
                // where the main loop takes over.
                currentDistance = Math.Abs((i + 0.5) / SamplesPerPixelForNewBrushes - 0.5);
                // Beyond the radius the falloff is 0; inside it, distance/radius runs 0..1 through
                // the right half of BrushHalo. With radius 0 every sample lands here, the while
                // loop never runs and every entry of the table stays 0.
                if (currentDistance > radius)
                {
                    readings[i] = 0;
                }
                else
                {
                    readings[i] = BrushHalo(Math.Pow(currentDistance / radius, power));
                }
                simpleAverage += readings[i];
            }

            int j = 0;
            // Keeps stepping a quarter pixel at a time until past the radius and until all four
            // buffered samples are zero, so the last entries fade out over one pixel instead of
            // stopping abruptly.
            while (currentDistance < radius || simpleAverage > 0.00001)
            {
                // Sliding window: the oldest reading is subtracted, replaced by the sample at
                // currentDistance and the new one added, so simpleAverage stays the sum of the
                // four newest readings without summing them again.
                simpleAverage -= readings[j % SamplesPerPixelForNewBrushes];
                if (currentDistance > radius)
                {
                    readings[j % SamplesPerPixelForNewBrushes] = 0;
                }
                else
                {
                    readings[j % SamplesPerPixelForNewBrushes] = BrushHalo(Math.Pow(currentDistance / radius, power));
                }
                simpleAverage += readings[j % SamplesPerPixelForNewBrushes];

                double brushValue;
                // simpleAverage is a sum of four readings, so dividing by 4 gives their mean; with
                // alpha 1 and a full centre the mean is 1 and this yields 255.
                brushValue = (alpha * simpleAverage * 255 / SamplesPerPixelForNewBrushes);

                brushValue = (brushValue * colorRatio) + minValue;
                // The cast truncates toward zero. CreateBrush reads entry j for pixels whose
                // distance from the centre lies in j/4 up to j/4 + 0.25.
                lookupTable[j] = (byte)brushValue;
                currentDistance += 1.0 / SamplesPerPixelForNewBrushes;
                ++j;
            }

            return lookupTable;
        }

        /// <summary>
        /// Produces a circular brush face from the brush lookup table.
        /// </summary>        
        /// <returns></returns>
        public static byte[] CreateBrush(int size, float hardness, int minValue, float alpha)
        {
            // size 21 gives radius 10 and a centre at index 10*21 + 10 = 220. An even size such as
            // 4 gives radius 1, so only the 3x3 block around (1,1) is filled and the last row and
            // column stay 0.
            int radius = (size - 1) >> 1;
            byte[] brushFace = new byte[size * size];
            int centerIndex = radius * size + radius;

            //create lookup table
            byte[] lookupTable = CreateBrushLookupTable(radius, hardness, minValue, alpha);


            // Only rows y = 0..radius are computed. Writing both centre+index and centre-index
            // mirrors each value through the centre and fills the upper rows by point symmetry.
            // Row y=0 is written from both sides with equal values.
            for (int y = 0; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {                    
                    float distance = (float)Math.Sqrt(x * x + y * y);

                    // index is a signed offset from the centre: x=-3, y=2 at size 21 gives 2*21 -
                    // 3 = 39, so the pixels at centre+39 and centre-39 receive the same value.
                    int index = y * size + x;
                    // Multiplying the distance by 4 selects the quarter-pixel band. The corner
                    // distance sqrt(2)*radius stays below the table length, which is built from
                    // radius+1 plus one pixel.
                    byte brushValue = lookupTable[(int)(distance * SamplesPerPixelForNewBrushes)];
                    brushFace[centerIndex + index] = brushValue;
                    brushFace[centerIndex - index] = brushValue;
                }
            }
            return (brushFace);
        }

        /// <summary>
        /// Resamples a source opacity face to width x height by bilinear interpolation and
        /// multiplies each result by alpha/255, returning a new byte array.
        /// </summary>
        public static byte[] CreateBrush(OpacityBitmap sourceFace, int width, int height, byte alpha)
        {
            int destInd;
            int pixelCount = width * height;
            byte[] map = new byte[pixelCount];

            // The parameters give the output size; the next two lines reuse width and height for
            // the source size, which all index math below works in.
            int destWidth = width;
            int destHeight = height;

            width = sourceFace.Width;
            height = sourceFace.Height;

            byte[] data = sourceFace.Data;
            // Source pixels per output pixel. Shrinking a 100-wide face to 50 gives 2.0, so output
            // column c samples source x = 2c.
            float widthRatio = (float)width / destWidth;
            float heightRatio = (float)height / destHeight;

            //variables for bilinear stuff
            float sourceX;
            float sourceY = 0.0f;
            destInd = 0;
            for (int row = 0; row < destHeight; ++row)
            {
                sourceX = 0.0f;
                for (int col = 0; col < destWidth; ++col)
                {

                    // left and up are the integer source cell; realLeft and realUp are the
                    // fractional position inside it, used as bilinear weights.
                    int left = (int)sourceX;
                    int up = (int)sourceY;
                    float realLeft = sourceX - left;
                    float realUp = sourceY - up;
                    int lindex = left + 1;
                    int uindex = up + 1;

                    // On the last source row or column the lower or right neighbour is clamped to
                    // the pixel itself, so reads stay inside data and the weights blend that pixel
                    // with itself.
                    if (uindex >= height)
                    {
                        uindex = up;
                    }
                    if (lindex >= width)
                    {
                        lindex = left;
                    }
                    int up_left_alpha = data[up * width + left];
                    int up_right_alpha = data[up * width + lindex];
                    int low_left_alpha = data[uindex * width + left];
                    int low_right_alpha = data[uindex * width + lindex];

                    // Interpolates along each of the two rows, then between them: up_left 0,
                    // up_right 100 and realLeft 0.25 give top = 25.
                    float top = up_left_alpha + (realLeft * (up_right_alpha - up_left_alpha));
                    float bottom = low_left_alpha + (realLeft * (low_right_alpha - low_left_alpha));

                    byte color = (byte)(top + realUp * (bottom - top));

                    // 32897/2^23 is slightly above 1/255, by about 0.0015%, so x*32897>>23 divides
                    // a product of two bytes by 255 in integers. Color 200 and alpha 128 give
                    // 25600/255 = 100.4, stored as 100. Even 255*255*32897 = 2,139,127,425 still
                    // fits in a signed int, and 255*255 maps exactly to 255.
                    map[destInd] = (byte)((color * alpha * 32897 >> 23));
                    ++destInd;
                    sourceX += widthRatio;
                }
                sourceY += heightRatio;
            }

            return (map);
        }

        /// <summary>
        /// Writes the same packed colour into every element of the bitmap's pixel array; the colour
        /// is stored as given, with no conversion.
        /// </summary>
        public static void FillWriteableBitmap(WriteableBitmap bitmap, int color)
        {
            int[] bitmapPixels = bitmap.Pixels;
            int bitmapLength = bitmapPixels.Length;

            for (int i = 0; i < bitmapLength; ++i)
            {
                bitmapPixels[i] = color;
            }

        }

        /// <summary>
        /// creates a copy of the bitmap
        /// </summary>
        public static WriteableBitmap Copy(WriteableBitmap source)
        {
            // The new bitmap has the same size and receives an element-by-element copy of the
            // pixel array, so later edits to one bitmap do not touch the other.
            WriteableBitmap newWB = new WriteableBitmap(source.PixelWidth, source.PixelHeight);
            Array.Copy(source.Pixels, 0, newWB.Pixels, 0, source.Pixels.Length);
            return (newWB);
        }
        
        /// <summary>
        /// Works in place: each partly transparent pixel has its colour channels divided by its
        /// alpha, turning premultiplied colour into straight colour.
        /// </summary>
        public static void CompensateForRender(int[] bitmapPixels)
        {
            int length = bitmapPixels.Length;
            for (int i = 0; i < length; ++i)
            {
                uint color = (uint)bitmapPixels[i];

                double a = (color >> 24) & 0xff;
                // Alpha 255 needs no change and alpha 0 would divide by zero, so both are left as
                // they are.
                if (a != 255 && a != 0)
                {
                    double r1 = (color >> 16) & 0xff;
                    double g1 = (color >> 8) & 0xff;
                    double b1 = (color) & 0xff;

                    // Alpha 128 gives a ratio of 1.992; a red of 64 becomes 127.5, which
                    // Math.Round takes to 128 because ties go to the even value.
                    double ratio = 255 / a;
                    uint r = (uint)Math.Round(r1 * ratio);
                    uint g = (uint)Math.Round(g1 * ratio);
                    uint b = (uint)Math.Round(b1 * ratio);

                    // A channel larger than its alpha would exceed 255 after scaling, so each
                    // channel is capped.
                    if (r > 255)
                        r = 255;
                    if (g > 255)
                        g = 255;
                    if (b > 255)
                        b = 255;

                    // The original alpha byte is kept and the three colour bytes are replaced; &
                    // binds tighter than |.
                    bitmapPixels[i] = (int)color & unchecked((int)0xff000000) | (int)r << 16 | (int)g << 8 | (int)b;

                }
            }
        }

        //this method inverts the alpha at the successful end
        public static void ClipAndBlitInvertAlpha(WriteableBitmap source, WriteableBitmap dest, WriteableBitmap destInverseAlpha, int x, int y)
        {
            // Composites source over dest at (x,y) with premultiplied source-over, clipped to
            // dest, and keeps destInverseAlpha equal to dest with every alpha byte flipped from a
            // to 255-a. destInverseAlpha is indexed with dest's layout.
            int xd = dest.PixelWidth;
            int yd = dest.PixelHeight;
            int[] paintFace = dest.Pixels;
            int xs = source.PixelWidth;
            int ys = source.PixelHeight;
            int[] brushFace = source.Pixels;

            //inverse alpha
            int[] inverseAlphaPaint = destInverseAlpha.Pixels;

            // xend and yend start as the exclusive end of the source in dest coordinates and are
            // clipped to dest below.
            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            // A negative x starts reading at source column -x, so a brush hanging off the left
            // edge draws from its first visible column; otherwise the source starts at column 0
            // and dest at column x. The same applies to rows.
            int startxs;
            int startyd;
            int startxsour;
            int startysour;

            if (x < 0)
            {
                startxs = 0;
                startxsour = -x;
            }
            else
            {
                startxs = x;
                startxsour = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startysour = -y;
            }
            else
            {
                startyd = y;
                startysour = 0;
            }
            // Right and bottom ends are capped at the dest size. If the whole source lies past the
            // left or top edge, xend or yend is at most 0 and the loops below run zero times.
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }

            int width = xend - startxs;
            int height = yend - startyd;

            int xSource = startxsour + width;
            int ySource = startysour + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxsour;
            int srcRow = startysour;
            int temp = 0;

            int Asrc = 0, As = 0;
            int Rsrc = 0, Rd = 0;
            int Gsrc = 0, Gd = 0;
            int Bsrc = 0, Bd = 0;

            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxsour;

                for (int xind = startxs; xind < xend; ++xind)
                {
                    // srcRow*xs + srcind addresses the source pixel that lands on dest (xind,
                    // yind); a packed value of 0 is fully empty and leaves dest as it is.
                    int src = brushFace[srcRow * xs + srcind];

                    if (src == 0)
                        srcind += 1;
                    else
                    {
                        Asrc = (src >> 24) & 0xff;

                        // A fully opaque source pixel replaces dest outright, and the inverse copy
                        // receives it with alpha 0.
                        if (Asrc == 255)
                        {
                            paintFace[yind * xd + xind] = src;
                            inverseAlphaPaint[yind * xd + xind] = src ^ unchecked((int)0xff000000);
                            srcind += 1;
                        }
                        else
                        {
                            Rsrc = (src >> 16) & 0xff;
                            Gsrc = (src >> 8) & 0xff;
                            Bsrc = (src) & 0xff;

                            temp = paintFace[yind * xd + xind];
                            // Premultiplied source-over, alpha included: out = src +
                            // dst*(255-Asrc)/255. Asrc 128 over Adest 255 gives 128 + 255*127/255
                            // = 255.
                            int Adest = (temp >> 24) & 0xff;

                            //compute the alpha to blit:
                            As = (Asrc + ((Adest * (255 - Asrc) * 32897 >> 23)));
                            {
                                Rd = ((temp >> 16) & 0xff);
                                Gd = ((temp >> 8) & 0xff);
                                Bd = ((temp) & 0xff);
                                Rsrc = Rsrc + ((Rd * (255 - Asrc) * 32897 >> 23));
                                Gsrc = Gsrc + ((Gd * (255 - Asrc) * 32897 >> 23));
                                Bsrc = Bsrc + ((Bd * (255 - Asrc) * 32897 >> 23));
                            }
                            // When both inputs are premultiplied, so no channel exceeds its alpha,
                            // each sum stays within 0..255 and the repacked fields do not overlap.
                            temp = As << 24 | Rsrc << 16 | Gsrc << 8 | Bsrc;
                            paintFace[yind * xd + xind] = temp;
                            inverseAlphaPaint[yind * xd + xind] = temp ^ unchecked((int)0xff000000);
                            srcind += 1;

                        }
                    }
                }
                // The source moves down one row per dest row; srcind restarts at the clipped
                // source column on each row.
                srcRow++;
            }

            // This pass rewrites every pixel of destInverseAlpha from dest, not only the stamped
            // area, so after any call that gets this far the two match exactly; the early returns
            // leave destInverseAlpha untouched.
            int length = paintFace.Length;
            //invert
            for (int i = 0; i < length; i++)
                inverseAlphaPaint[i] = paintFace[i] ^ unchecked((int)0xff000000);

        }

        /// <summary>
        /// Adds the brush alpha to the opacity mask and marks the touched pixels dirty
        /// </summary>
        public static void DrawOpacityAdd(int x, int y, PaintBrushFace brush, int[] destPixels, int destWidth, int destHeight)
        {
            // Stamps the brush's alpha into an int opacity mask laid out like a destWidth x
            // destHeight bitmap, clipped to its bounds; the brush's colour bytes are not used.
            int brushWidth = brush.Width;
            int brushHeight = brush.Height;
            int[] brushPixels = brush.Data;

            int xend = x + brushWidth;
            int yend = y + brushHeight;

            //early fail and success detection
            if (x >= destWidth)
                return;
            if (y >= destHeight)
                return;

            #region Start Point Calculations

            int destBrushStartX;
            int destBrushStartY;
            int brushStartX;
            int brushStartY;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                destBrushStartX = 0;
                brushStartX = -x;
            }
            else
            {
                destBrushStartX = x;
                brushStartX = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                destBrushStartY = 0;
                brushStartY = -y;
            }
            else
            {
                destBrushStartY = y;
                brushStartY = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > destWidth)
            {
                xend = destWidth;
            }
            if (yend > destHeight)
            {
                yend = destHeight;
            }

            #endregion
            // Row strides: after each clipped row the brush index skips the brush's unused columns
            // and the dest index skips to the same column on the next row. A brush 20 wide with 15
            // visible on a 100-wide mask adds 5 and 85.
            int validBrushPixelsX = xend - destBrushStartX;
            int leftOverBrushX = brushWidth - validBrushPixelsX;
            int leftOverDestX = destWidth - validBrushPixelsX;
            int validBrushPixelsY = yend - destBrushStartY;
            // testX and testY are the end of the visible region in brush coordinates; either being
            // negative ends the call with nothing drawn.
            int testX = brushStartX + validBrushPixelsX;
            int testY = brushStartY + validBrushPixelsY;

            if (testX < 0)
                return;
            if (testY < 0)
                return;

            int brushPixel = 0;
            int alpha = 0;
            // Both indices begin at the first visible pixel and then advance together, one pixel
            // at a time.
            int brushSourceIndex = brushStartX + brushStartY * brushWidth;
            int destPixelIndex = destBrushStartX + destBrushStartY * destWidth;

            for (int currentY = destBrushStartY; currentY < yend; ++currentY)
            {
                for (int currentX = destBrushStartX; currentX < xend; ++currentX)
                {
                    brushPixel = brushPixels[brushSourceIndex];
                    // A brush pixel of 0 contributes nothing, so both indices just move on.
                    if (brushPixel == 0)
                    {
                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                    else
                    {
                        // The cast to byte keeps the low 8 bits of the shifted value, which is the
                        // brush's alpha byte whatever the sign.
                        alpha = (byte)(brushPixel >> 24);
                        // Adds without a cap, so repeated stamps can push a mask value past 255;
                        // the post passes cap it later. + binds tighter than |, so the dirty flag
                        // is cleared, alpha added, then the flag set on the sum.
                        destPixels[destPixelIndex] = (destPixels[destPixelIndex] & NOT_DIRTY_BIT) + alpha | DIRTY_BIT;

                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                }
                brushSourceIndex += leftOverBrushX;
                destPixelIndex += leftOverDestX;
            }
        }

        /// <summary>
        /// Blends the brush alpha up into the opacity mask and marks the touched pixels dirty
        /// </summary>
        public static void DrawOpacityBlendUp(int x, int y, PaintBrushFace brush, int[] destPixels, int destWidth, int destHeight)
        {
            // Same clipping and walk as DrawOpacityAdd, but joins brush alpha with the mask as a +
            // old - old*a/255, which rises toward 255 without passing it for inputs in 0..255.
            int brushWidth = brush.Width;
            int brushHeight = brush.Height;
            int[] brushPixels = brush.Data;

            int xend = x + brushWidth;
            int yend = y + brushHeight;

            //early fail and success detection
            if (x >= destWidth)
                return;
            if (y >= destHeight)
                return;

            #region Start Point Calculations

            int destBrushStartX;
            int destBrushStartY;
            int brushStartX;
            int brushStartY;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                destBrushStartX = 0;
                brushStartX = -x;
            }
            else
            {
                destBrushStartX = x;
                brushStartX = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                destBrushStartY = 0;
                brushStartY = -y;
            }
            else
            {
                destBrushStartY = y;
                brushStartY = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > destWidth)
            {
                xend = destWidth;
            }
            if (yend > destHeight)
            {
                yend = destHeight;
            }

            #endregion
            int validBrushPixelsX = xend - destBrushStartX;
            int leftOverBrushX = brushWidth - validBrushPixelsX;
            int leftOverDestX = destWidth - validBrushPixelsX;
            int validBrushPixelsY = yend - destBrushStartY;
            int testX = brushStartX + validBrushPixelsX;
            int testY = brushStartY + validBrushPixelsY;

            if (testX < 0)
                return;
            if (testY < 0)
                return;

            int brushPixel = 0;
            int alpha = 0;
            int brushSourceIndex = brushStartX + brushStartY * brushWidth;
            int destPixelIndex = destBrushStartX + destBrushStartY * destWidth;

            for (int currentY = destBrushStartY; currentY < yend; ++currentY)
            {
                for (int currentX = destBrushStartX; currentX < xend; ++currentX)
                {
                    brushPixel = brushPixels[brushSourceIndex];
                    if (brushPixel == 0)
                    {
                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                    else
                    {
                        alpha = (byte)(brushPixel >> 24);
                        // A full brush alpha sets the mask straight to 255 with the dirty flag.
                        if (alpha == 255)
                        {
                            destPixels[destPixelIndex] = DIRTY_AND_MAX_OPACITY;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                        else
                        {
                            int oldColor = destPixels[destPixelIndex] & NOT_DIRTY_BIT;
                            // old 128 and a 128 give 128 + 128 - 64 = 192. Addition and
                            // subtraction bind tighter than |, so the flag is ORed onto the final
                            // value.
                            destPixels[destPixelIndex] = alpha + oldColor - ((oldColor * alpha * 32897 >> 23)) | DIRTY_BIT;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                    }
                }
                brushSourceIndex += leftOverBrushX;
                destPixelIndex += leftOverDestX;
            }
        }

        /// <summary>
        /// Reduces the opacity mask by the brush alpha and marks the touched pixels dirty
        /// </summary>
        public static void EraseOpacityBlendDown(int x, int y, PaintBrushFace brush, int[] destPixels, int destWidth, int destHeight)
        {
            // Same clipping and walk as DrawOpacityAdd, but scales the mask down by brush alpha:
            // new = old*(256-a)/256.
            int brushWidth = brush.Width;
            int brushHeight = brush.Height;
            int[] brushPixels = brush.Data;

            int xend = x + brushWidth;
            int yend = y + brushHeight;

            //early fail and success detection
            if (x >= destWidth)
                return;
            if (y >= destHeight)
                return;

            #region Start Point Calculations

            int destBrushStartX;
            int destBrushStartY;
            int brushStartX;
            int brushStartY;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                destBrushStartX = 0;
                brushStartX = -x;
            }
            else
            {
                destBrushStartX = x;
                brushStartX = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                destBrushStartY = 0;
                brushStartY = -y;
            }
            else
            {
                destBrushStartY = y;
                brushStartY = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > destWidth)
            {
                xend = destWidth;
            }
            if (yend > destHeight)
            {
                yend = destHeight;
            }

            #endregion
            int validBrushPixelsX = xend - destBrushStartX;
            int leftOverBrushX = brushWidth - validBrushPixelsX;
            int leftOverDestX = destWidth - validBrushPixelsX;
            int validBrushPixelsY = yend - destBrushStartY;
            int testX = brushStartX + validBrushPixelsX;
            int testY = brushStartY + validBrushPixelsY;

            if (testX < 0)
                return;
            if (testY < 0)
                return;

            int brushPixel = 0;
            int alpha = 0;
            int brushSourceIndex = brushStartX + brushStartY * brushWidth;
            int destPixelIndex = destBrushStartX + destBrushStartY * destWidth;

            for (int currentY = destBrushStartY; currentY < yend; ++currentY)
            {
                for (int currentX = destBrushStartX; currentX < xend; ++currentX)
                {
                    brushPixel = brushPixels[brushSourceIndex];
                    if (brushPixel == 0)
                    {
                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                    else
                    {
                        alpha = (byte)(brushPixel >> 24);
                        if (alpha == 255)
                        {
                            // Full brush alpha clears the mask to 0 and marks it dirty.
                            destPixels[destPixelIndex] = DIRTY_BIT;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                        else
                        {
                            // old 200 and a 64 give 192*200 >> 8 = 150. A brush alpha byte of 0
                            // gives 256*old >> 8 and leaves old unchanged; using 256 makes the
                            // shift an exact divide.
                            destPixels[destPixelIndex] = (((256 - alpha) * (destPixels[destPixelIndex] & NOT_DIRTY_BIT)) >> 8) | DIRTY_BIT;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                    }
                }
                brushSourceIndex += leftOverBrushX;
                destPixelIndex += leftOverDestX;
            }
        }

        public static void ApplyOpacityPostAdd(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            // Recomputes target pixels in [from, to) whose mask entry carries the dirty flag; the
            // range lets a caller process part of the image per call. All four arrays are indexed
            // up to to-1.
            int[] destPixels = target.Pixels;

            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];
                // Clean pixels are skipped, so only pixels touched by a DrawOpacity call since the
                // last pass are recomputed.
                if ((opacity & DIRTY_BIT) != 0)
                {
                    // Every branch below writes the plain value back into the mask, which clears
                    // the flag until the pixel is drawn again.
                    opacity &= NOT_DIRTY_BIT;
                    int pen = updatedBitmap[currentPixel];
                    int nonTransparency = (pen >> 24) & 0xff;
                    // Values above 255 from additive stamping are capped at 255; when the pen
                    // pixel is also opaque, the result is the pen pixel itself.
                    if (opacity >= 255)
                    {
                        opacityMask[currentPixel] = opacity = 255;
                        if (nonTransparency == 255)
                        {
                            destPixels[currentPixel] = pen;
                            continue;
                        }
                    }

                    opacityMask[currentPixel] = opacity;

                    int origPixel = origBitmap[currentPixel];

                    int r = (pen >> 16) & 0xff;
                    int g = (pen >> 8) & 0xff;
                    int b = (pen) & 0xff;

                    int a = (origPixel >> 24) & 0xff;
                    int or = (origPixel >> 16) & 0xff;
                    int og = (origPixel >> 8) & 0xff;
                    int ob = (origPixel) & 0xff;

                    // A partly transparent pen pixel lowers the weight: mask 255 with pen alpha
                    // 128 gives 128.
                    if (nonTransparency != 255)
                        opacity = (opacity * nonTransparency * 32897 >> 23);

                    // Linear blend from the original toward the pen with weight opacity/255:
                    // original red 100, pen red 200 and opacity 64 give 100 + 100*64/255 = 125.
                    // Alpha moves from the original's alpha toward 255 with the same weight.
                    destPixels[currentPixel] = unchecked((a + (((255 - a) * opacity * 32897 >> 23)))    << 24 | 
                                                               (or + (((r - or) * opacity * 32897 >> 23)))     << 16 |
                                                               (og  + (((g - og) * opacity * 32897 >> 23)))     << 8  |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyOpacityPostAddOpaque(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            // Opaque form of ApplyOpacityPostAdd: the pen's alpha is not read, blended pixels get
            // alpha 255, and a mask at or above 255 copies the pen pixel as it stands.
            int[] destPixels = target.Pixels;

            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];
                if ((opacity & DIRTY_BIT) != 0)
                {
                    opacity &= NOT_DIRTY_BIT;
                    int pen = updatedBitmap[currentPixel];
                    if (opacity >= 255)
                    {
                        opacityMask[currentPixel] = 255;
                        destPixels[currentPixel] = pen;
                        continue;
                    }

                    opacityMask[currentPixel] = opacity;

                    int origPixel = origBitmap[currentPixel];

                    int r = (pen >> 16) & 0xff;
                    int g = (pen >> 8) & 0xff;
                    int b = (pen) & 0xff;

                    int or = (origPixel >> 16) & 0xff;
                    int og = (origPixel >> 8) & 0xff;
                    int ob = (origPixel) & 0xff;

                    // Same per-channel blend as the method above, with the alpha byte fixed at
                    // 0xff.
                    destPixels[currentPixel] = unchecked((int)0xff000000 | 
                                                               (or + (((r - or) * opacity * 32897 >> 23)))     << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23)))     << 8  |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyOpacityPostAddOpaque(int[] opacityMask, int ur, int ug, int ub, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            int[] destPixels = target.Pixels;

            // The solid colour is packed once with alpha 255 and written as is wherever the mask
            // has reached 255; elsewhere the original is blended toward (ur, ug, ub).
            int alphaRGB = (unchecked((int)0xff000000) | (ur << 16) | (ug << 8) | (ub));

            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];
                if ((opacity & DIRTY_BIT) != 0)
                {
                    opacity &= NOT_DIRTY_BIT;
                    {
                        if (opacity >= 255)
                        {
                            opacityMask[currentPixel] = 255;
                            destPixels[currentPixel] = alphaRGB;
                        }
                        else
                        {
                            opacityMask[currentPixel] = opacity;

                            int origPixel = origBitmap[currentPixel];
                            int or = (origPixel >> 16) & 0xff;
                            int og = (origPixel >> 8) & 0xff;
                            int ob = (origPixel) & 0xff;
                            destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                                       (or + (((ur - or) * opacity * 32897 >> 23))) << 16 |
                                                                       (og + (((ug - og) * opacity * 32897 >> 23))) << 8 |
                                                                       (ob + (((ub - ob) * opacity * 32897 >> 23))));
                        }
                    }
                }
            }
        }

        public static void ApplyOpacityPostAddOpaqueGradient(int[] opacityMask, int[] updatedColorMap, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            // The mask value itself indexes updatedColorMap, so the map's length sets the cap:
            // values at or beyond Length-1 are stored as Length-1 and take the last colour.
            int[] destPixels = target.Pixels;

            int opacity, origPixel;

            // DrawOpacityAdd can push the mask past 255, so with a map longer than 256 entries
            // further stroking keeps selecting later colours.
            int maxVal = updatedColorMap.Length - 1;

            int mapColor;
            int r, g, b;
            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {
                opacity = opacityMask[currentPixel];
                if ((opacity & DIRTY_BIT) != 0)
                {
                    opacity &= NOT_DIRTY_BIT;
                    if (opacity >= maxVal)
                    {
                        opacityMask[currentPixel] = maxVal;
                        destPixels[currentPixel] = updatedColorMap[maxVal];
                    }
                    else
                    {
                        mapColor = updatedColorMap[opacity];
                        // From 255 up to the last index the map colour is written directly; below
                        // 255 it is blended over the original with weight opacity/255 and alpha
                        // 255.
                        if (opacity >= 255)
                        {
                            destPixels[currentPixel] = mapColor;
                        }
                        else
                        {
                            opacityMask[currentPixel] = opacity;

                            origPixel = origBitmap[currentPixel];

                            r = (byte)(mapColor >> 16);
                            g = (byte)(mapColor >> 8);
                            b = (byte)(mapColor);

                            int or = (origPixel >> 16) & 0xff;
                            int og = (origPixel >> 8) & 0xff;
                            int ob = (origPixel) & 0xff;

                            destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                                       (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                                       (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                                       (ob + (((b - ob) * opacity * 32897 >> 23))));
                        }
                    }
                }
            }
        }

        public static void ApplyOpacityPostSubtract(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            // Pass used after the mask has been lowered: a dirty pixel whose mask reached 0
            // reverts to the original pixel, and any other dirty pixel is blended toward the
            // updated pixel with its remaining weight.
            int[] destPixels = target.Pixels;

            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {                
                int opacity = opacityMask[currentPixel];
                if ((opacity & DIRTY_BIT) != 0)
                {
                    opacity &= NOT_DIRTY_BIT;
                    // Any value at or below 0 is stored as 0 and the original pixel is restored.
                    if (opacity <= 0)
                    {
                        opacityMask[currentPixel] = 0;
                        destPixels[currentPixel] = origBitmap[currentPixel];
                        continue;
                    }

                    opacityMask[currentPixel] = opacity;

                    int origPixel = origBitmap[currentPixel];
                    
                    int resultPixel = updatedBitmap[currentPixel];

                    int ua = (resultPixel >> 24) & 0xff;

                    int r = (resultPixel >> 16) & 0xff;
                    int g = (resultPixel >> 8) & 0xff;
                    int b = (resultPixel) & 0xff;

                    int oa = (origPixel >> 24) & 0xff;
                    int or = (origPixel >> 16) & 0xff;
                    int og = (origPixel >> 8) & 0xff;
                    int ob = (origPixel) & 0xff;

                    // As in the add pass, a partly transparent updated pixel lowers the weight.
                    if (ua != 255)
                        opacity = (opacity * ua * 32897 >> 23);

                    destPixels[currentPixel] = unchecked((oa + (((255 - oa) * opacity * 32897 >> 23))) << 24 |
                                                               (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyOpacityPostSubtractOpaque(int[] opacityMask, int ur, int ug, int ub, int[] origBitmap, SilverlightBitmap target, int from, int to)
        {
            // Solid-colour, opaque form of the subtract pass: weight 0 restores the original
            // pixel, and any other dirty pixel is blended toward (ur, ug, ub) with alpha 255.
            int[] destPixels = target.Pixels;

            for (int currentPixel = from; currentPixel < to; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];                
                if ((opacity & DIRTY_BIT) != 0)
                {
                    opacity &= NOT_DIRTY_BIT;
                    {
                        if (opacity <= 0)
                        {
                            opacityMask[currentPixel] = 0;

                            destPixels[currentPixel] = origBitmap[currentPixel];
                        }
                        else
                        {
                            opacityMask[currentPixel] = opacity;

                            int origPixel = origBitmap[currentPixel];

                            int or = (origPixel >> 16) & 0xff;
                            int og = (origPixel >> 8) & 0xff;
                            int ob = (origPixel) & 0xff;
                            destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                                       (or + (((ur - or) * opacity * 32897 >> 23))) << 16 |
                                                                       (og + (((ug - og) * opacity * 32897 >> 23))) << 8 |
                                                                       (ob + (((ub - ob) * opacity * 32897 >> 23))));
                        }
                    }
                }
            }
        }

        public static void SetGradientMap(int color1, int color2, int[] map)
        {
            // Fills map with a ramp from color1 to color2 whose position grows with the square of
            // the index, so colours stay near color1 for low indices and change faster toward the
            // end.
            int r1 = (color1 >> 16) & 0xFF;
            int g1 = (color1 >> 8) & 0xFF;
            int b1 = (color1) & 0xFF;

            int r2 = (color2 >> 16) & 0xFF;
            int g2 = (color2 >> 8) & 0xFF;
            int b2 = (color2) & 0xFF;

            int numElements = map.Length;
            for (int i = 0; i < numElements; ++i)
            {
                // value/numElements equals (i/numElements)^2 in integers. With 256 entries, i=128
                // gives value 64, a quarter of the way; the last entry, i=255, gives 254, so it
                // ends 254/256 of the way to color2.
                int value = i * i / numElements;
                int r = r1 + (((r2 - r1) * value) / numElements);
                int g = g1 + (((g2 - g1) * value) / numElements);
                int b = b1 + (((b2 - b1) * value) / numElements);

                // Every entry is opaque, whatever the alpha bytes of color1 and color2.
                map[i] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
            }
        }
    

        /// <summary>
        /// Blends two bitmaps with the same opacity for all pixels
        /// </summary>
        /// <param name="opacity"></param>
        /// <param name="updatedBitmap"></param>
        /// <param name="origBitmap"></param>
        /// <param name="target"></param>
        public static void ApplyOpacity(int opacity, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target)
        {
            // Blends the whole image with one weight. 0 and 255 copy an entire array with
            // Array.Copy, which keeps the source's own alpha and throws if that source is shorter
            // than target.Pixels; other weights blend each pixel and set alpha 255.
            int[] destPixels = target.Pixels;
            int length = destPixels.Length;

            if (opacity == 0)
            {
                Array.Copy(origBitmap, destPixels, length);
                return;
            }

            if (opacity == 255)
            {
                Array.Copy(updatedBitmap, destPixels, length);
                return;
            }

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                int originalColor = origBitmap[currentPixel];
                 int updatedColor = updatedBitmap[currentPixel];
                
                int r = (updatedColor >> 16) & 0xff;
                int g = (updatedColor >> 8) & 0xff;
                int b = (updatedColor) & 0xff;

                int or = (originalColor >> 16) & 0xff;
                int og = (originalColor >> 8) & 0xff;
                int ob = (originalColor) & 0xff;

                destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                           (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                           (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                           (ob + (((b - ob) * opacity * 32897 >> 23))));
            }
        }

        public static void ApplyOpacityMask(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target)
        {
            // Blends every pixel by its own mask entry, used directly as a 0..255 weight; 0 keeps
            // the original pixel and 255 takes the updated one.
            int[] destPixels = target.Pixels;
            int length = destPixels.Length;

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];

                // Exact 0 and 255 skip the arithmetic and keep the copied pixel's own alpha, while
                // blended pixels get alpha 255.
                if (opacity == 0)
                {
                    destPixels[currentPixel] = origBitmap[currentPixel];
                }
                else if(opacity == 255)
                {
                    destPixels[currentPixel] = updatedBitmap[currentPixel];
                }
                else
                {
                    int originalColor = origBitmap[currentPixel];
                    int updatedColor = updatedBitmap[currentPixel];

                    int r = (updatedColor >> 16) & 0xff;
                    int g = (updatedColor >> 8) & 0xff;
                    int b = (updatedColor) & 0xff;

                    int or = (originalColor >> 16) & 0xff;
                    int og = (originalColor >> 8) & 0xff;
                    int ob = (originalColor) & 0xff;

                    destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                               (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyInverseOpacityMask(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target)
        {
            int[] destPixels = target.Pixels;
            int length = destPixels.Length;

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                // The weight is 255 minus the mask, so a mask of 255 keeps the original, 0 takes
                // the updated pixel, and 64 gives weight 191.
                int opacity = 255 - opacityMask[currentPixel];

                if (opacity == 0)
                {
                    destPixels[currentPixel] = origBitmap[currentPixel];
                }
                else if (opacity == 255)
                {
                    destPixels[currentPixel] = updatedBitmap[currentPixel];
                }
                else
                {
                    int originalColor = origBitmap[currentPixel];
                    int updatedColor = updatedBitmap[currentPixel];

                    int r = (updatedColor >> 16) & 0xff;
                    int g = (updatedColor >> 8) & 0xff;
                    int b = (updatedColor) & 0xff;

                    int or = (originalColor >> 16) & 0xff;
                    int og = (originalColor >> 8) & 0xff;
                    int ob = (originalColor) & 0xff;

                    destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                               (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyOpacityMaskWithTransparency(int[] opacityMask, int[] updatedBitmap, int[] origBitmap, SilverlightBitmap target)
        {
            // Mask blend that keeps transparency: alpha moves from the original's alpha toward 255
            // by the weight, and a partly transparent updated pixel lowers the weight, as in
            // ApplyOpacityPostAdd.
            int[] destPixels = target.Pixels;
            int length = destPixels.Length;

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];

                if (opacity == 0)
                {
                    destPixels[currentPixel] = origBitmap[currentPixel];
                }
                else
                {
                    int pen = updatedBitmap[currentPixel];
                    int nonTransparency = (pen >> 24) & 0xff;
                    // Only a full mask over an opaque updated pixel is copied directly; a full
                    // mask over a translucent one still goes through the blend.
                    if (opacity == 255 && nonTransparency == 255)
                    {
                        destPixels[currentPixel] = pen;
                        continue;
                    }

                    int originalColor = origBitmap[currentPixel];                   

                    int r = (pen >> 16) & 0xff;
                    int g = (pen >> 8) & 0xff;
                    int b = (pen) & 0xff;

                    int a = (originalColor >> 24) & 0xff;
                    int or = (originalColor >> 16) & 0xff;
                    int og = (originalColor >> 8) & 0xff;
                    int ob = (originalColor) & 0xff;

                    if (nonTransparency != 255)
                        opacity = (opacity * nonTransparency * 32897 >> 23);

                    destPixels[currentPixel] = unchecked((a + (((255 - a) * opacity * 32897 >> 23))) << 24 |
                                                               (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        public static void ApplyOpacityMask(int[] opacityMask, int updatedColor, int[] origBitmap, SilverlightBitmap target)
        {
            // Single-colour form: the colour's channels are extracted once. A full mask writes
            // updatedColor with its own alpha byte, and partial masks blend with alpha 255.
            int[] destPixels = target.Pixels;
            int length = destPixels.Length;

            int opacity;
            int originalColor;            

            int r = (updatedColor >> 16) & 0xff;
            int g = (updatedColor >> 8) & 0xff;
            int b = (updatedColor) & 0xff;

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                opacity = opacityMask[currentPixel];

                if (opacity == 0)
                {
                    destPixels[currentPixel] = origBitmap[currentPixel];
                }
                else if(opacity == 255)
                {
                    destPixels[currentPixel] = updatedColor;
                }
                else
                {
                    originalColor = origBitmap[currentPixel];                   

                    int or = (originalColor >> 16) & 0xff;
                    int og = (originalColor >> 8) & 0xff;
                    int ob = (originalColor) & 0xff;

                    destPixels[currentPixel] = unchecked((int)0xff000000 |
                                                               (or + (((r - or) * opacity * 32897 >> 23))) << 16 |
                                                               (og + (((g - og) * opacity * 32897 >> 23))) << 8 |
                                                               (ob + (((b - ob) * opacity * 32897 >> 23))));
                }
            }
        }

        /// <summary>
        /// Fades every channel, alpha included, by the inverse of the opacity mask
        /// </summary>        
        public static void ApplyOpacityEraseToTransparent(int[] opacityMask, int[] origBitmap)
        {
            // Works in place on origBitmap with weight 255 minus the mask: a full mask clears the
            // pixel to 0, a zero mask leaves it, and anything in between scales alpha and colour
            // together, so a premultiplied pixel stays consistent.
            int length = origBitmap.Length;

            for (int currentPixel = 0; currentPixel < length; ++currentPixel)
            {
                int opacity = opacityMask[currentPixel];

                opacity = 255 - opacity;

                if (opacity == 0)
                {
                    origBitmap[currentPixel] = 0;
                }
                else if (opacity != 255)
                {                    
                    int originalColor = origBitmap[currentPixel];

                    int a = (originalColor >> 24) & 0xff;
                    int r = (originalColor >> 16) & 0xff;
                    int g = (originalColor >> 8) & 0xff;
                    int b = (originalColor) & 0xff;

                    // Pixel (alpha 200, red 100, green 50, blue 20) under mask 128 has weight 127,
                    // giving alpha 99, red 49, green 24 and blue 9.
                    origBitmap[currentPixel] = (a * opacity * 32897 >> 23) << 24 |
                                               (r * opacity * 32897 >> 23) << 16 |
                                               (g * opacity * 32897 >> 23) << 8 |
                                               (b * opacity * 32897 >> 23);
                }
            }
        }

        public static void ClipAndBlitRoundDown(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Premultiplied source-over of the brush face onto dest, clipped as in
            // ClipAndBlitInvertAlpha but without the inverse copy, using unsigned arithmetic.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxs;
            int startyd;
            int startxsour;
            int startysour;

            if (x < 0)
            {
                startxs = 0;
                startxsour = -x;
            }
            else
            {
                startxs = x;
                startxsour = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startysour = -y;
            }
            else
            {
                startyd = y;
                startysour = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }


            int width = xend - startxs;
            int height = yend - startyd;

            int xSource = startxsour + width;
            int ySource = startysour + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxsour;
            int srcRow = startysour;
            UInt32 temp = 0;
            UInt32 tempWork = 0;
            UInt32 Rsrc = 0;
            UInt32 Gsrc = 0;
            UInt32 Bsrc = 0;
            UInt32 As = 0;
            UInt32 Ad = 0;
            UInt32 Rd = 0;
            UInt32 Gd = 0;
            UInt32 Bd = 0;

            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxsour;

                for (int xind = startxs; xind < xend; ++xind)
                {
                    // A packed 0 is skipped; a brush pixel with alpha 255 replaces dest directly.
                    temp = (UInt32)brushFace[srcRow * xs + srcind];

                    if (temp == 0)
                    {
                        ++srcind;
                        continue;
                    }
                    As = temp >> 24;
                    if (As == 255)
                    {
                        paintFace[yind * xd + xind] = (int)temp;
                        ++srcind;
                        continue;
                    }

                    Rsrc = (temp >> 16) & 0xff;
                    Gsrc = (temp >> 8) & 0xff;
                    Bsrc = temp & 0xff;
                    temp = (UInt32)paintFace[yind * xd + xind];
                    Ad = temp >> 24;
                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = temp & 0xff;

                    // Dest is scaled by (255-As)/255 and the shift truncates, so the kept part
                    // rounds down: red 100 under As 128 keeps 100*127/255 = 49.8, stored as 49.
                    // ClipAndBlitRoundUp leaves 50 for the same input.
                    tempWork = (As + (Ad * (255 - As) * 32897 >> 23));
                    Rsrc = Rsrc + ((Rd * (255 - As)) * 32897 >> 23);
                    Gsrc = Gsrc + ((Gd * (255 - As)) * 32897 >> 23);
                    Bsrc = Bsrc + ((Bd * (255 - As)) * 32897 >> 23);

                    // Repacked with the composited alpha in the top byte.
                    temp = tempWork << 24 | Rsrc << 16 | Gsrc << 8 | Bsrc;
                    paintFace[yind * xd + xind] = (int)temp;
                    ++srcind;

                }
                srcRow++;
            }
        }

        
        /// <summary>
        /// This adds the brush colour to the destination per channel, clamped at 255, and sets
        /// alpha to 255.
        /// </summary>
        public static void ClipAndBlitHighlight(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Clipping follows the other blits, with dest starting at x or 0 and the source at 0
            // or -x.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;            

            #region End Point Calculations

            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxd, startyd, startxs, startys;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > xd)
            {
                xend = xd;
            }

            if (yend > yd)
            {
                yend = yd;
            }
            
            #endregion


            int width = xend - startxd;
            int height = yend - startyd;

            int xSource = startxs + width;
            int ySource = startys + height;

            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxs;
            int srcRow = startys;
            UInt32 Rsrc = 0;
            UInt32 Gsrc = 0;
            UInt32 Bsrc = 0;
            UInt32 temp = 0;         
            UInt32 Rd = 0;
            UInt32 Gd = 0;
            UInt32 Bd = 0;

            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxs;

                for (int xind = startxd; xind < xend; ++xind)
                {
                    temp = (UInt32)brushFace[srcRow * xs + srcind];

                    if (temp == 0)
                    {
                        ++srcind;
                        continue;
                    }

                    // Brush alpha is not read; the colour bytes are added as they are.
                    Rsrc = (temp >> 16) & 0xff;
                    Gsrc = (temp >> 8) & 0xff;
                    Bsrc = temp & 0xff;

                    temp = (UInt32)paintFace[yind * xd + xind];

                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = temp & 0xff;

                    // Red 200 plus 100 would be 300 and is capped at 255; unsigned arithmetic
                    // keeps every sum non-negative.
                    Rsrc = Rsrc + Rd;
                    if (Rsrc > 255)
                        Rsrc = 255;
                    Gsrc = Gsrc + Gd;
                    if (Gsrc > 255)
                        Gsrc = 255;
                    Bsrc = Bsrc + Bd;
                    if (Bsrc > 255)
                        Bsrc = 255;

                    paintFace[yind * xd + xind] = (int)unchecked(0xff000000 | Rsrc << 16 | Gsrc << 8 | Bsrc);

                    ++srcind;
                }
                srcRow++;
            }
        }
        
        public static void ClipAndBlitLight(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Additive light stamp: each dest channel gains a brightness term shared by all
            // channels plus that channel's own squared brush value, capped at 255, with alpha set
            // to 255.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxd;
            int startyd;
            int startxs = 0;
            int startys = 0;

            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }
            int width = xend - startxd;
            int height = yend - startyd;            

            int xSource = startxs + width;
            int ySource = startys + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxs;
            int srcRow = startys;
            UInt32 temp = 0;
            UInt32 Rsrc = 0;
            UInt32 Gsrc = 0;
            UInt32 Bsrc = 0;
            UInt32 Rd = 0;
            UInt32 Gd = 0;
            UInt32 Bd = 0;

            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxs;

                for (int xind = startxd; xind < xend; ++xind)
                {
                    temp = (UInt32)brushFace[srcRow * xs + srcind];

                    if (temp == 0)
                    {
                        ++srcind;
                        continue;
                    }

                    Rsrc = (temp >> 16) & 0xff;
                    Gsrc = (temp >> 8) & 0xff;
                    Bsrc = temp & 0xff;
                    temp = (UInt32)paintFace[yind * xd + xind];
                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = temp & 0xff;

                    // The three weights add up to 32768, so the shift by 15 gives a weighted
                    // average of the brush channels in 0..255, weighted most toward green.
                    UInt32 work = ((Rsrc * 0x1b36 + Gsrc * 0x5b8c + Bsrc * 0x093e) >> 15);
                    // Squaring and dividing by 256 keeps the term in 0..254 while shrinking low
                    // values: 128 becomes 64, 255 becomes 254.
                    work = (work * work) >> 8;

                    // A pure red brush of 255: work = 255*6966 >> 15 = 54, squared 11; red gains
                    // 11 + 254 and is capped at 255, while green and blue each gain 11.
                    Rd = Rd + (work + ((Rsrc * Rsrc) >> 8));
                    if (Rd > 255)
                        Rd = 255;
                    Gd = Gd + (work + ((Gsrc * Gsrc) >> 8));
                    if (Gd > 255)
                        Gd = 255;
                    Bd = Bd + (work + ((Bsrc * Bsrc) >> 8));
                    if (Bd > 255)
                        Bd = 255;

                    paintFace[yind * xd + xind] = (int)unchecked(0xff000000 | Rd << 16 | Gd << 8 | Bd);

                    ++srcind;
                }
                ++srcRow;
            }
        }

        public static void ClipAndBlitRoundUp(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Premultiplied source-over of the brush face onto dest, clipped like the other blits.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxd;
            int startyd;
            int startxs;
            int startys;

            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }
            int width = xend - startxd;
            int height = yend - startyd;

            int xSource = startxs + width;
            int ySource = startys + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxs;
            int srcRow = startys;
            UInt32 temp = 0;
            UInt32 tempWork = 0;
            UInt32 Rsrc = 0;
            UInt32 Gsrc = 0;
            UInt32 Bsrc = 0;
            UInt32 As = 0;
            UInt32 Ad = 0;
            UInt32 Rd = 0;
            UInt32 Gd = 0;
            UInt32 Bd = 0;

            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxs;

                for (int xind = startxd; xind < xend; ++xind)
                {
                    temp = (UInt32)brushFace[srcRow * xs + srcind];

                    if (temp == 0)
                    {
                        ++srcind;
                        continue;
                    }
                    // Opaque brush pixels overwrite dest.
                    As = temp >> 24;
                    if (As == 255)
                    {
                        paintFace[yind * xd + xind] = (int)temp;
                        ++srcind;
                        continue;
                    }

                    Rsrc = (temp >> 16) & 0xff;
                    Gsrc = (temp >> 8) & 0xff;
                    Bsrc = temp & 0xff;
                    temp = (UInt32)paintFace[yind * xd + xind];
                    Ad = temp >> 24;
                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = temp & 0xff;

                    // Written as dst + src - dst*As/255. It equals the ClipAndBlitRoundDown form,
                    // but the truncation falls on the subtracted term: red 100 under As 128 loses
                    // 100*128/255 = 50.2, truncated to 50, leaving 50 where ClipAndBlitRoundDown
                    // leaves 49.
                    tempWork = As + Ad - (Ad * As * 32897 >> 23);
                    Rsrc = Rsrc + Rd - (Rd * As * 32897 >> 23);
                    Gsrc = Gsrc + Gd - (Gd * As * 32897 >> 23);
                    Bsrc = Bsrc + Bd - (Bd * As * 32897 >> 23);

                    temp = tempWork << 24 | Rsrc << 16 | Gsrc << 8 | Bsrc;
                    paintFace[yind * xd + xind] = (int)temp;

                    ++srcind;

                }
                srcRow++;
            }
        }

        public static void ClipAndBlitRoundUpColorMap(PaintBrushFace source, SilverlightBitmap dest, int x, int y, int[] colorMap)
        {
            // Remaps the colour of dest pixels under the brush through colorMap, applied to each
            // straight colour channel, then puts the result back by brush alpha.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxd;
            int startyd;
            int startxs;
            int startys;

            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }

            #region Preinitializatios

            int width = xend - startxd;
            int height = yend - startyd;

            int xSource = startxs + width;
            int ySource = startys + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int sourceLoop = startxs;
            int sourceRow = startys;

            #endregion            

            uint temp = 0;
                       
            uint AlphaSource = 0;           
            
            uint Ad, Rd, Gd, Bd;

            uint Ard, Grd, Brd;
            for (int yind = startyd; yind < yend; ++yind)
            {
                sourceLoop = startxs;

                for (int xind = startxd; xind < xend; ++xind)
                {
                    temp = unchecked((uint)(brushFace[sourceRow * xs + sourceLoop]));

                    if (temp == 0)
                    {
                        ++sourceLoop;
                        continue;
                    }
                    AlphaSource = temp >> 24;

                    temp = (uint)paintFace[yind * xd + xind];
                    Ad = temp >> 24;
                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = temp & 0xff;

                    // A transparent destination pixel has no colour to remap and is left as it is.
                    if (Ad == 0)
                    {
                        ++sourceLoop;
                        continue;
                    }

                    // Divides out the dest alpha so the map sees straight colour: red 64 at alpha
                    // 128 gives 127. Indexes stay within 0..255 while each channel is no larger
                    // than its alpha, as in premultiplied pixels, so colorMap needs 256 entries.
                    Ard = Rd * 255 / Ad;
                    Grd = Gd * 255 / Ad;
                    Brd = Bd * 255 / Ad;

                    Ard = (uint)colorMap[Ard];
                    Grd = (uint)colorMap[Grd];
                    Brd = (uint)colorMap[Brd];

                    // A full brush multiplies the mapped colour by dest alpha again and keeps dest
                    // alpha.
                    if (AlphaSource >= 255)
                    {
                        Ard = (Ard * Ad * 32897 >> 23);
                        Grd = (Grd * Ad * 32897 >> 23);
                        Brd = (Brd * Ad * 32897 >> 23);

                        temp = Ad << 24 | Ard << 16 | Grd << 8 | Brd;
                        paintFace[yind * xd + xind] = (int)temp;
                        ++sourceLoop;
                    }
                    else
                    {
                        // Partial brush: the mapped colour scaled by brush alpha is composited
                        // over dest as in ClipAndBlitRoundUp. Shifts bind more loosely than + and
                        // -, so each whole sum is shifted into place.
                        Ard = Ard * AlphaSource * 32897 >> 23;
                        Grd = Grd * AlphaSource * 32897 >> 23;
                        Brd = Brd * AlphaSource * 32897 >> 23;

                        //mix with original color
                        temp = AlphaSource + Ad - (Ad * AlphaSource * 32897 >> 23) << 24 |
                               Ard + Rd - (Rd * AlphaSource * 32897 >> 23) << 16 |
                               Grd + Gd - (Gd * AlphaSource * 32897 >> 23) << 8 |
                               Brd + Bd - (Bd * AlphaSource * 32897 >> 23);

                        paintFace[yind * xd + xind] = (int)temp;

                        ++sourceLoop;
                    }
                }
                ++sourceRow;
            }
        }

        public static void ClipAndBlitRoundUpSmudge(PaintBrushFace source, SilverlightBitmap dest, int x, int y, int[] smudgeFace)
        {
            // Smudge stamp with smudgeFace as a carry buffer indexed like the brush data. Where a
            // slot is still 0 the dest pixel is picked up into it; elsewhere the carried colour is
            // laid onto dest by brush alpha and the result goes to both dest and the buffer, so
            // colour drags along successive stamps.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxd;
            int startyd;
            int startxs;
            int startys;

            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }

            int width = xend - startxd;
            int height = yend - startyd;

            int xSource = startxs + width;
            int ySource = startys + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxs;
            int srcRow = startys;

            uint temp = 0;

            uint As, Rs, Gs, Bs;

            uint Ad, Rd, Gd, Bd;
            Ad = 0;
            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxs;

                for (int xind = startxd; xind < xend; ++xind)
                {
                    // Brush and buffer share one index, so smudgeFace is read up to the brush's
                    // Width*Height.
                    temp = unchecked((uint)smudgeFace[srcRow * xs + srcind]);

                    As = unchecked((uint)(brushFace[srcRow * xs + srcind]));

                    if (As == 0)
                    {
                        ++srcind;
                        continue;
                    }
                    // Empty carry slot: this stamp only samples dest and leaves dest unchanged.
                    if (temp == 0)
                    {
                        smudgeFace[srcRow * xs + srcind] = paintFace[yind * xd + xind];
                        ++srcind;
                        continue;
                    }

                    // The brush pixel's top byte becomes the weight for laying the carried colour
                    // down.
                    As = As >> 24;
                    
                    Rs = (temp >> 16) & 0xff;
                    Gs = (temp >> 8) & 0xff;
                    Bs = (temp) & 0xff;

                    temp = (uint)paintFace[yind * xd + xind];
                    Ad = temp >> 24;
                    Rd = (temp >> 16) & 0xff;
                    Gd = (temp >> 8) & 0xff;
                    Bd = (temp) & 0xff;

                    // A full brush takes the carried colour scaled by dest alpha and keeps dest
                    // alpha; a partial one composites the carried colour, scaled by brush alpha,
                    // over dest.
                    if (As >= 255)
                    {
                        Rs = (Rs * Ad * 32897 >> 23);
                        Gs = (Gs * Ad * 32897 >> 23);
                        Bs = (Bs * Ad * 32897 >> 23);

                        temp = Ad << 24 | Rs << 16 | Gs << 8 | Bs;
                    }
                    else
                    {
                        Rs = Rs * As * 32897 >> 23;
                        Gs = Gs * As * 32897 >> 23;
                        Bs = Bs * As * 32897 >> 23;

                        temp = As + Ad - (Ad * As * 32897 >> 23) << 24 |
                               Rs + Rd - (Rd * As * 32897 >> 23) << 16 |
                               Gs + Gd - (Gd * As * 32897 >> 23) << 8 |
                               Bs + Bd - (Bd * As * 32897 >> 23);
                    }

                    paintFace[yind * xd + xind] = (int)temp;
                    // Writing the result back to the buffer makes the next stamp start from the
                    // mixed colour.
                    smudgeFace[srcRow * xs + srcind] = (int)temp;
                    ++srcind;

                }
                srcRow++;
            }
        }

        public static void CBEffectAddOpaque(PaintBrushFace brush, SilverlightBitmap dest, SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap, SilverlightBitmap effectBitmap, int x, int y)
        {
            // Reveals a precomputed effect bitmap through the brush. effectBitmap is read at the
            // dest index, so it shares dest's layout; a full brush copies the effect pixel and a
            // partial one composites the scaled effect colour over dest.
            int destWidth = dest.Width;
            int destHeight = dest.Height;
            int[] destPixels = dest.Pixels;

            int brushWidth = brush.Width;
            int brushHeight = brush.Height;
            int[] brushPixels = brush.Data;

            int[] effectPixels = effectBitmap.Pixels;

            int xend = x + brushWidth;
            int yend = y + brushHeight;   

            #region End Point Calculations

            if (x >= destWidth)
            {
                return;
            }
            if (y >= destHeight)
            {
                return;
            }

            int startxd, startyd, startxs, startys;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > destWidth)
            {
                xend = destWidth;
            }

            if (yend > destHeight)
            {
                yend = destHeight;
            }

            #endregion



            // Strides as in DrawOpacityAdd: skip the unused brush columns and the rest of the dest
            // row after each clipped row.
            int validBrushPixelsX = xend - startxd;
            int leftOverBrushX = brushWidth - validBrushPixelsX;
            int leftOverDestX = destWidth - validBrushPixelsX;


            int validBrushPixelsY = yend - startyd;

            int testXpos = startxs + validBrushPixelsX;
            int testYpos = startys + validBrushPixelsY;

            if (testXpos < 0)
                return;
            if (testYpos < 0)
                return;

            
            int alpha = 0;
            int destAlpha = 0;
            int current = 0;
            int effect = 0;
            int effectR, effectG, effectB;

            int brushSourceIndex = startxs + startys * brushWidth;
            int destPixelIndex = startxd + startyd * destWidth;
            for (int currentY = startyd; currentY < yend; ++currentY)
            {
                for (int currentX = startxd; currentX < xend; ++currentX)
                {
                    alpha = brushPixels[brushSourceIndex];

                    if (alpha == 0)
                    {
                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                    else
                    {
                        effect = effectPixels[destPixelIndex];
                        alpha = (byte)(alpha >> 24);
                        if (alpha == 255)
                        {
                            destPixels[destPixelIndex] = effect;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                        else
                        {
                            int effA = (byte)(effect >> 24);
                            // Effect alpha 0 or 255 takes plain scaling by brush alpha, so the
                            // division below never sees 0.
                            if (effA == 0xff || effA == 0x00)
                            {
                                effectR = ((effect >> 16) & 0xff) * alpha * 32897 >> 23;
                                effectG = ((effect >> 8) & 0xff) * alpha * 32897 >> 23;
                                effectB = (effect & 0xff) * alpha * 32897 >> 23;
                            }
                            else
                            {
                                // Otherwise the colour is scaled by 256*alpha/effA before the
                                // divide by 255: brush alpha 128 over effect alpha 200 gives
                                // 32768/200 = 163.
                                int quotient = 256 * alpha / effA;
                                effectR = ((effect >> 16) & 0xff) * quotient * 32897 >> 23;
                                effectG = ((effect >> 8) & 0xff) * quotient * 32897 >> 23;
                                effectB = (effect & 0xff) * quotient * 32897 >> 23;
                            }
                            //dest composite op
                            current = destPixels[destPixelIndex];
                            destAlpha = (byte)(current >> 24);
                            // Source-over with the scaled effect as source and brush alpha as its
                            // alpha: each dest channel keeps (255-alpha)/255 of itself.
                            current = alpha + (destAlpha * (255 - alpha) * 32897 >> 23) << 24 |
                                      effectR + (((current >> 16) & 0xff) * (255 - alpha) * 32897 >> 23) << 16 |
                                      effectG + (((current >> 8) & 0xff) * (255 - alpha) * 32897 >> 23) << 8 |
                                      effectB + ((current & 0xff) * (255 - alpha) * 32897 >> 23);

                            destPixels[destPixelIndex] = current;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                    }
                }
                brushSourceIndex += leftOverBrushX;
                destPixelIndex += leftOverDestX;
            }
        }

        public static void ClipAndBlitEffect(PaintBrushFace brush, SilverlightBitmap dest, SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap, SilverlightBitmap effectBitmap, int x, int y)
        {
            // Same reveal as CBEffectAddOpaque; the two differ only in the quotient used for
            // translucent effect pixels.
            int destWidth = dest.Width;
            int destHeight = dest.Height;
            int[] destPixels = dest.Pixels;

            int brushWidth = brush.Width;
            int brushHeight = brush.Height;
            int[] brushPixels = brush.Data;

            int[] effectPixels = effectBitmap.Pixels;

            int xend = x + brushWidth;
            int yend = y + brushHeight;

            #region End Point Calculations

            if (x >= destWidth)
            {
                return;
            }
            if (y >= destHeight)
            {
                return;
            }

            int startxd, startyd, startxs, startys;

            //if start is < 0 set to zero, or set start
            if (x < 0)
            {
                startxd = 0;
                startxs = -x;
            }
            else
            {
                startxd = x;
                startxs = 0;
            }

            //if start is < 0 set to zero, or set start
            if (y < 0)
            {
                startyd = 0;
                startys = -y;
            }
            else
            {
                startyd = y;
                startys = 0;
            }

            //if end is > bounds clip, or set end
            if (xend > destWidth)
            {
                xend = destWidth;
            }

            if (yend > destHeight)
            {
                yend = destHeight;
            }

            #endregion



            int validBrushPixelsX = xend - startxd;
            int leftOverBrushX = brushWidth - validBrushPixelsX;
            int leftOverDestX = destWidth - validBrushPixelsX;


            int validBrushPixelsY = yend - startyd;

            int testXpos = startxs + validBrushPixelsX;
            int testYpos = startys + validBrushPixelsY;

            if (testXpos < 0)
                return;
            if (testYpos < 0)
                return;


            int alpha = 0;
            int destAlpha = 0;
            int current = 0;
            int effect = 0;
            int effectR, effectG, effectB;

            int brushSourceIndex = startxs + startys * brushWidth;
            int destPixelIndex = startxd + startyd * destWidth;
            for (int currentY = startyd; currentY < yend; ++currentY)
            {
                for (int currentX = startxd; currentX < xend; ++currentX)
                {
                    alpha = brushPixels[brushSourceIndex];

                    if (alpha == 0)
                    {
                        ++brushSourceIndex;
                        ++destPixelIndex;
                    }
                    else
                    {
                        effect = effectPixels[destPixelIndex];
                        alpha = (byte)(alpha >> 24);
                        if (alpha == 255)
                        {
                            destPixels[destPixelIndex] = effect;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                        else
                        {
                            int effA = (byte)(effect >> 24);
                            if(effA == 0xff || effA == 0x00)
                            {
                                effectR = ((effect >> 16) & 0xff) * alpha * 32897 >> 23;
                                effectG = ((effect >> 8) & 0xff) * alpha * 32897 >> 23;
                                effectB = (effect & 0xff) * alpha * 32897 >> 23;
                            }
                            else
                            {
                                // Uses 255 here: brush alpha 128 over effect alpha 200 gives
                                // 32640/200 = 163.
                                int quotient = 255 * alpha / effA;
                                effectR = ((effect >> 16) & 0xff) * quotient * 32897 >> 23;
                                effectG = ((effect >> 8) & 0xff) * quotient * 32897 >> 23;
                                effectB = (effect & 0xff) * quotient * 32897 >> 23;
                            }
                            //dest composite op
                            current = destPixels[destPixelIndex];
                            destAlpha = (byte)(current >> 24);
                            current = alpha + (destAlpha * (255 - alpha) * 32897 >> 23) << 24 |
                                      effectR + (((current >> 16) & 0xff) * (255 - alpha) * 32897 >> 23) << 16 |
                                      effectG + (((current >> 8) & 0xff) * (255 - alpha) * 32897 >> 23) << 8 |
                                      effectB + ((current & 0xff) * (255 - alpha) * 32897 >> 23);

                            destPixels[destPixelIndex] = current;
                            ++brushSourceIndex;
                            ++destPixelIndex;
                        }
                    }
                }
                brushSourceIndex += leftOverBrushX;
                destPixelIndex += leftOverDestX;
            }
        }
        
        public static void ClipAndBlitAlphaReduce(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Scales every dest pixel in the clipped area, alpha and colour alike, by brush
            // alpha/256. There is no skip for empty brush pixels, so a brush alpha of 0 clears the
            // pixel to 0.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxs;
            int startyd;
            int startxsour;
            int startysour;

            if (x < 0)
            {
                startxs = 0;
                startxsour = -x;
            }
            else
            {
                startxs = x;
                startxsour = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startysour = -y;
            }
            else
            {
                startyd = y;
                startysour = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }

            int width = xend - startxs;
            int height = yend - startyd;

            int xSource = startxsour + width;
            int ySource = startysour + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxsour;
            int srcRow = startysour;

            // Row bases for brush and dest, advanced by one stride per row instead of multiplying
            // for each pixel.
            int currentRow = srcRow * xs;
            int rowThroughPaintFace = startyd * xd;
            
            for (int yind = startyd; yind < yend; ++yind)
            {
                srcind = startxsour;

                for (int xind = startxs; xind < xend; ++xind)
                {                    

                    uint sourcePixel = (uint)brushFace[currentRow + srcind];                    
                    uint Asrc = sourcePixel >> 24;

                    uint destPixel = (uint)paintFace[rowThroughPaintFace + xind];
                    uint Ad = destPixel >> 24;
                    // Red and blue are masked into separate 16-bit lanes so one multiply scales
                    // both. Each product fits its lane because 255*255 < 65536. Green is held in
                    // destGreen.
                    uint destRedBlue = destPixel & 0xff00ff;
                    uint destGreen = destPixel & 0xff00;

                    // Dest alpha 200 under brush alpha 128 gives 200*128 >> 8 = 100; brush alpha
                    // 255 gives 255*255 >> 8 = 254, so even a full brush lowers values slightly.
                    destGreen = ((destGreen * Asrc)>> 8) & 0xff00;
                    // After the shift, red's product sits in bits 8..23 and blue's in bits 0..7;
                    // the 0xff00ff mask keeps the top byte of each, which is channel*Asrc/256.
                    destRedBlue = ((destRedBlue * Asrc) >> 8) & 0xff00ff;
                    Ad = (Ad * Asrc) >> 8;

                    destPixel = Ad << 24 | destGreen | destRedBlue;

                    paintFace[rowThroughPaintFace + xind] = (int)destPixel;
                    ++srcind;
                    
                }
                currentRow += xs;
                rowThroughPaintFace += xd;
            }
        }

        public static void ClipAndBlitSelectionErase(PaintBrushFace source, SilverlightBitmap dest, int x, int y)
        {
            // Lowers only the dest alpha by the brush alpha, new = (256-Asrc)*alpha >> 8, leaving
            // the colour bytes. Brush alpha 0 keeps alpha as it is and 255 clears it.
            int xd = dest.Width;
            int yd = dest.Height;
            int[] paintFace = dest.Pixels;
            int xs = source.Width;
            int ys = source.Height;
            int[] brushFace = source.Data;

            int xend = x + xs;
            int yend = y + ys;
            //bounds check stage: 
            //fast success an failure points of edges and corners
            if (x >= xd)
                return;
            if (y >= yd)
                return;

            int startxs;
            int startyd;
            int startxsour;
            int startysour;

            if (x < 0)
            {
                startxs = 0;
                startxsour = -x;
            }
            else
            {
                startxs = x;
                startxsour = 0;
            }
            if (y < 0)
            {
                startyd = 0;
                startysour = -y;
            }
            else
            {
                startyd = y;
                startysour = 0;
            }
            if (xend > xd)
            {
                xend = xd;
            }
            if (yend > yd)
            {
                yend = yd;
            }

            int width = xend - startxs;
            int height = yend - startyd;

            int xSource = startxsour + width;
            int ySource = startysour + height;
            //now if the brush to be copied is off of the left or right side of the image
            //the putative source variables will be negative
            //similarly, if the brush to be copied is off of the top or bottom of the image,
            //the putative source variables will be negative.
            //these conditions are checked now
            if (xSource < 0)
            {
                return;
            }
            if (ySource < 0)
            {
                return;
            }

            int srcind = startxsour;
            int srcRow = startysour;
            UInt32 srcPix;
            UInt32 destPix;
            UInt32 destAlpha;

            for (int currentHeightDestInd = startyd; currentHeightDestInd < yend; ++currentHeightDestInd)
            {
                srcind = startxsour;

                for (int currentWidthDestInd = startxs; currentWidthDestInd < xend; ++currentWidthDestInd)
                {
                    // Brush row base, computed again for each pixel; the same variable is then
                    // reused for the dest row base.
                    int paintFaceHeight = srcRow * xs;

                    srcPix = (uint)brushFace[paintFaceHeight + srcind];
                    UInt32 Asrc = srcPix >> 24 & 0xff;

                    paintFaceHeight = currentHeightDestInd * xd;
                    destPix = (UInt32)paintFace[paintFaceHeight + currentWidthDestInd];
                    destAlpha = (destPix >> 24) & 0xff;
                    
                    // Dest alpha 255 under brush alpha 128 gives 128*255 >> 8 = 127; the shifts
                    // run left to right, so the result lands in the top byte.
                    UInt32 Ars = (256 - Asrc) * destAlpha >> 8 << 24;

                    // & binds tighter than |, so the colour bytes are kept and the new alpha ORed
                    // in.
                    destPix = destPix & 0x00ffffff | Ars;
                    paintFace[paintFaceHeight + currentWidthDestInd] = (int)destPix;

                    ++srcind;
                }
                ++srcRow;
            }
        }
        
        #region Line Drawing

        /// <summary>
        /// Stamp callback for EffectLineForEach: it receives the current point with the brush and
        /// bitmaps passed through unchanged.
        /// </summary>
        public delegate void PointActionEffectHandler(int x, int y, PaintBrushFace brush, SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap, SilverlightBitmap effectBitmap);

        /// <summary>
        /// Walks an integer line from (x1,y1) to (x2,y2) by Bresenham-style error stepping and
        /// calls pointAction at every point, both ends included; a line spanning n steps on its
        /// longer axis makes n+1 calls.
        /// </summary>
        public static void EffectLineForEach(int x1, int y1, int x2, int y2, PaintBrushFace brush, SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap, SilverlightBitmap effectBitmap, PointActionEffectHandler pointAction)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;

            int xDir = 0;
            if (dx < 0)
            {
                dx = -dx;
                xDir = -1;
            }
            else if (dx > 0)
            {
                xDir = 1;
            }

            int yDir = 0;
            if (dy < 0)
            {
                dy = -dy;
                yDir = -1;
            }
            else if (dy > 0)
            {
                yDir = 1;
            }

            int x_inc, y_inc, diag_x_inc, diag_y_inc;
            int cycle, distance;

            // The longer axis drives the walk: every step moves one unit along it, and a diagonal
            // step also moves one unit on the shorter axis. When dx equals dy the else branch
            // runs, distance equals cycle and every step is diagonal.
            if (dx > dy)
            {
                x_inc = xDir;
                y_inc = 0;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dy;
                cycle = dx;
            }
            else
            {
                x_inc = 0;
                y_inc = yDir;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dx;
                cycle = dy;
            }

            int x = x1, y = y1;
            // Starting the error at half the cycle centres the diagonal steps: (0,0) to (5,2)
            // visits (0,0), (1,0), (2,1), (3,1), (4,2) and (5,2).
            int error = cycle >> 1;

            pointAction(x, y, brush, originalBitmap, opacityBitmap, effectBitmap);
            // Runs cycle times; when both endpoints are the same point, cycle is 0 and only the
            // start is visited.
            for (int i = 0; i < cycle; ++i)
            {
                error -= distance;
                if (error < 0)
                {
                    error += cycle;
                    x += diag_x_inc;
                    y += diag_y_inc;
                }
                else
                {
                    x += x_inc;
                    y += y_inc;
                }
                pointAction(x, y, brush, originalBitmap, opacityBitmap, effectBitmap);
            }
        }
        /// <summary>
        /// Stamp callback that also receives a caller-supplied int array.
        /// </summary>
        public delegate void PointActionExtraArrayHandler(int x, int y, int[] extraArray, PaintBrushFace brush);

        /// <summary>
        /// Same walk as EffectLineForEach, but it stamps only when the brush's counter reaches its
        /// threshold and passes extraArray through to the callback.
        /// </summary>
        public static void LineForEachExtraArray(int x1, int y1, int x2, int y2, int[] extraArray, PaintBrushFace brush, PointActionExtraArrayHandler pointAction)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;

            int xDir = 0;
            if (dx < 0)
            {
                dx = -dx;
                xDir = -1;
            }
            else if (dx > 0)
            {
                xDir = 1;
            }

            int yDir = 0;
            if (dy < 0)
            {
                dy = -dy;
                yDir = -1;
            }
            else if (dy > 0)
            {
                yDir = 1;
            }

            int x_inc, y_inc, diag_x_inc, diag_y_inc;
            int cycle, distance;

            if (dx > dy)
            {
                x_inc = xDir;
                y_inc = 0;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dy;
                cycle = dx;
            }
            else
            {
                x_inc = 0;
                y_inc = yDir;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dx;
                cycle = dy;
            }

            int x = x1, y = y1;
            int error = cycle >> 1;

            //draw initial pixel:
            brush.PixelCountSoFar++;
            // The counter lives on the brush, so it carries over between calls: with
            // PixelCountToDrawOn 3, every third point of the whole stroke is stamped, and a value
            // of 1 or less stamps every point.
            if (brush.PixelCountSoFar >= brush.PixelCountToDrawOn)
            {
                pointAction(x, y, extraArray, brush);
                brush.PixelCountSoFar = 0;
            }

            for (int i = 0; i < cycle; ++i)
            {
                error -= distance;
                if (error < 0)
                {
                    error += cycle;
                    x += diag_x_inc;
                    y += diag_y_inc;
                }
                else
                {
                    x += x_inc;
                    y += y_inc;
                }
                brush.PixelCountSoFar++;
                if (brush.PixelCountSoFar >= brush.PixelCountToDrawOn)
                {
                    pointAction(x, y, extraArray, brush);
                    brush.PixelCountSoFar = 0;
                }
            }
        }

        public delegate void PointActionHandler(int x, int y, PaintBrushFace brush);

        /// <summary>
        /// Calls a method for every pixel in the line segment
        /// </summary>
        public static void LineForEach(int x1, int y1, int x2, int y2, PaintBrushFace brush, PointActionHandler pointAction)
        {
            // Walk and spacing identical to LineForEachExtraArray, with a callback that takes only
            // the point and the brush.
            int dx = x2 - x1;
            int dy = y2 - y1;

            int xDir = 0;
            if (dx < 0)
            {
                dx = -dx;
                xDir = -1;
            }
            else if (dx > 0)
            {
                xDir = 1;
            }

            int yDir = 0;
            if (dy < 0)
            {
                dy = -dy;
                yDir = -1;
            }
            else if (dy > 0)
            {
                yDir = 1;
            }

            int x_inc, y_inc, diag_x_inc, diag_y_inc;
            int cycle, distance;

            if (dx > dy)
            {
                x_inc = xDir;
                y_inc = 0;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dy;
                cycle = dx;
            }
            else
            {
                x_inc = 0;
                y_inc = yDir;
                diag_x_inc = xDir;
                diag_y_inc = yDir;
                distance = dx;
                cycle = dy;
            }

            int x = x1, y = y1;
            int error = cycle >> 1;

            //draw initial pixel:
            brush.PixelCountSoFar++;
            // The start point is counted like any other, so when consecutive calls share an
            // endpoint it is counted once per call.
            if (brush.PixelCountSoFar >= brush.PixelCountToDrawOn)
            {
                pointAction(x, y, brush);
                brush.PixelCountSoFar = 0;
            }

            for (int i = 0; i < cycle; ++i)
            {
                error -= distance;
                if (error < 0)
                {
                    error += cycle;
                    x += diag_x_inc;
                    y += diag_y_inc;
                }
                else
                {
                    x += x_inc;
                    y += y_inc;
                }
                brush.PixelCountSoFar++;
                if (brush.PixelCountSoFar >= brush.PixelCountToDrawOn)
                {
                    pointAction(x, y, brush);
                    brush.PixelCountSoFar = 0;
                }
            }
        }

        /// <summary>
        /// Inverts the Alpha channel in a bitmap
        /// </summary>        
        public static void InvertAlpha(SilverlightBitmap bitmap)
        {
            // XOR with 0xff000000 turns alpha a into 255-a and leaves the colour bytes; applying
            // it twice restores the bitmap.
            int[] destPixels = bitmap.Pixels;
            int length = destPixels.Length;

            // unchecked keeps the uint-to-int conversions from throwing when the project builds
            // with overflow checking.
            unchecked
            {
                uint color;

                for (int i = 0; i < length; ++i)
                {
                    color = (uint)destPixels[i];
                    destPixels[i] = (int)(color ^ 0xff000000);
                }
            }
        }

        #endregion
    }
}
