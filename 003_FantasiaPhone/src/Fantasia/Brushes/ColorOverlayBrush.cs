/*
 * Paints an overlay of the brush color: the filter, shared by all instances of this class, gets
 * the current color just before it runs on the bitmap.
 */
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;


namespace Fantasia.Brushes
{
	public class ColorOverlayBrush : EffectBrush<ManagedOverlayColorFilter>, IColorBrush
	{
		protected override void SetEffectParameters()
		{
			Effect.FilterColor = _color;
		}

		protected override SilverlightBitmap ApplyEffect(SilverlightBitmap bitmap)
		{
			return Effect.Apply(bitmap);
		}
	}
}
