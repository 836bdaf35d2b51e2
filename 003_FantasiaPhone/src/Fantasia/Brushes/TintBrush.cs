/*
 * A brush that tints through its EffectBrush base: it copies the brush colour into the tint
 * filter's FilterColor, then returns the filter's result for the given bitmap.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Controls;


using Fantasia;
using Fantasia.Imaging;
using Fantasia.Brushes;
using FantasiaPhone;
using Fantasia.Utilities;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;

namespace Fantasia.Brushes
{
    public class TintBrush : EffectBrush<ManagedTintFilter>, IColorBrush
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
