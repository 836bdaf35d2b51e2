using System;
using Adorners;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A warm light leak screened over the picture from its left edge (Fit, Fill) or its top edge
    /// (FitVert, FillVert); the light reaches across the shorter side of the picture for the fits
    /// and across the longer side for the fills. It only lightens.
    /// </summary>
    public class OverlayLightFilter : ColorEffectFilter
    {
        public OverlayLightFilter()
        {
            Fit = FitOp.Fit;
        }

        public FitOp Fit { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            bool vertical = Fit == FitOp.FitVert || Fit == FitOp.FillVert;
            bool fill = Fit == FitOp.Fill || Fit == FitOp.FillVert;
            double reach = fill ? Math.Max(Width, Height) : Math.Min(Width, Height);
            double along = vertical ? y : x;
            double across = (vertical ? x - Width / 2.0 : y - Height / 2.0) / reach;
            double light = Math.Max(0, 1 - along / reach) * Math.Max(0, 1 - across * across * 2);
            light *= light;
            return Rgb(SpatialFilterHelper.Screen(r, 255 * light), SpatialFilterHelper.Screen(g, 150 * light), SpatialFilterHelper.Screen(b, 40 * light));
        }
    }
}
