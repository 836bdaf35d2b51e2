using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FantasiaPhone;

namespace Fantasia.Brushes
{
    /// <summary>
    /// Static cache of brush tips; both dictionaries are shared by every brush in the process and
    /// are cleared whole when full, never trimmed one entry at a time.
    /// </summary>
    public static class BrushStore
    {
        const int MAX_BRUSHES = 20;

        //We can store only non-eraser opaque brushes
        static Dictionary<string, PaintBrushFace> _baseBrushes = new Dictionary<string, PaintBrushFace>();

        //We can store selection brushes
        static Dictionary<string, PaintBrushFace> _selectionBrushes = new Dictionary<string, PaintBrushFace>();

        /// <summary>
        /// Color given to every selection brush built through GetSelectionBrush.
        /// </summary>
        public static readonly Color SELECTION_COLOR = Color.FromArgb(255, 0, 0, 255); //Blue
        public static readonly int SELECTION_COLOR_ZERO_ALPHA = SELECTION_COLOR.A;

        static readonly Color BASE_COLOR = Color.FromArgb(255, 0, 0, 0); //Black

        //Use this method to create non-eraser brush
        public static PaintBrushFace CreateNewBrush(BrushFaceType type, int width, int height, bool isEraser, Color color, byte opacity, byte hardness, float spacing, float jitter, float angleDeg)
        {
            //Get existing brush if we can. This will avoid repeated joint brushes values recalculations
            string key = GetBaseKey(type, width, height, isEraser, opacity, hardness, angleDeg);
            PaintBrushFace brushBase;
            // A cache hit still gets a clone with its own color, spacing and jitter, so callers
            // can change those without touching the cached base.
            if (_baseBrushes.TryGetValue(key, out brushBase))
            {

                // Erasers skip the clone, so every caller with the same key shares one instance,
                // and color, spacing and jitter from this call are ignored.
                if(isEraser)
                    return brushBase;
                PaintBrushFace brush = brushBase.Clone();
                brush.ChangeColor(color);

                brush.Spacing = spacing;
                brush.Jitter = jitter;

                return brush; 
            }

            //1. We're full - evict all
            if (_baseBrushes.Count >= MAX_BRUSHES) _baseBrushes.Clear();

            //2. Create sligtly transparent brush base
            brushBase = new PaintBrushFace(type, width, height, isEraser, opacity, hardness, spacing, jitter, angleDeg);
            // The cached base keeps the spacing and jitter of the first caller; later callers
            // overwrite them only on their clone.
            _baseBrushes[key] = brushBase;

            //3. Create colored clone and return it
            var ret = brushBase.Clone();
            ret.ChangeColor(color);

            return ret;
        }

        //Use this method to create selection brushes
        public static PaintBrushFace GetSelectionBrush(BrushFaceType type, int width, int height, bool isEraser, byte opacity, byte hardness, float spacing, float angleDeg)
        {
            //Use existing if possible
            string key = GetBaseKey(type, width, height, isEraser, opacity, hardness, angleDeg);
            PaintBrushFace brushBase;
            // Selection brushes are returned shared, not cloned, so a caller that changes one
            // changes it for every later caller with the same key.
            if (_selectionBrushes.TryGetValue(key, out brushBase))
                return brushBase;

            //1. We're full - evict all
            if (_selectionBrushes.Count >= MAX_BRUSHES) _selectionBrushes.Clear();

            //2. Create slightly transparent brush base
            brushBase = CreateNewBrush(type, width, height, isEraser, SELECTION_COLOR, opacity, hardness, spacing, 0, angleDeg);
            _selectionBrushes[key] = brushBase;

            return brushBase;
        }

        //Get base key by culling all properties except color
        static string GetBaseKey(PaintBrushFace brush)
        {
            return GetBaseKey(brush.Type, brush.Width, brush.Height, brush.IsEraser, brush.Opacity, brush.Hardness, brush.AngleDeg);
        }

        //Get base key from the set of parameters
        static string GetBaseKey(BrushFaceType type, int width, int height, bool isEraser, byte opacity, byte hardness, float angleDeg)
        {
            // The angle is scaled and truncated so nearby floats map to one key, e.g. 12.34567
            // becomes 123456; color, spacing and jitter are not part of the key.
            return string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", type, width, height, isEraser, opacity, hardness, (int)(angleDeg * 10000f)); //Remove all precision after 4th decimal digit
        }
    }
}
