/*
 * Tints with the brush color: the filter, shared by every instance of this class, takes the
 * current color, then runs once on the commit surface so strokes draw from its result.
 */
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging;
using FantasiaPhone;


namespace Fantasia.Brushes
{
	public class DarkMakeupBrush : EffectBrushDirect<ManagedTintFilter>, IColorBrush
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
