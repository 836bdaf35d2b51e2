using System;
using System.Windows.Media;
using Fantasia.Imaging;

namespace FantasiaPhone
{
    /// <summary>
    /// Meta-information about a different available frame used for placing collage images.
    /// </summary>
    public class FrameInfo
    {
        public string ThumbnailPath;
        public string BasePathOrPng;
        public IFrameOrCollage Frame;
        public Type FrameType;
        public int Width, Height;
        /// <summary>
        /// Plain public fields with no validation: Placeholders and SelectionClips may be null or
        /// differ in length, and nothing checks them.
        /// </summary>
        public Geometry[] Placeholders;
        public Geometry[] SelectionClips;
        public bool FillToFrameInitially;
        public bool IsBeforeAfter;
    }
}
