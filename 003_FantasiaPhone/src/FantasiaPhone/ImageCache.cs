using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;

namespace FantasiaPhone
{
    public class ImageCache
    {
        private Dictionary<String, SilverlightBitmap> _cache = new Dictionary<string, SilverlightBitmap>();

        /// <summary>
        /// Keyed by the relative resource uri; the first call decodes and stores the bitmap, later
        /// calls return clones of it.
        /// </summary>
        public SilverlightBitmap Get(String uri)
        {
            SilverlightBitmap result;
            if (_cache.TryGetValue(uri, out result))
                result = (SilverlightBitmap)result.Clone(); // Return a clone to protect the cache
            else
            {
                // The value isn't in the cache, we have to construct it
                WriteableBitmap wb = new WriteableBitmap(1, 1);
                // Open the resource file containing the image
                using (Stream stream = Application.GetResourceStream(new Uri(uri, UriKind.Relative)).Stream)
                    // Put the image into the WriteableBitmap
                    wb.SetSource(stream);

                // The cache keeps its own copy, so changes the first caller makes don't reach later
                // clones.
                result = new SilverlightBitmap(wb);
                _cache[uri] = (SilverlightBitmap)result.Clone();
            }
            
            return result;
        }
        /// <summary>
        /// Decodes the resource on every call and keeps nothing, for images used once.
        /// </summary>
        public static WriteableBitmap GetNoCache(String uri)
        {
            WriteableBitmap wb = new WriteableBitmap(1, 1);
            // Open the resource file containing the image
            using (Stream stream = Application.GetResourceStream(new Uri(uri, UriKind.Relative)).Stream)
                // Put the image into the WriteableBitmap
                wb.SetSource(stream);

            return wb;
        }
        public void ReleaseResources()
        {
            // Dropping the references before GC.Collect lets the decoded bitmaps be reclaimed in
            // this collection.
            _cache.Clear();
            GC.Collect();
        }
    }
}
