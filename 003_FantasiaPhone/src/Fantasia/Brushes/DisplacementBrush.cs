/*
 * Warps an ARGB image stored as int arrays by per-pixel offsets in 10-bit fixed point, where 1024
 * is one pixel. Each brush holds a square table built once by a private constructor: Bloat and
 * Shrink fill static radial offsets, while Move and Repair fill a radial strength mask and leave
 * the offsets at zero for SetSmudgeVector. Displace adds the brush's offsets into caller-owned map
 * arrays around a centre point, and Restore shrinks them there. Both resample the touched square
 * from the unchanged original pixels with bilinear filtering; the static Apply methods resample a
 * whole image from maps.
 */
using System;
using System.Windows.Media;
using System.Windows;
using Fantasia.Utilities;

namespace Fantasia.Brushes
{
	// =========================================================================================
	public class DisplacementBrush : ProceduralBrush
	{
		#region PRECISION
		/// <summary>
		/// Shared fixed-point format: the whole-pixel part is value &gt;&gt; PRECISION_SHIFT and
		/// the fraction is value &amp; PRECISION_MASK out of 1024, so 1536 is one pixel plus
		/// 512/1024, half a pixel.
		/// </summary>
		public const int PRECISION_SHIFT = 10;
		public const float PRECISION_VALUEf = 1024.0f;
		public const float OneOverPRECISION_VALUEf = 0.0009765625f;
		public const int PRECISION_VALUE = 1024;
		public const int PRECISION_MASK = 1023;
		#endregion

		// ---------------------------------------------------------------------------------------
		private int					_size;
		/// <summary>
		/// Half of _size rounded down; Displace and Restore subtract it to turn a centre point into
		/// the square's top-left corner.
		/// </summary>
		private int					_radius;
		/// <summary>
		/// Per-cell offsets of the brush square, row-major with _size columns, in fixed point;
		/// Displace adds them into the image maps.
		/// </summary>
		protected int[]				_dispX;
		protected int[]				_dispY;
		/// <summary>
		/// Per-cell weight set only by the size-only constructor: 0 at the centre rising to 255 at
		/// the rim and outside the circle. SetSmudgeVector and Restore read it, so they need a
		/// brush from GetMoveBrush or GetRepairBrush.
		/// </summary>
		private byte[]				_smudgeStrength;

		// ---------------------------------------------------------------------------------------
		public static DisplacementBrush GetBloatBrush( int size )
		{
			// A negative scale points each offset toward the centre, so a pixel inside the circle
			// samples from nearer the centre.
			return new DisplacementBrush( size, -2 );
		}

		// ---------------------------------------------------------------------------------------
		public static DisplacementBrush GetShrinkBrush( int size )
		{
			// A positive scale points each offset away from the centre, so a pixel samples from
			// farther out.
			return new DisplacementBrush( size, 2 );
		}

		// ---------------------------------------------------------------------------------------
		public static DisplacementBrush GetMoveBrush( int size )
		{
			// Builds the strength mask with zero offsets, which SetSmudgeVector fills later.
			return new DisplacementBrush( size );
		}

		// ---------------------------------------------------------------------------------------
		public static DisplacementBrush GetRepairBrush( int size )
		{
			// Built exactly like GetMoveBrush.
			return new DisplacementBrush( size );
		}

		// ---------------------------------------------------------------------------------------
		private DisplacementBrush( int size, float scale )
		{
			_size = size;
			_radius = size / 2;
			// scale becomes fixed point, so a cell's offset in pixels is its centred coordinate
			// times scale times the falloff.
			scale *= PRECISION_VALUEf;
			_dispX = new int[ _size * _size ];
			_dispY = new int[ _size * _size ];
			int mapI = 0;
			for ( int y = 0 ; y < _size ; y++ )
			{
				for ( int x = 0 ; x < _size ; x++ )
				{
					float cx = x;
					float cy = y;
					// cx and cy become the cell's position from the square's centre as a fraction
					// of _size, from -0.5 up to just under 0.5.
					cx /= _size;
					cy /= _size;
					cx -= 0.5f;
					cy -= 0.5f;
					float dist = (float)Math.Sqrt(cx * cx + cy * cy);

					// Corner cells outside the inscribed circle keep their zero offset.
					if ( dist > 0.5f )
					{
						mapI++;
						continue;
					}

					// dist is 0.0 - 0.5
					float ddist = dist * (float)Math.PI * 2.0f;
					// Raised cosine: dist 0 gives cos 0 = 1 and dist 0.5 gives cos(π) = -1, so
					// after the rescale f runs from 1 at the centre to 0 at the rim.
					float f = (float)Math.Cos( ddist );
					// f is -1.0 - 1.0
					f = ( f + 1.0f ) * 0.5f;	// f is 0.0 - 1.0

					// With size 100 and scale 2 (2048), cell x 75, y 50 has cx 0.25, dist 0.25,
					// cos(π/2) 0 and f 0.5, so fx = 0.25 * 2048 * 0.5 = 256, a quarter pixel per
					// Displace call; the cast truncates toward zero.
					int fx = (int)( cx * scale * f );
					int fy = (int)( cy * scale * f );
					_dispX[ mapI ] = fx;
					_dispY[ mapI ] = fy;
					mapI++;
				}
			}
		}

		// ---------------------------------------------------------------------------------------
		private DisplacementBrush( int size )
		{
			_size = size;
			_radius = size / 2;
			// The loop below writes every index from 0 to _size * _size - 1, so the helper's
			// values are all replaced and only the array's length must be at least that.
			_smudgeStrength = Utilities.GenericHelper.CreateBrush( size, 0.5f, 10, 200.0f );
			int mapI = 0;
			for ( int y = 0 ; y < _size ; y++ )
			{
				for ( int x = 0 ; x < _size ; x++ )
				{
					float cx = x;
					float cy = y;
					cx /= _size;
					cy /= _size;
					cx -= 0.5f;
					cy -= 0.5f;

					float dist = (float)Math.Sqrt(cx * cx + cy * cy);

					if ( dist > 0.5f )
					{
						// Maximum strength outside the circle gives zero offset in SetSmudgeVector
						// and no decay in Restore.
						_smudgeStrength[ mapI ] = 255;
						mapI++;
						continue;
					}

					// dist is 0.0 - 0.5
					float ddist = dist * (float)Math.PI * 2.0f;
					float f = (float)Math.Cos( ddist );
					// f is -1.0 - 1.0
					f = ( f + 1.0f ) * 0.5f; // f is 0.0 - 1.0
					// Inverted so the weight is 0 at the centre and 1 at the rim; for dist 0.25, f
					// = 1 - 0.5 = 0.5, stored as 128.
					f = 1.0f - f;

					f *= 256.0f;
					// The rim value 1.0 reaches 256, which would wrap to 0 in a byte, so it is
					// held at 255.
					if ( f > 255 )
						f = 255;
					_smudgeStrength[ mapI ] = (byte)f;

					mapI++;
				}
			}
			// Offsets start at zero, so Displace with this brush adds nothing to the maps until
			// SetSmudgeVector fills them.
			_dispX = new int[ _size * _size ];
			_dispY = new int[ _size * _size ];
		}

		// ---------------------------------------------------------------------------------------
		public void SetSmudgeVectorToZero()
		{
			// With zeroed offsets, a later Displace leaves the maps unchanged but still resamples
			// the square.
			Array.Clear( _dispX, 0, _dispX.Length );
			Array.Clear( _dispY, 0, _dispY.Length );
		}

		// ---------------------------------------------------------------------------------------
		public void SetSmudgeVector( float vx, float vy )
		{
			int i = 0;
			// The vector is negated, so pixels sample from behind the motion and content is
			// carried along it.
			int pvx = (int)( -vx * PRECISION_VALUEf );
			int pvy = (int)( -vy * PRECISION_VALUEf );

			for ( int y = 0 ; y < _size ; y++ )
			{
				for ( int x = 0 ; x < _size ; x++ )
				{
					// f is 255 at the centre and 0 at the rim, and >> 9 divides by 512, so the
					// centre gets about half the vector: vx 4 gives pvx -4096 and -4096 * 255 >> 9
					// = -2040, just under two pixels back.
					int f = 255 - _smudgeStrength[ i ];
					_dispX[ i ] = ( pvx * f ) >> 9;
					_dispY[ i ] = ( pvy * f ) >> 9;
					i++;
				}
			}
		}

		// ---------------------------------------------------------------------------------------
		public static void ApplyMap(int[] origPixels, int[] displacedPixels, int[] map, int width, int height, int amount)
		{
			int i = 0;
			int x, y;

			for ( y = 0 ; y < height ; y++ )
			{
				for ( x = 0 ; x < width ; x++ )
				{
					// One value moves both axes in whole pixels: map 64 gives m 2, so pixel (x, y)
					// copies (x + 2, y + 2).
					int m = map[ i ] >> 5;
					int nx = x + m;
					int ny = y + m;
					// Only the right and bottom edges are clamped, to the last column or row.
					if ( nx >= width )
						nx = width - 1;
					if ( ny >= height )
						ny = height - 1;
					displacedPixels[ i ] = origPixels[ ny * width + nx ];
					i++;
				}
			}
		}

		// ---------------------------------------------------------------------------------------
		public static void ApplyMapBilinear(int[] origPixels, int[] displacedPixels, int[] map, int width, int height, int amount)
		{
			int h, x, y, cx, cy;
			int i = 0;

			for ( y = 0 ; y < height ; y++ )
			{
				for ( x = 0 ; x < width ; x++ )
				{
					// One map value drives both axes: centred on 128 and shifted left by 6, each
					// unit is 64/1024, a sixteenth of a pixel. Map 160 gives 2048, two whole
					// pixels; map 136 gives 512, half a pixel.
					h = map[ i ];
					h -= 128;
					h <<= 6;
					int vy = h;
					// h doubles as vy, so the offset always runs along the diagonal.
					cx = x + ( h >> PRECISION_SHIFT );
					cy = y + ( vy >> PRECISION_SHIFT );
					if ( cx < 0 )	cx = 0;
					if ( cy < 0 )	cy = 0;
					int cx2 = cx + 1;
					int cy2 = cy + 1;
					// cx2 and cy2 become index steps to the right and lower neighbours: 1 and
					// width normally, 0 on the last column or row, so that neighbour is the same
					// pixel and nothing past the edge is read.
					if ( cx2 >= width )
					{
						cx = width-1;
						cx2 = 0;
					}
					else
					{
						cx2 = 1;
					}
					if ( cy2 >= height )
					{
						cy = height-1;
						cy2 = 0;
					}
					else
					{
						cy2 = width;
					}

					int ci = cy * width + cx;
					int p1 = origPixels[ ci ];
					int p2 = origPixels[ ci + cx2 ];
					int p3 = origPixels[ ci + cy2 ];
					int p4 = origPixels[ ci + cy2 + cx2 ];
					// The low 10 bits are the blend weights; for negative offsets the shift floors
					// and the mask gives the positive remainder, so -512 means one pixel back plus
					// 512/1024 forward.
					int dx = h & PRECISION_MASK;
					int dy = vy & PRECISION_MASK;
					
					byte a, r, g, b;

					byte p1a = (byte)( p1 >> 24 );
					byte p2a = (byte)( p2 >> 24 );
					byte p3a = (byte)( p3 >> 24 );
					byte p4a = (byte)( p4 >> 24 );
					int va, vb;
					
					// Alpha is only blended when the four neighbours differ; four zero alphas
					// yield a fully transparent pixel without blending colour.
					if ( p1a == p2a && p1a == p3a && p1a == p4a )
					{
						if ( p1a == 0 )
						{
							displacedPixels[ i ] = 0;
							i++;
							continue;
						}
						a = p1a;
					}
					else
					{
						va = p1a + ( ( dx * ( p2a - p1a ) ) >> PRECISION_SHIFT );
						vb = p3a + ( ( dx * ( p4a - p3a ) ) >> PRECISION_SHIFT );
						a = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );
					}

					// Each channel blends along x on the top and bottom rows, then between them
					// along y: red 100 and 200 with dx 512 gives 100 + (512 * 100 >> 10) = 150.
					va = (byte)(p1 >> 16) + ( ( dx * ( (byte)(p2 >> 16) - (byte)(p1 >> 16) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 16) + ( ( dx * ( (byte)(p4 >> 16) - (byte)(p3 >> 16) ) ) >> PRECISION_SHIFT );
					r = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)(p1 >> 8) + ( ( dx * ( (byte)(p2 >> 8) - (byte)(p1 >> 8) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 8) + ( ( dx * ( (byte)(p4 >> 8) - (byte)(p3 >> 8) ) ) >> PRECISION_SHIFT );
					g = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)p1 + ( ( dx * ( (byte)p2 - (byte)p1 ) ) >> PRECISION_SHIFT );
					vb = (byte)p3 + ( ( dx * ( (byte)p4 - (byte)p3 ) ) >> PRECISION_SHIFT );
					b = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					displacedPixels[ i ] = (a<<24) | (r<<16) | (g<<8) | b;
					i++;
				}
			}
		}

		// ---------------------------------------------------------------------------------------
		public static void ApplyToAll(int[] origPixels, int[] displacedPixels, int[] mapX, int[] mapY, int width, int height)
		{
			int x, y, cx, cy, va, vb;
			int i = 0;
			for ( y = 0 ; y < height ; y++ )
			{
				for ( x = 0 ; x < width ; x++ )
				{
					// Two maps give independent x and y offsets per pixel in fixed point.
					int m_x = mapX[i];
					int m_y = mapY[i];

					// Check for negligible displacement (speed optimization)
					if (m_x == 0 && m_y == 0)
					{
						// An unshifted pixel is copied whole, alpha included; every blended pixel
						// below gets alpha 255.
						displacedPixels[ i ] = origPixels[ i ];
						i++;
						continue;
					}

					cx = x + ( m_x >> PRECISION_SHIFT );
					cy = y + ( m_y >> PRECISION_SHIFT );
					if ( cx < 0 )	cx = 0;
					if ( cy < 0 )	cy = 0;
					int cx2 = cx + 1;
					int cy2 = cy + 1;
					// Edge steps work as in ApplyMapBilinear: a step of 0 on the last column or
					// row repeats that pixel.
					if ( cx2 >= width )
					{
						cx = width-1;
						cx2 = 0;
					}
					else
					{
						cx2 = 1;
					}
					if ( cy2 >= height )
					{
						cy = height-1;
						cy2 = 0;
					}
					else
					{
						cy2 = width;
					}

					int ci = cy * width + cx;
					int p1 = origPixels[ ci ];
					int p2 = origPixels[ ci + cx2 ];
					int p3 = origPixels[ ci + cy2 ];
					int p4 = origPixels[ ci + cy2 + cx2 ];
					int dx = m_x & PRECISION_MASK;
					int dy = m_y & PRECISION_MASK;
					
					byte r, g, b;

					va = (byte)(p1 >> 16) + ( ( dx * ( (byte)(p2 >> 16) - (byte)(p1 >> 16) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 16) + ( ( dx * ( (byte)(p4 >> 16) - (byte)(p3 >> 16) ) ) >> PRECISION_SHIFT );
					r = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)(p1 >> 8) + ( ( dx * ( (byte)(p2 >> 8) - (byte)(p1 >> 8) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 8) + ( ( dx * ( (byte)(p4 >> 8) - (byte)(p3 >> 8) ) ) >> PRECISION_SHIFT );
					g = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)p1 + ( ( dx * ( (byte)p2 - (byte)p1 ) ) >> PRECISION_SHIFT );
					vb = (byte)p3 + ( ( dx * ( (byte)p4 - (byte)p3 ) ) >> PRECISION_SHIFT );
					b = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					displacedPixels[ i ] = unchecked((int)0xff000000) | (r<<16) | (g<<8) | b;
					i++;
				}
			}
		}

		// ---------------------------------------------------------------------------------------
		public void Restore(int[] origPixels, int[] displacedPixels, int[] mapX, int[] mapY, int width, int height, int cx, int cy)
		{
			// Shifts the centre to the square's top-left corner, then clips the square to the
			// image. smudgeI and smudgeY start at the brush column and row that land on the
			// image's first column and row.
			cx -= _radius;
			cy -= _radius;

			int smudgeI, smudgeY, mapI;
			int ex, ey;

			int x1 = cx + _size;
			int y1 = cy + _size;

			// A square starting past the right or bottom edge touches nothing.
			if ( cx >= width )
				return;
			if ( cy >= height )
				return;

			int sx, sy;

			if ( cx < 0 )
			{
				sx = 0;
				smudgeI = -cx;
			}
			else
			{
				sx = cx;
				smudgeI = 0;
			}

			if ( cy < 0 )
			{
				sy = 0;
				smudgeY = -cy;
			}
			else
			{
				sy = cy;
				smudgeY = 0;
			}

			if ( x1 > width )
				x1 = width;
			if ( y1 > height )
				y1 = height;

			int rangeX = x1 - sx;

			// After each row, both indices skip what the clipped row missed. Example: _size 20
			// with cx -5 gives sx 0, smudgeI 5, x1 15, rangeX 15, smudgeOff 5.
			int smudgeOff = _size - rangeX;
			int imageOff = width - rangeX;
			int rangeY = y1 - sy;

			ex = smudgeI + rangeX;
			ey = smudgeY + rangeY;

			if ( ex < 0 )
				return;
			if ( ey < 0 )
				return;

			smudgeI += smudgeY * _size;
			mapI = sx + sy * width;
			// A square lying wholly left of or above the image leaves rangeX or rangeY at zero or
			// below, so the loops do not run.
			for ( int gy = sy ; gy < y1 ; gy++ )
			{
				for ( int gx = sx ; gx < x1 ; gx++ )
				{
					int f = _smudgeStrength[ smudgeI ] + 1;
					// Decay factor out of 4096: strength 0 gives f 1 and 3968 + 0 = 3968, about
					// 0.97, so offset 1024 becomes 992; strength 255 gives 3968 + 128 = 4096 and
					// keeps the offset. Repeated calls pull the maps toward zero fastest at the
					// centre.
					f = 3968 + (f>>1);

					int m_x = mapX[ mapI ];
					m_x = ( m_x * f ) >> 12;
					int m_y = mapY[ mapI ];
					m_y = ( m_y * f ) >> 12;

					// The decayed offsets are written back, so the maps carry the reduced state
					// into later calls and into ApplyToAll.
					mapX[ mapI ] = m_x;
					mapY[ mapI ] = m_y;

					// From here the square is resampled as in ApplyToAll, from origPixels into
					// displacedPixels at the same index.
					int cx2 = gx + ( m_x >> PRECISION_SHIFT );
					int cy2 = gy + ( m_y >> PRECISION_SHIFT );
					if ( cx2 < 0 )	cx2 = 0;
					if ( cy2 < 0 )	cy2 = 0;
					int cx3 = cx2 + 1;
					int cy3 = cy2 + 1;
					if ( cx3 >= width )
					{
						cx2 = width-1;
						cx3 = 0;
					}
					else
					{
						cx3 = 1;
					}
					if ( cy3 >= height )
					{
						cy2 = height-1;
						cy3 = 0;
					}
					else
					{
						cy3 = width;
					}

					int ci = cy2 * width + cx2;
					int p1 = origPixels[ ci ];
					int p2 = origPixels[ ci + cx3 ];
					int p3 = origPixels[ ci + cy3 ];
					int p4 = origPixels[ ci + cy3 + cx3 ];
					int dx = m_x & PRECISION_MASK;
					int dy = m_y & PRECISION_MASK;
					
					byte r, g, b;

					int va, vb;

					va = (byte)(p1 >> 16) + ( ( dx * ( (byte)(p2 >> 16) - (byte)(p1 >> 16) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 16) + ( ( dx * ( (byte)(p4 >> 16) - (byte)(p3 >> 16) ) ) >> PRECISION_SHIFT );
					r = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)(p1 >> 8) + ( ( dx * ( (byte)(p2 >> 8) - (byte)(p1 >> 8) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 8) + ( ( dx * ( (byte)(p4 >> 8) - (byte)(p3 >> 8) ) ) >> PRECISION_SHIFT );
					g = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)p1 + ( ( dx * ( (byte)p2 - (byte)p1 ) ) >> PRECISION_SHIFT );
					vb = (byte)p3 + ( ( dx * ( (byte)p4 - (byte)p3 ) ) >> PRECISION_SHIFT );
					b = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					displacedPixels[ mapI ] = unchecked((int)0xff000000) | (r<<16) | (g<<8) | b;
					smudgeI++;
					mapI++;
				}
				smudgeI += smudgeOff;
				mapI += imageOff;
			}
		}

		// ---------------------------------------------------------------------------------------
		public void Displace(int[] origPixels, int[] displacedPixels, int[] mapX, int[] mapY, int width, int height, int cx, int cy)
		{
			// Centring and clipping match Restore step for step.
			cx -= _radius;
			cy -= _radius;

			int smudgeI, smudgeY, mapI;
			int ex, ey;

			int x1 = cx + _size;
			int y1 = cy + _size;

			if ( cx >= width )
				return;
			if ( cy >= height )
				return;

			int sx, sy;

			if ( cx < 0 )
			{
				sx = 0;
				smudgeI = -cx;
			}
			else
			{
				sx = cx;
				smudgeI = 0;
			}

			if ( cy < 0 )
			{
				sy = 0;
				smudgeY = -cy;
			}
			else
			{
				sy = cy;
				smudgeY = 0;
			}

			if ( x1 > width )
				x1 = width;
			if ( y1 > height )
				y1 = height;

			int rangeX = x1 - sx;

			int smudgeOff = _size - rangeX;
			int imageOff = width - rangeX;
			int rangeY = y1 - sy;

			ex = smudgeI + rangeX;
			ey = smudgeY + rangeY;

			if ( ex < 0 )
				return;
			if ( ey < 0 )
				return;

			smudgeI += smudgeY * _size;
			mapI = sx + sy * width;
			for ( int gy = sy ; gy < y1 ; gy++ )
			{
				for ( int gx = sx ; gx < x1 ; gx++ )
				{
					int m_x = mapX[ mapI ];
					// Offsets add up in the caller's maps across calls, so each stroke deepens the
					// warp; smudgeI picks the brush cell and mapI the image pixel.
					m_x += _dispX[ smudgeI ];
					int m_y = mapY[ mapI ];
					m_y += _dispY[ smudgeI ];

					mapX[ mapI ] = m_x;
					mapY[ mapI ] = m_y;

					// Sampling always reads the unchanged origPixels, so the result depends only
					// on the summed map and not on how many calls built it.
					int cx2 = gx + ( m_x >> PRECISION_SHIFT );
					int cy2 = gy + ( m_y >> PRECISION_SHIFT );
					if ( cx2 < 0 )	cx2 = 0;
					if ( cy2 < 0 )	cy2 = 0;
					int cx3 = cx2 + 1;
					int cy3 = cy2 + 1;
					if ( cx3 >= width )
					{
						cx2 = width-1;
						cx3 = 0;
					}
					else
					{
						cx3 = 1;
					}
					if ( cy3 >= height )
					{
						cy2 = height-1;
						cy3 = 0;
					}
					else
					{
						cy3 = width;
					}

					int ci = cy2 * width + cx2;
					int p1 = origPixels[ ci ];
					int p2 = origPixels[ ci + cx3 ];
					int p3 = origPixels[ ci + cy3 ];
					int p4 = origPixels[ ci + cy3 + cx3 ];
					int dx = m_x & PRECISION_MASK;
					int dy = m_y & PRECISION_MASK;
					
					byte r, g, b;

					int va, vb;

					va = (byte)(p1 >> 16) + ( ( dx * ( (byte)(p2 >> 16) - (byte)(p1 >> 16) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 16) + ( ( dx * ( (byte)(p4 >> 16) - (byte)(p3 >> 16) ) ) >> PRECISION_SHIFT );
					r = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)(p1 >> 8) + ( ( dx * ( (byte)(p2 >> 8) - (byte)(p1 >> 8) ) ) >> PRECISION_SHIFT );
					vb = (byte)(p3 >> 8) + ( ( dx * ( (byte)(p4 >> 8) - (byte)(p3 >> 8) ) ) >> PRECISION_SHIFT );
					g = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					va = (byte)p1 + ( ( dx * ( (byte)p2 - (byte)p1 ) ) >> PRECISION_SHIFT );
					vb = (byte)p3 + ( ( dx * ( (byte)p4 - (byte)p3 ) ) >> PRECISION_SHIFT );
					b = (byte)( va + ( ( dy * ( vb - va ) ) >> PRECISION_SHIFT ) );

					// Every pixel in the square gets alpha 255.
					displacedPixels[ mapI ] = unchecked((int)0xff000000) | (r<<16) | (g<<8) | b;
					smudgeI++;
					mapI++;
				}
				smudgeI += smudgeOff;
				mapI += imageOff;
			}
		}

		// ---------------------------------------------------------------------------------------
		public override void Stroke(float x, float y, float dx, float dy, float timeDeltaMsec)
		{
		}

		public override Color Color
		{
			get;
			set;
		}

		#region GetPixels
		// ---------------------------------------------------------------------------------------
		private static int GetPixelBilinearFixedInexact(int[] pixels, int width, int height, int x, int y, int ox, int oy)
		{
			int p1_x = x + ( ox >> PRECISION_SHIFT );
			int p1_y = y + ( oy >> PRECISION_SHIFT );

			//check range
			if ( p1_x < 0 )
			{
				p1_x = 0;
			}
			else if ( p1_x > width - 2 )
			{
				p1_x = width - 2;
			}
			if ( p1_y < 0 )
			{
				p1_y = 0;
			}
			else if ( p1_y > height - 2 )
			{
				p1_y = height - 2;
			}

			// Clamping the corner to width - 2 and height - 2 ensures all four neighbours exist
			// without edge checks. Near the right or bottom edge the last 2x2 block is sampled
			// with the same fraction, and the image needs at least two columns and rows.
			int i = p1_y * width + p1_x;
			int xx = ox & PRECISION_MASK;
			int yy = oy & PRECISION_MASK;

			int p1 = pixels[ i ];
			int p2 = pixels[ i+1 ];
			int p3 = pixels[ i+width ];
			int p4 = pixels[ i+width+1 ];
			
			byte r, g, b;
			
			int va = (byte)(p1>>16)  + ( ( xx * ( (byte)(p2>>16)-(byte)(p1>>16) ) ) >> PRECISION_SHIFT );
			int vb = (byte)(p3>>16)  + ( ( xx * ( (byte)(p4>>16)-(byte)(p3>>16) ) ) >> PRECISION_SHIFT );
			r = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );

			va = (byte)(p1>>8)  + ( ( xx * ( (byte)(p2>>8)-(byte)(p1>>8) ) ) >> PRECISION_SHIFT );
			vb = (byte)(p3>>8)  + ( ( xx * ( (byte)(p4>>8)-(byte)(p3>>8) ) ) >> PRECISION_SHIFT );
			g = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );
			
			va = (byte)(p1)    + ( ( xx * ( (byte)(p2)-(byte)(p1) ) ) >> PRECISION_SHIFT );
			vb = (byte)(p3)    + ( ( xx * ( (byte)(p4)-(byte)(p3) ) ) >> PRECISION_SHIFT );
			b = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );

			return unchecked((int)0xff000000) | (r<<16) | (g<<8) | b;
		}

		// ---------------------------------------------------------------------------------------
		private static int GetPixelBilinearFixed(int[] pixels, int width, int height, int x, int y, int ox, int oy)
		{
			int p1_x = x + ( ox >> PRECISION_SHIFT );
			int p1_y = y + ( oy >> PRECISION_SHIFT );

			if ( p1_x < 0 )
				p1_x = 0;
			if ( p1_y < 0 )
				p1_y = 0;

			// clamp p1_x and p1_y
			if ( p1_x >= width )
				p1_x = width-1;
			if ( p1_y >= height )
				p1_y = height-1;

			int xx = ox & PRECISION_MASK;
			int yy = oy & PRECISION_MASK;

			// Unlike the inexact form, the corner is clamped to the last column and row and a
			// missing neighbour repeats that pixel, so even a 1x1 image works.
			int p2_x = p1_x + 1;
			int p2_y = p1_y + 1;
			if ( p2_x >= width )
			{
				p2_x = p1_x;
			}
			if ( p2_y >= height )
			{
				p2_y = p1_y;
			}

			int p1 = pixels[ p1_y * width + p1_x ];
			int p2 = pixels[ p1_y * width + p2_x ];
			int p3 = pixels[ p2_y * width + p1_x ];
			int p4 = pixels[ p2_y * width + p2_x ];
			
			byte r, g, b;
			
			int va = (byte)(p1>>16)  + ( ( xx * ( (byte)(p2>>16)-(byte)(p1>>16) ) ) >> PRECISION_SHIFT );
			int vb = (byte)(p3>>16)  + ( ( xx * ( (byte)(p4>>16)-(byte)(p3>>16) ) ) >> PRECISION_SHIFT );
			r = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );

			va = (byte)(p1>>8)  + ( ( xx * ( (byte)(p2>>8)-(byte)(p1>>8) ) ) >> PRECISION_SHIFT );
			vb = (byte)(p3>>8)  + ( ( xx * ( (byte)(p4>>8)-(byte)(p3>>8) ) ) >> PRECISION_SHIFT );
			g = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );
			
			va = (byte)(p1)    + ( ( xx * ( (byte)(p2)-(byte)(p1) ) ) >> PRECISION_SHIFT );
			vb = (byte)(p3)    + ( ( xx * ( (byte)(p4)-(byte)(p3) ) ) >> PRECISION_SHIFT );
			b = (byte)( va + ( ( yy  *(vb-va) ) >> PRECISION_SHIFT ) );

			return unchecked((int)0xff000000) | (r<<16) | (g<<8) | b;
		}
		#endregion
	} // class DisplacementBrush
} // namespace
