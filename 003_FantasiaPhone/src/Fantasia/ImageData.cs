/*
 * Keeps one editable bitmap together with a per-pixel opacity mask and an undo history, and offers
 * the stroke, fill and effect operations that change them. Painting runs in one of three modes:
 * Direct stamps onto the bitmap, OpacityLayer stamps onto the mask and then rebuilds an index
 * range of the bitmap from a base layer and an updated layer or colour, and Mold keeps
 * displacement arrays that a caller-supplied callback turns into pixels. Edits only mark the
 * object dirty; a commit, forced or polled after five seconds, turns them into a history entry
 * holding a difference against a base array shared by consecutive entries of one size, and undo
 * and redo replay those differences. A separate tracking mode chooses whether entries record
 * pixels, mask or displacements, and effect sessions mark a stop entry that undo cannot pass,
 * later collapsing everything after it into one entry. Preview mode swaps in a temporary surface
 * after saving the layer fields, and ExitPreviewMode restores them.
 */
using System;
using System.Windows.Media.Imaging;
using Fantasia.Imaging;
using Fantasia.Brushes;
using Fantasia.Imaging.Silverlight;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Utilities;
using Fantasia.Tools;
using System.Windows.Media;

namespace Fantasia
{
    /// <summary>
    /// The paint mode decides how strokes reach the pixels and what undo restores, while the
    /// tracking mode decides what each new history entry records; the two are set by different
    /// methods and can differ, though Mold painting requires Mold tracking during undo and redo.
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// The flag is true only when SetNewImage gets a picture of another size or undo and redo
        /// recreate the surface at an entry's size; every other notification passes false.
        /// </summary>
        public delegate void ImageChangedHandler(WriteableBitmap newImage, bool dimensionsChanged);
        /// <summary>
        /// Called with this instance whenever OpacityLayer or Mold mode must rebuild its derived
        /// pixels: after SetNewImage, a fill, SetPaintMode and several undo and redo paths.
        /// </summary>
        public delegate void RecalcHandler(ImageData image);

        const int INVALIDATE_FPS = 20;

        /// <summary>
        /// Set by SetOpacityMaskPaintingMode and SetMoldPaintingMode and cleared by
        /// SetDirectPaintingMode; every call site first checks for OpacityLayer or Mold and then
        /// calls it without a null check, so those modes need a callback.
        /// </summary>
        RecalcHandler _recalcBrush;
        /// <summary>
        /// While true, HistoryCreateEntry returns at once, so commits, new images and rendered
        /// controls leave no entry, and StartOpacityTrackingAndSetUndoLimit leaves the current
        /// entry unchanged.
        /// </summary>
        public bool SuspendUndo;

        /// <summary>
        /// Undo and redo copy stored displacements into these arrays in place, using these arrays'
        /// lengths, so the arrays stored in history must be at least as long.
        /// </summary>
        int[] _dispX;
        int[] _dispY;
        /// <summary>
        /// The layer the mask blends from: a clone of the surface taken when opacity painting
        /// starts, the caller's array in Mold mode, or a copy of the temporary surface during
        /// preview.
        /// </summary>
        int[] _original;
        /// <summary>
        /// When null, the opacity composition uses the solid colour channels below, or the colour
        /// map in the additive stroke, instead of a per-pixel updated layer.
        /// </summary>
        int[] _updated;
        int[] _updatedColorMap;
        int _updatedColor;
        /// <summary>
        /// Channels of _updatedColor split once so per-pixel composition does not shift for every
        /// pixel.
        /// </summary>
        int _updatedR;
        int _updatedG;
        int _updatedB;

        /// <summary>
        /// Every stroke, fill and composition writes here; SetNewImage, an undo or redo across a
        /// size change, and preview mode replace the object, so callers should not keep an old
        /// reference.
        /// </summary>
        public SilverlightBitmap CommitSurface;
        /// <summary>
        /// One int per pixel of the current surface. ClampAndCopyArray limits values to 0..255 when
        /// they are stored in history, so a mask value outside that range does not survive an undo
        /// round trip.
        /// </summary>
        public int[] OpacityMask;
        /// <summary>
        /// Pixel copy taken at construction and whenever the size changes; each history entry keeps
        /// a reference, undo restores it, and undoing past the first entry in Direct mode copies it
        /// back onto the surface.
        /// </summary>
        public SilverlightBitmap EraserOriginal;

        /// <summary>
        /// True from the first edit after a commit until the next commit; CanUndo treats pending
        /// edits as something to undo.
        /// </summary>
        bool _commitNeeded;
        /// <summary>
        /// The EraserOriginal whose size was last charged to a history entry, so one bitmap
        /// referenced by many entries is counted once, in the first entry that refers to it.
        /// </summary>
        SilverlightBitmap _lastEraserOriginal;
        /// <summary>
        /// Read by HistoryCreateEntry to decide whether an entry stores a pixel difference, a mask
        /// difference or full displacement copies; only the tracking start and stop methods and
        /// SetPaintMode change it.
        /// </summary>
        PaintMode _undoRedoTrackingMode;
        /// <summary>
        /// Decides which layers undo and redo restore and whether composition or the recalculation
        /// callback runs after them.
        /// </summary>
        PaintMode _paintMode;

        /// <summary>
        /// Reads the current surface, so while preview mode is active it reports the temporary
        /// surface's size.
        /// </summary>
        public int Width
        {
            get { return CommitSurface.Width; }
        }

        public int Height
        {
            get { return CommitSurface.Height; }
        }

        /// <summary>
        /// Switches to opacity painting: the surface is cloned before anything else, _original
        /// takes the clone's pixels and the clone is returned. The mask is reset but not applied,
        /// so the surface stays as it was until SignalUpdatedLayerChanged or a stroke recomposes
        /// it.
        /// </summary>
        public SilverlightBitmap SetOpacityMaskPaintingMode(int[] updated, int updatedColor, int[] updatedColorMap,
            RecalcHandler recalcBrush, bool clearOpacity)
        {
            _paintMode = PaintMode.OpacityLayer;
            _recalcBrush = recalcBrush;

            SilverlightBitmap clone = (SilverlightBitmap)CommitSurface.Clone();
            _original = clone.Pixels;

            _updated = updated;
            _updatedColor = updatedColor;
            // Colour channels are read from bits 16, 8 and 0; for 0x00FF8040 this yields R 255, G
            // 128 and B 64, and the top byte is ignored.
            _updatedR = (_updatedColor >> 16) & 0xFF;
            _updatedG = (_updatedColor >> 8) & 0xFF;
            _updatedB = (_updatedColor >> 0) & 0xFF;
            _updatedColorMap = updatedColorMap;

            // The mask is filled in place rather than reallocated, so its length stays the
            // surface's pixel count; clearOpacity leaves every entry 0, otherwise every entry is
            // 255.
            int len = OpacityMask.Length;
            if (clearOpacity)
            {
                System.Array.Clear(OpacityMask, 0, len);
            }
            else
            {
                for (int i = 0; i < len; i++)
                {
                    OpacityMask[i] = 255;
                }
            }

            return clone;
        }

        /// <summary>
        /// Recomposes the whole surface from the mask, the updated layer and _original after the
        /// caller has changed the updated layer, then repaints and notifies without a size change;
        /// nothing is marked dirty, so no history entry follows from this alone.
        /// </summary>
        public void SignalUpdatedLayerChanged()
        {
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);
            Invalidate();
            InvokeImageChanged(false);
        }

        /// <summary>
        /// Only stores the references and the callback; no pixels change until the callback is
        /// invoked, for example by SetNewImage or an undo.
        /// </summary>
        public void SetMoldPaintingMode(int[] original, int[] dispX, int[] dispY, RecalcHandler recalcMold)
        {
            _paintMode = PaintMode.Mold;
            _recalcBrush = recalcMold;
            _original = original;
            _dispX = dispX;
            _dispY = dispY;
        }

        /// <summary>
        /// Returns null after SetDirectPaintingMode; otherwise the layer set by the last opacity,
        /// mold, preview or restored mode.
        /// </summary>
        public int[] GetOriginalSurfaceIfAny()
        {
            return _original;
        }

        /// <summary>
        /// Drops the layer references and the callback but leaves _updatedColor, its channels and
        /// _updatedColorMap as they were.
        /// </summary>
        public void SetDirectPaintingMode()
        {
            _paintMode = PaintMode.Direct;
            _original = null;
            _updated = null;
            _recalcBrush = null;
            _dispX = null;
            _dispY = null;
        }

        public SilverlightBitmap GetData()
        {
            return CommitSurface;
        }

        /// <summary>
        /// Passes false for manipulateOnly, so the mask and the eraser original are allocated.
        /// </summary>
        public ImageData(WriteableBitmap data)
            : this(data, false)
        {
        }

        /// <summary>
        /// Invoked when a significant change in image occurs.
        /// This usually leads to the updating
        /// of drawing canvas in UI. Clients of this object can add
        /// or remove callbacks to ImageChanged event.
        /// </summary>
        public event ImageChangedHandler ImageChanged;

        /// <summary>
        /// Creates a new instance. The manipulateOnly should be true
        /// if the created object remains untouched until EnterPreviewMode
        /// or SetNewImage is called. This is a memory optimization
        /// when we create image data objects in InnerAddNewStripper and
        /// in CropMainPage.PerformCrop. These preview data sources
        /// never need these two fields.
        /// </summary>
        public ImageData(WriteableBitmap data, bool manipulateOnly)
        {
            this.CommitSurface = new SilverlightBitmap(data);

            if (!manipulateOnly)
            {
                // Mask length is width times height; a 640×480 picture gets 307,200 entries.
                this.OpacityMask = new int[CommitSurface.Width * CommitSurface.Height];
                EraserOriginal = CommitSurface.CloneDataOnly();
            }
        }
        /// <summary>
        /// Compared against the summed ApproximateSizeBytes of all entries; SetUndoSizeMb replaces
        /// it.
        /// </summary>
        int _maxUndoSize = 50 * 1024 * 1024 * 8; // bytes

        /// <summary>
        /// The title CommitIfNeeded() gives an entry, and the one GetUndoTitle reports while edits
        /// are pending.
        /// </summary>
        const string DRAW_ENTRY_NAME = "Draw";

        /// <summary>
        /// Stores edit history. Each items stores a diff from its previous item.
        /// </summary>
        List<HistoryItem> _history = new List<HistoryItem>();

        /// <summary>
        /// Index of the entry matching what is shown. −1 means before the first entry, whose state
        /// undo rebuilds from entry 0's eraser original, the remembered mask value or zeroed
        /// displacements. Each new entry sets it to the last index.
        /// </summary>
        int _historyIndex = -1;

        /// <summary>
        /// Set by MarkDirty on the first edit after a commit and by every commit, so the period
        /// below runs from the start of the pending edits.
        /// </summary>
        DateTime _lastCommitted = DateTime.MinValue;
        TimeSpan _commitPeriod = TimeSpan.FromSeconds(5);

        /// <summary>
        /// At 50 ms, InvalidateIfTime repaints at most about twenty times a second.
        /// </summary>
        TimeSpan _invalidateInterval = TimeSpan.FromMilliseconds(50);
        DateTime _lastInvalidated = DateTime.MinValue;

        /// <summary>
        /// Meant to be polled during drawing. With the first edit at t=0, calls at t=3 s only raise
        /// ImageChanged so the view can update, and a call at t=5.1 s commits; without pending
        /// edits it returns at once.
        /// </summary>
        public void CommitIfNeededAndTime()
        {
            if (!_commitNeeded)
            {
                return;
            }
            if ((DateTime.Now - _lastCommitted) > _commitPeriod)
            {
                CommitIfNeeded();
            }
            else
            {
                InvokeImageChanged(false);
            }
        }

        /// <summary>
        /// Commit directly changes to _current surface
        /// </summary>
        public void CommitIfNeeded()
        {
            CommitIfNeeded(DRAW_ENTRY_NAME);
        }
        /// <summary>
        /// Marks dirty first so CommitIfNeeded always writes an entry under this name, even when
        /// nothing was pending; an older pending timestamp is kept.
        /// </summary>
        public void AddUndoEntry(string historyEntryName)
        {
            MarkDirty();
            CommitIfNeeded(historyEntryName);
        }
        /// <summary>
        /// The flag is cleared before the entry is created, and the collection afterwards reclaims
        /// arrays from entries the new one discarded or truncation removed.
        /// </summary>
        public void CommitIfNeeded(string historyEntryName)
        {
            if (!_commitNeeded)
            {
                return;
            }
            _commitNeeded = false;

            _lastCommitted = DateTime.Now;

            HistoryCreateEntry(historyEntryName);
            InvokeImageChanged(false);

            GC.Collect();
        }
        /// <summary>
        /// The new bitmap becomes the surface, the brush recalculates in the layered modes so the
        /// entry captures recomposed layers, then one entry is recorded and listeners are told
        /// whether the size changed.
        /// </summary>
        public void SetNewImage(WriteableBitmap newImage, string undoStackOperationName)
        {
            bool dimensionsChanged =
                newImage.PixelWidth != CommitSurface.Width ||
                newImage.PixelHeight != CommitSurface.Height;

            if (dimensionsChanged)
            {
                // add dummy entry
                if (_historyIndex < 0)
                {
                    // A size change with no history yet first records the current picture as
                    // "Original", so undo can return to it.
                    HistoryCreateEntry("Original");
                }
            }

            this.CommitSurface = new SilverlightBitmap(newImage);

            // The mask and eraser original must match the new pixel count. At the same size they
            // are kept; the brush recalculation below clears the mask for the new picture.
            if (dimensionsChanged)
            {
                this.OpacityMask = new int[CommitSurface.Width * CommitSurface.Height];
                EraserOriginal = CommitSurface.CloneDataOnly();
            }
            // Layered modes rebuild from the new picture; _recalcBrush must have been set by the
            // matching painting-mode call.
            if (_paintMode == PaintMode.OpacityLayer || _paintMode == PaintMode.Mold)
            {
                _recalcBrush(this);
            }

            HistoryCreateEntry(undoStackOperationName);
            InvokeImageChanged(dimensionsChanged);

            GC.Collect();
        }
        /// <summary>
        /// Draws a UI element onto the bitmap with an optional transform and records it at once.
        /// _commitNeeded is left unchanged, so pending strokes are folded into this entry's
        /// difference and a later commit still adds an entry of its own.
        /// </summary>
        public void RenderControl(FrameworkElement control, string historyEntryName, Transform optionalTransform)
        {
            CommitSurface.Bitmap.Render(control, optionalTransform);
            Invalidate();

            HistoryCreateEntry(historyEntryName);
            InvokeImageChanged(false);

            GC.Collect();
        }
        public void SetPrimaryColor(Color newColor)
        {
        }

        #region Optimized Paint Engine

        /// <summary>
        /// Source of jitter offsets for every jittered stamp handler.
        /// </summary>
        FastRandom _random = new FastRandom();
        /// <summary>
        /// Finishes a stroke by repainting if the 50 ms interval has passed and by marking the edit
        /// for a later commit.
        /// </summary>
        public void EndDraw()
        {
            InvalidateIfTime();
            MarkDirty();
        }
        /// <summary>
        /// Coordinates arrive as brush centres; subtracting half the brush size makes them top-left
        /// corners, so with a 31-pixel brush x=100 becomes 85. The helper calls the handler for
        /// each stamp along the line; the caller has to invalidate.
        /// </summary>
        public void DrawEraserNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawEraserHandler);
            MarkDirty();
        }
        /// <summary>
        /// Same centring and line walk as the eraser, with the three effect bitmaps forwarded to
        /// every stamp.
        /// </summary>
        public void DrawEffectNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush,
            SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap, SilverlightBitmap effectBitmap)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            GenericHelper.EffectLineForEach(fromX, fromY, toX, toY, brush, originalBitmap, opacityBitmap, effectBitmap, DrawEffectHandler);
            MarkDirty();
        }
        /// <summary>
        /// Zeroes every pixel and commits an entry named "Clear" immediately.
        /// </summary>
        public void Clear_UNUSED()
        {
            System.Array.Clear(CommitSurface.Pixels, 0, CommitSurface.Pixels.Length);

            Invalidate();
            MarkDirty();
            CommitIfNeeded("Clear");
            InvokeImageChanged(false);
        }
        /// <summary>
        /// Fills every pixel with one colour, lets the layered modes recalculate, then commits an
        /// entry named "Fill Color" immediately.
        /// </summary>
        public void Fill_UNUSED(int color)
        {
            int[] pixels = CommitSurface.Pixels;
            int len = pixels.Length;

            for (int i = 0; i < len; i++)
            {
                pixels[i] = color;
            }

            if (_paintMode == PaintMode.OpacityLayer || _paintMode == PaintMode.Mold) 
            {
                _recalcBrush(this);
            }

            Invalidate();
            MarkDirty();
            CommitIfNeeded("Fill Color");
            InvokeImageChanged(false);
        }
        /// <summary>
        /// Only the first call after a commit records the time, so repeated calls during a long
        /// stroke do not postpone the five-second commit.
        /// </summary>
        public void MarkDirty()
        {
            if (!_commitNeeded)
            {
                _lastCommitted = DateTime.Now;
                _commitNeeded = true;
            }
        }
        /// <summary>
        /// Drops the pending flag without creating an entry; the changed pixels stay and are folded
        /// into the next entry's difference.
        /// </summary>
        public void MarkClean()
        {
            _commitNeeded = false;
        }
        /// <summary>
        /// With the last repaint at 0 ms, a call at 30 ms does nothing and a call at 60 ms repaints
        /// and restarts the interval from 60.
        /// </summary>
        public void InvalidateIfTime()
        {
            var now = DateTime.Now;
            if ((now - _lastInvalidated) > _invalidateInterval)
            {
                _lastInvalidated = now;
                CommitSurface.Bitmap.Invalidate();
            }
        }
        /// <summary>
        /// Resets the interval clock, so an InvalidateIfTime within the next 50 ms is skipped.
        /// </summary>
        public void Invalidate()
        {
            _lastInvalidated = DateTime.Now;
            CommitSurface.Bitmap.Invalidate();
        }
        #endregion

        #region Preview mode
        /// <summary>
        /// Saves every layer field and the surface so ExitPreviewMode can restore them, then draws
        /// onto tempSurface; calling it twice without exiting throws. The paint mode is not
        /// changed.
        /// </summary>
        internal void EnterPreviewMode(SilverlightBitmap tempSurface,
            int[] updated, int updatedColor, int[] updatedColorMap, bool useOpacityMask)
        {
            if (_isInPreviewMode)
            {
                throw new InvalidOperationException("Already in preview mode");
            }

            _savedOpacityMask = OpacityMask;
            _savedOriginal = _original;
            _savedUpdated = _updated;
            _savedUpdatedColor = _updatedColor;
            _savedR = _updatedR;
            _savedG = _updatedG;
            _savedB = _updatedB;
            _savedUpdatedColorMap = _updatedColorMap;
            _savedCommitNeeded = _commitNeeded;
            _savedPreviewSurface = CommitSurface;

            if (_paintMode == PaintMode.OpacityLayer || useOpacityMask)
            {
                // The preview mask is reused when its length matches the temporary surface and
                // only cleared; a surface of another pixel count gets a new array.
                if (_previewOpacityMask == null || _previewOpacityMask.Length != tempSurface.Pixels.Length)
                {
                    _previewOpacityMask = new int[tempSurface.Pixels.Length];
                }
                else
                {
                    System.Array.Clear(_previewOpacityMask, 0, _previewOpacityMask.Length);
                }

                // A copy of the temporary surface becomes the blend base, so mask strokes during
                // preview recompose from the preview picture rather than from the main image.
                _original = tempSurface.CloneData();

                _updated = updated;
                _updatedColor = updatedColor;
                _updatedR = (_updatedColor >> 16) & 0xFF;
                _updatedG = (_updatedColor >> 8) & 0xFF;
                _updatedB = (_updatedColor >> 0) & 0xFF;

                _updatedColorMap = updatedColorMap;

                OpacityMask = _previewOpacityMask;
            }

            // From here on strokes, invalidation and ImageChanged all see the temporary surface.
            CommitSurface = tempSurface;

            _isInPreviewMode = true;
        }
        /// <summary>
        /// True between EnterPreviewMode and ExitPreviewMode; both check it and throw on the wrong
        /// state.
        /// </summary>
        bool _isInPreviewMode;
        int[] _savedOpacityMask;
        int[] _savedOriginal;
        int[] _savedUpdated;
        int[] _savedUpdatedColorMap;
        int _savedUpdatedColor;
        int _savedR, _savedG, _savedB;
        bool _savedCommitNeeded;
        /// <summary>
        /// The main surface set aside for the duration of the preview.
        /// </summary>
        SilverlightBitmap _savedPreviewSurface;
        /// <summary>
        /// Kept after ExitPreviewMode so the next preview of the same pixel count can reuse it.
        /// </summary>
        int[] _previewOpacityMask;

        /// <summary>
        /// Restores the saved layers and the main surface and clears the saved references.
        /// _commitNeeded returns to its value before the preview, so strokes made during the
        /// preview leave nothing pending.
        /// </summary>
        internal void ExitPreviewMode()
        {
            if (!_isInPreviewMode)
            {
                throw new InvalidOperationException("Not in preview mode");
            }

            OpacityMask = _savedOpacityMask;
            _original = _savedOriginal;
            _updated = _savedUpdated;
            _updatedColor = _savedUpdatedColor;
            _updatedR = _savedR;
            _updatedG = _savedG;
            _updatedB = _savedB;
            _updatedColorMap = _savedUpdatedColorMap;

            _savedOpacityMask = null;
            _savedOriginal = null;
            _savedUpdated = null;
            _savedUpdatedColorMap = null;

            _commitNeeded = _savedCommitNeeded;

            CommitSurface = _savedPreviewSurface;
            _savedPreviewSurface = null;

            _isInPreviewMode = false;
        }

        #endregion

        #region Painting API
        /// <summary>
        /// Centres the coordinates and picks the jittered handler when JitterAbs is above zero;
        /// only marks dirty, so the caller invalidates.
        /// </summary>
        public void DrawBrushRoundDownNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushRoundDownHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushRoundDownHandler);
            }
            MarkDirty();
        }

        /// <summary>
        /// Each stamp receives the colour map; like the other stroke methods it marks dirty without
        /// repainting.
        /// </summary>
        public void DrawBrushColorMap(int fromX, int fromY, int toX, int toY,
            int[] colorMap, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEachExtraArray(fromX, fromY, toX, toY, colorMap, brush, DrawBrushColorMapHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEachExtraArray(fromX, fromY, toX, toY, colorMap, brush, DrawBrushColorMapHandler);
            }
            MarkDirty();
        }

        /// <summary>
        /// Each stamp receives the smudge face array alongside the brush; repainting is left to the
        /// caller.
        /// </summary>
        public void DrawBrushSmudge(int fromX, int fromY, int toX, int toY,
            PaintBrushFace brush, int[] smudgeFace)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEachExtraArray(fromX, fromY, toX, toY, smudgeFace, brush, DrawBrushSmudgeHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEachExtraArray(fromX, fromY, toX, toY, smudgeFace, brush, DrawBrushSmudgeHandler);
            }
            MarkDirty();
        }

        public void DrawBrushHighlightNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushHighlightHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushHighlightHandler);
            }
            MarkDirty();
        }

        public void DrawBrushLightNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushLightHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushLightHandler);
            }
            MarkDirty();
        }

        public void DrawBrushRoundUpNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushRoundUpHandlerJitter);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushRoundUpHandler);
            }
            MarkDirty();
        }


        /// <summary>
        /// Adds brush opacity into the mask along the line, then recomposes only a linear index
        /// range around it. Example: width 100, centred ends (10,20) and (30,5), an 8×8 brush with
        /// jitter 4: indexes 2010 and 530, delta 2, margin 10×100+10=1010, so the range is
        /// −480..3020, clamped to 0..3020.
        /// </summary>
        public void DrawBrushOnOpacityLayerAddNoInvalidate(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            if (brush.JitterAbs > 0)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, PaintOpacityHandlerAddJitter);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, PaintOpacityHandlerAdd);
            }

            // Row-major indexes of the two corners; the range between them covers whole rows, so
            // the recomposed area can be much wider than the stroke.
            int fromIndex = fromY * CommitSurface.Width + fromX;
            int toIndex = toY * CommitSurface.Width + toX;

            int min, max;
            if (fromIndex < toIndex) { min = fromIndex; max = toIndex; }
            else { min = toIndex; max = fromIndex; }

            // The margin adds one brush height plus half the jitter in rows and one brush width
            // plus half the jitter in columns, so jittered stamps near either end are still inside
            // the range.
            int delta = brush.JitterAbs >> 1;
            int lineDelta = (brush.Height + delta) * CommitSurface.Width +
                (brush.Width + delta);
            min -= lineDelta;
            max += lineDelta;

            // Clamping keeps the range within the pixel array when the stroke runs off the top or
            // bottom.
            if (min < 0) min = 0;
            if (max > CommitSurface.Pixels.Length) max = CommitSurface.Pixels.Length;

            // Recompose source, in order: the solid colour when there is neither an updated layer
            // nor a colour map, the colour map when only it is set, otherwise the updated layer.
            if (_updated == null)
            {
                if (_updatedColorMap == null)
                {
                    GenericHelper.ApplyOpacityPostAddOpaque(OpacityMask, _updatedR, _updatedG, _updatedB,
                        _original, CommitSurface, min, max);
                }
                else
                {
                    GenericHelper.ApplyOpacityPostAddOpaqueGradient(OpacityMask, _updatedColorMap,
                        _original, CommitSurface, min, max);
                }
            }
            else
            {
                GenericHelper.ApplyOpacityPostAdd(OpacityMask, _updated,
                    _original, CommitSurface, min, max);
            }

            MarkDirty();
        }
        private void PaintOpacityHandlerAdd(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.DrawOpacityAdd(x, y, brush, OpacityMask, CommitSurface.Width, CommitSurface.Height);
        }
        private void DrawBrushColorMapHandler(int x, int y,
            int[] colorMap, PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitRoundUpColorMap(brush, CommitSurface, x, y, colorMap);
        }
        /// <summary>
        /// The offset is _random.Next(jit) minus half the jitter, which roughly centres it: for jit
        /// 10 the Next result has 5 subtracted before it is added to each coordinate.
        /// </summary>
        private void DrawBrushColorMapHandlerJitter(int x, int y,
            int[] colorMap, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitRoundUpColorMap(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1), colorMap);
        }
        private void DrawBrushSmudgeHandler(int x, int y, int[] smudgeData,
            PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitRoundUpSmudge(brush, CommitSurface, x, y, smudgeData);
        }
        private void DrawBrushSmudgeHandlerJitter(int x, int y, int[] smudgeData,
            PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitRoundUpSmudge(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1), smudgeData);
        }
        private void DrawBrushRoundDownHandler(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitRoundDown(brush, CommitSurface, x, y);
        }
        private void DrawBrushRoundDownHandlerJitter(int x, int y, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitRoundDown(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1));
        }
        private void DrawBrushLightHandler(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitLight(brush, CommitSurface, x, y);
        }
        private void DrawBrushLightHandlerJitter(int x, int y, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitLight(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1));
        }
        private void DrawBrushHighlightHandler(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitHighlight(brush, CommitSurface, x, y);
        }
        private void DrawBrushHighlightHandlerJitter(int x, int y, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitHighlight(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1));
        }

        private void DrawBrushRoundUpHandler(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.ClipAndBlitRoundUp(brush, CommitSurface, x, y);
        }

        private void PaintOpacityHandlerAddJitter(int x, int y, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.DrawOpacityAdd(x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1), brush, OpacityMask, CommitSurface.Width,
                CommitSurface.Height);
        }

        private void DrawBrushRoundUpHandlerJitter(int x, int y, PaintBrushFace brush)
        {
            int jit = brush.JitterAbs;
            GenericHelper.ClipAndBlitRoundUp(brush, CommitSurface,
                x + _random.Next(jit) - (jit >> 1),
                y + _random.Next(jit) - (jit >> 1));
        }

        public void BeginOriginalUpdatedLayersAndMaskChange()
        {
        }
        public void EndOriginalUpdatedLayersAndMaskChange()
        {
        }
        /// <summary>
        /// Copies _original over the surface to show the picture without the mask; the byte count
        /// is the int count times four. The assert only runs in debug builds; BlockCopy throws
        /// ArgumentException if _original holds more than the surface.
        /// </summary>
        public void PreviewOriginalOpacityMask()
        {
            Debug.Assert(_original.Length == CommitSurface.Pixels.Length, "Original and surface lengths don't match");
            Buffer.BlockCopy(_original, 0, CommitSurface.Pixels, 0, _original.Length * 4);
            Invalidate();
        }
        /// <summary>
        /// Undoes PreviewOriginalOpacityMask by recomposing from the unchanged mask; nothing is
        /// marked dirty.
        /// </summary>
        public void ReapplyOpacityMaskAfterPreview()
        {
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);
            Invalidate();
        }
        /// <summary>
        /// Sets every mask entry to one value, recomposes the whole surface and marks dirty so the
        /// next commit records it.
        /// </summary>
        public void FillOpacityLayer(int opacityValue)
        {
            DrawingHelper.Fill(OpacityMask, opacityValue);
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// Copies OpacityMask.Length bytes from the given array, which must be at least that long,
        /// then recomposes and marks dirty; it is the counterpart of ExtractOpacityLayer.
        /// </summary>
        public void FillOpacityLayer(byte[] opacityMask)
        {
            int len = OpacityMask.Length;
            for (int i = 0; i < len; i++)
            {
                OpacityMask[i] = opacityMask[i];
            }

            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// DrawingHelper overwrites the whole mask with a horizontal gradient sized by Width and
        /// Height; recomposition, repaint and dirty marking follow as for the other fills.
        /// </summary>
        public void FillOpacityLayerHorizontalGradient()
        {
            DrawingHelper.FillHorizontalGradient(OpacityMask, Width, Height);
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// As the horizontal fill, but with DrawingHelper's vertical gradient.
        /// </summary>
        public void FillOpacityLayerVerticalGradient()
        {
            DrawingHelper.FillVerticalGradient(OpacityMask, Width, Height);
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// As the other fills, with DrawingHelper's vignette over the current Width and Height.
        /// </summary>
        public void FillOpacityLayerVignetteGradient()
        {
            DrawingHelper.FillVignetteGradient(OpacityMask, Width, Height);
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        public void FillOpacityLayerBorderFade()
        {
            // Border width is a twentieth of the picture width kept within 8..34: width 480 gives
            // 24, width 1000 gives 34, width 100 gives 8.
            int border = Width / 20;
            if (border > 34) border = 34;
            if (border < 8) border = 8;

            DrawingHelper.FillBorderFade(OpacityMask, Width, Height, border, border);
            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// Each mask value is cast to a byte, so values outside 0..255 wrap (256 becomes 0); the
        /// target array must be at least as long as the mask.
        /// </summary>
        public void ExtractOpacityLayer(byte[] saveToArray)
        {
            int len = OpacityMask.Length;
            for (int i = 0; i < len; i++)
            {
                saveToArray[i] = (byte)OpacityMask[i];
            }
        }
        /// <summary>
        /// Replaces each value v with 255−v and reports whether the result is entirely 0 or
        /// entirely 255; a mask that was all 255 gives all0 true. An empty mask leaves both flags
        /// true.
        /// </summary>
        public void InvertOpacityLayer(out bool all0, out bool all255)
        {
            int len = OpacityMask.Length;
            all0 = true; all255 = true;
            for (int i = 0; i < len; i++)
            {
                int x = 255 - OpacityMask[i];
                if (x != 0) all0 = false;
                if (x != 255) all255 = false;

                OpacityMask[i] = x;
            }

            GenericHelper.ApplyOpacityMask(OpacityMask, _updated, _original, CommitSurface);

            Invalidate();
            MarkDirty();
        }
        /// <summary>
        /// Raises mask values along the line with the blend-up stamp, then recomposes the same
        /// index range as the additive stroke, from the solid colour when there is no updated layer
        /// and from the updated layer otherwise.
        /// </summary>
        public void DrawBrushOnOpacityLayerBlendUpNoInvalidateTransparency(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, PaintOpacityHandlerBlendUp);

            int fromIndex = fromY * CommitSurface.Width + fromX;
            int toIndex = toY * CommitSurface.Width + toX;

            int min, max;
            if (fromIndex < toIndex) { min = fromIndex; max = toIndex; }
            else { min = toIndex; max = fromIndex; }

            int delta = brush.JitterAbs >> 1;
            int lineDelta = (brush.Height + delta) * CommitSurface.Width +
                (brush.Width + delta);
            min -= lineDelta;
            max += lineDelta;

            if (min < 0) min = 0;
            if (max > CommitSurface.Pixels.Length) max = CommitSurface.Pixels.Length;

            if (_updated == null)
            {
                GenericHelper.ApplyOpacityPostAddOpaque(OpacityMask, _updatedR, _updatedG, _updatedB,
                    _original, CommitSurface, min, max);
            }
            else
            {
                GenericHelper.ApplyOpacityPostAdd(OpacityMask, _updated,
                    _original, CommitSurface, min, max);
            }

            MarkDirty();
        }
        /// <summary>
        /// Same mask stroke and range as the transparency variant, but both branches recompose with
        /// the opaque helper; the second passes the updated layer in place of the colour channels.
        /// </summary>
        public void DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, PaintOpacityHandlerBlendUp);

            int fromIndex = fromY * CommitSurface.Width + fromX;
            int toIndex = toY * CommitSurface.Width + toX;

            int min, max;
            if (fromIndex < toIndex) { min = fromIndex; max = toIndex; }
            else { min = toIndex; max = fromIndex; }

            int delta = brush.JitterAbs >> 1;
            int lineDelta = (brush.Height + delta) * CommitSurface.Width +
                (brush.Width + delta);
            min -= lineDelta;
            max += lineDelta;

            if (min < 0) min = 0;
            if (max > CommitSurface.Pixels.Length) max = CommitSurface.Pixels.Length;

            if (_updated == null)
            {
                GenericHelper.ApplyOpacityPostAddOpaque(OpacityMask, _updatedR, _updatedG, _updatedB,
                    _original, CommitSurface, min, max);
            }
            else
            {
                GenericHelper.ApplyOpacityPostAddOpaque(OpacityMask, _updated,
                    _original, CommitSurface, min, max);
            }

            MarkDirty();
        }
        private void PaintOpacityHandlerBlendUp(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.DrawOpacityBlendUp(x, y, brush, OpacityMask, CommitSurface.Width, CommitSurface.Height);
        }
        /// <summary>
        /// Lowers mask values along the line and recomposes the affected range with the subtracting
        /// helpers. Unlike the drawing variants it repaints itself, subject to the 50 ms interval.
        /// </summary>
        public void EraseBrushOnOpacityLayerBlendDownNoInvalidateTransparency(int fromX, int fromY, int toX, int toY, PaintBrushFace brush)
        {
            fromX -= brush.Width / 2;
            fromY -= brush.Height / 2;
            toX -= brush.Width / 2;
            toY -= brush.Height / 2;

            GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, EraseOpacityHandlerBlendDown);

            int fromIndex = fromY * CommitSurface.Width + fromX;
            int toIndex = toY * CommitSurface.Width + toX;

            int min, max;
            if (fromIndex < toIndex) { min = fromIndex; max = toIndex; }
            else { min = toIndex; max = fromIndex; }

            int delta = brush.JitterAbs >> 1;
            int lineDelta = (brush.Height + delta) * CommitSurface.Width +
                (brush.Width + delta);
            min -= lineDelta;
            max += lineDelta;

            if (min < 0) min = 0;
            if (max > CommitSurface.Pixels.Length) max = CommitSurface.Pixels.Length;

            if (_updated == null)
            {
                GenericHelper.ApplyOpacityPostSubtractOpaque(
                    OpacityMask, _updatedR, _updatedG, _updatedB,
                    _original, CommitSurface, min, max);
            }
            else
            {
                GenericHelper.ApplyOpacityPostSubtract(
                    OpacityMask, _updated, _original, CommitSurface, min, max);
            }
            InvalidateIfTime();
            MarkDirty();
        }
        private void EraseOpacityHandlerBlendDown(int x, int y, PaintBrushFace brush)
        {
            GenericHelper.EraseOpacityBlendDown(x, y, brush, OpacityMask, CommitSurface.Width, CommitSurface.Height);
        }

        public void DrawBrushOnSelectionOpacityMask(int fromX, int fromY, int toX, int toY, PaintBrushFace brush, bool isAddingToSelection)
        {
            int compensateX = brush.Width / 2;
            int compensateY = brush.Height / 2;
            fromX -= compensateX;
            fromY -= compensateY;
            toX -= compensateX; toY -= compensateY;

            if (isAddingToSelection)
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, DrawBrushOnOpacityMaskHandler);
            }
            else
            {
                GenericHelper.LineForEach(fromX, fromY, toX, toY, brush, EraseOpacityMaskHandler);
            }
        }

        private void EraseOpacityMaskHandler(int x, int y, PaintBrushFace brush)
        {
        }

        private void DrawBrushOnOpacityMaskHandler(int x, int y, PaintBrushFace brush)
        {
        }

        /// <summary>
        /// Each eraser stamp reduces pixel alpha under the brush on the current surface.
        /// </summary>
        private void DrawEraserHandler(int x, int y, PaintBrushFace paintBrush)
        {
            GenericHelper.ClipAndBlitAlphaReduce(paintBrush, CommitSurface, x, y);
        }
        private void DrawEffectHandler(int x, int y, PaintBrushFace paintBrush,
            SilverlightBitmap originalBitmap, SilverlightBitmap opacityBitmap,
            SilverlightBitmap effectBitmap)
        {
            GenericHelper.ClipAndBlitEffect(paintBrush, CommitSurface,
                originalBitmap, opacityBitmap, effectBitmap, x, y);
        }

        public void DrawPencil(Point from, Point to)
        {
        }

        public void OutputText(Point pos, string text)
        {
        }

        public void DeleteSelection()
        {
        }

        #endregion

        #region History management

        /// <summary>
        /// Pending edits are committed first, so they become the newest entry and are the first
        /// thing taken back: with the index at 3 and a stroke pending, the commit creates entry 4
        /// and the undo returns to 3.
        /// </summary>
        public void Undo()
        {
            CommitIfNeeded();

            if (CanUndo())
            {
                _commitNeeded = false;

                HistoryMoveToEntry(false);
            }
        }

        /// <summary>
        /// Pending edits are committed first, as Undo does; the commit drops the entries ahead, so
        /// a new stroke is kept and not overwritten by a redone state.
        /// </summary>
        public void Redo()
        {
            CommitIfNeeded();

            if (CanRedo())
            {
                _commitNeeded = false;

                HistoryMoveToEntry(true);
            }
        }

        /// <summary>
        /// Move to an earlier (undo) or later (redo) entry in history.
        /// The history index is incremented or decremented by this method.
        /// </summary>
        /// <param name="moveForward">True to move to the next (later) item.
        /// False to move to the previous (earlier) item.</param>
        private void HistoryMoveToEntry(bool moveForward)
        {
            // Set when the step lands on index 0 from −1 or on −1 from 0; those cases write the
            // surface directly and skip the generic difference replay at the end.
            bool allPixelsAlreadyUpToDate = false;

            if (moveForward)
            {
                // Redo from −1 to 0: entry 0's base array still holds state 0, because undoing to
                // −1 does not modify it, so it is copied back as is.
                _historyIndex++;
                if (_historyIndex == 0)
                {
                    allPixelsAlreadyUpToDate = true;
                    // When undoing, you usually want to revert back to the original image
                    // before reapply_opacity.
                    switch (_paintMode)
                    {
                        case PaintMode.Direct:
                            System.Buffer.BlockCopy(_history[0].Shared_CurrentUndoRedo_BaseArray_Pixels, 0,
                                CommitSurface.Pixels, 0, CommitSurface.Pixels.Length * sizeof(int));
                            break;
                        case PaintMode.OpacityLayer:
                            if (_undoRedoTrackingMode == PaintMode.OpacityLayer)
                            {
                                // While the mask is tracked, entry 0's mask base is restored and
                                // composition rebuilds the pixels; otherwise pixels are restored
                                // and the brush recalculates its layers.
                                CopyByteToIntArray(_history[0].Shared_CurrentUndoRedo_BaseArray_OpacityMask, OpacityMask);

                                GenericHelper.ApplyOpacityMask(OpacityMask, _updated,
                                    _original, CommitSurface);
                            }
                            else
                            {
                                System.Buffer.BlockCopy(_history[0].Shared_CurrentUndoRedo_BaseArray_Pixels, 0,
                               CommitSurface.Pixels, 0, CommitSurface.Pixels.Length * sizeof(int));

                                _recalcBrush(this);
                            }
                            break;
                        case PaintMode.Mold:
                            // Entry 0's stored displacements are used when both exist; otherwise
                            // both arrays are zeroed, the state at −1.
                            if (_history[0].DispXIfAny != null && _history[0].DispYIfAny != null)
                            {
                                Array.Copy(_history[0].DispXIfAny, 0, _dispX, 0, _dispX.Length);
                                Array.Copy(_history[0].DispYIfAny, 0, _dispY, 0, _dispY.Length);
                            }
                            else
                            {
                                Array.Clear(_dispX, 0, _dispX.Length);
                                Array.Clear(_dispY, 0, _dispY.Length);
                            }
                            _recalcBrush(this);
                            break;
                        default:
                            throw new ArgumentException("Uknown paint mode: " + _paintMode.ToString());
                    }
                }
            }
            else
            {
                // Undo to −1 reaches a state no entry stores, so it is rebuilt: entry 0's eraser
                // original for pixels, the value given to StartOpacityTrackingAndSetUndoLimit for
                // the mask, or zero displacements.
                _historyIndex--;

                if (_historyIndex == -1)
                {
                    // When undoing, you usually want to revert back to the original image
                    // before reapply_opacity.
                    allPixelsAlreadyUpToDate = true;

                    switch (_paintMode)
                    {
                        case PaintMode.Direct:
                            System.Buffer.BlockCopy(_history[0].EraserOriginal.Pixels, 0,
                                CommitSurface.Pixels, 0, CommitSurface.Pixels.Length * sizeof(int));
                            break;
                        case PaintMode.OpacityLayer:
                            if (_undoRedoTrackingMode == PaintMode.OpacityLayer)
                            {
                                int len = OpacityMask.Length;
                                for (int i = 0; i < len; i++)
                                {
                                    OpacityMask[i] = _lastOpacityMaskValue;
                                }

                                GenericHelper.ApplyOpacityMask(OpacityMask, _updated,
                                    _original, CommitSurface);
                            }
                            else
                            {
                                System.Buffer.BlockCopy(_history[0].EraserOriginal.Pixels, 0,
                                    CommitSurface.Pixels, 0, CommitSurface.Pixels.Length * sizeof(int));

                                _recalcBrush(this);
                            }
                            break;
                        case PaintMode.Mold:
                            Array.Clear(_dispX, 0, _dispX.Length);
                            Array.Clear(_dispY, 0, _dispY.Length);
                            _recalcBrush(this);
                            break;
                        default:
                            throw new ArgumentException("Uknown paint mode: " + _paintMode.ToString());
                    }
                }
            }

            // The special cases above already wrote the surface, so they only repaint and notify.
            if (allPixelsAlreadyUpToDate)
            {
                Invalidate();
                InvokeImageChanged(false);
                return;
            }

            var item = _history[_historyIndex];
            var dimensionsChanged = false;

            // Restores the eraser reference the entry held, so later erasing works against that
            // state.
            if (item.EraserOriginal != null)
            {
                EraserOriginal = item.EraserOriginal;
            }

            if (item.Pixels != null)
            {
                // An entry of another size gets a new surface and a new zeroed mask at its
                // dimensions, and listeners are told the size changed.
                if (CommitSurface.Width != item.Width || CommitSurface.Height != item.Height)
                {
                    dimensionsChanged = true;
                    CommitSurface = new SilverlightBitmap(item.Width, item.Height);
                    OpacityMask = new int[CommitSurface.Width * CommitSurface.Height];
                }

                // The same difference call is used in both directions: redo applies the target
                // entry's difference to the shared base, undo applies the difference of the entry
                // being left. Applying an entry's difference therefore moves the base between that
                // entry's state and the one before it, whichever it currently holds.
                if (moveForward)
                {
                    item.Pixels.GetDataAfterApplyingDifference(item.Shared_CurrentUndoRedo_BaseArray_Pixels);
                }
                else if (_history[_historyIndex + 1].Pixels != null)
                {
                    _history[_historyIndex + 1].Pixels.GetDataAfterApplyingDifference(item.Shared_CurrentUndoRedo_BaseArray_Pixels);
                }

                // The base array now holds the target state and is copied whole onto the surface.
                Buffer.BlockCopy(item.Shared_CurrentUndoRedo_BaseArray_Pixels, 0, CommitSurface.Pixels, 0,
                    CommitSurface.Pixels.Length * sizeof(int));
            }

            if (_paintMode == PaintMode.OpacityLayer)
            {
                if (_undoRedoTrackingMode == PaintMode.OpacityLayer)
                {
                    // The mask comes from the entry's difference when it has one, or from the stop
                    // value when the entry is a stop entry; with neither, the brush recalculates
                    // instead.
                    if (item.OpacityMaskIfAny != null || item.IsOpacityMaskStopGapValid)
                    {
                        if (item.OpacityMaskIfAny != null)
                        {
                            if (moveForward)
                            {
                                item.OpacityMaskIfAny.GetDataAfterApplyingDifference(item.Shared_CurrentUndoRedo_BaseArray_OpacityMask);
                            }
                            else
                            {
                                // We haven't moved item yet there may be some items afterwards that were not rendered
                                _history[_historyIndex + 1].OpacityMaskIfAny.GetDataAfterApplyingDifference(item.Shared_CurrentUndoRedo_BaseArray_OpacityMask);
                            }

                            CopyByteToIntArray(item.Shared_CurrentUndoRedo_BaseArray_OpacityMask, OpacityMask);
                        }
                        else
                        {
                            // The stop value is written into the shared mask base as well as the
                            // mask, so differences of later entries start from it again.
                            int len = OpacityMask.Length;
                            byte val = item.OpacityMaskIfStopGap;
                            byte[] opacityMaskArray = item.Shared_CurrentUndoRedo_BaseArray_OpacityMask;
                            for (int i = 0; i < len; i++)
                            {
                                opacityMaskArray[i] = val;
                                OpacityMask[i] = val;
                            }
                        }

                        GenericHelper.ApplyOpacityMask(OpacityMask, _updated,
                            _original, CommitSurface);
                    }
                    else
                    {
                        _recalcBrush(this);
                    }
                }
                else
                {
                    _recalcBrush(this);
                }
            }
            else if (_paintMode == PaintMode.Mold)
            {
                // Mold painting can only be replayed while displacements are tracked; any other
                // tracking mode throws here.
                if (_undoRedoTrackingMode != PaintMode.Mold)
                {
                    throw new InvalidOperationException(String.Format("PaintMode=={0} and TrackingMode differs, TrackingMode=={1}", _paintMode.ToString(), _undoRedoTrackingMode.ToString()));
                }

                // Displacements are full copies rather than differences, so they are copied
                // straight back; an entry without them means zero displacement.
                if (item.DispXIfAny != null && item.DispYIfAny != null)
                {
                    Array.Copy(item.DispXIfAny, 0, _dispX, 0, _dispX.Length);
                    Array.Copy(item.DispYIfAny, 0, _dispY, 0, _dispY.Length);
                }
                else
                {
                    Array.Clear(_dispX, 0, _dispX.Length);
                    Array.Clear(_dispY, 0, _dispY.Length);
                }
                _recalcBrush(this);
            }

            Invalidate();
            InvokeImageChanged(dimensionsChanged);
        }


        /// <summary>
        /// Scans backwards from just below the given index for the nearest stop entry. With stop
        /// entries at 2 and 0, a call with 5 checks 4, 3 and 2 and returns 2; with none it returns
        /// 0.
        /// </summary>
        private int HistoryGetStopGapOrZero(int lastIndexExclusive)
        {
            for (int i = lastIndexExclusive - 1; i >= 0; i--)
            {
                if (!_history[i].CanUndoPastHere)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// Pending edits can always be undone, and index 0 can go to −1. Above 0, mask or
        /// displacement tracking forbids leaving a stop entry, so undo reaches the entry marked
        /// when tracking started but not past it.
        /// </summary>
        public bool CanUndo()
        {
            if (_commitNeeded)
            {
                return true;
            }

            if (_historyIndex == 0)
            {
                return true;
            }

            if (_historyIndex > 0)
            {
                if ((_undoRedoTrackingMode == PaintMode.OpacityLayer || _undoRedoTrackingMode == PaintMode.Mold) &&
                    !_history[_historyIndex].CanUndoPastHere)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
        public bool CanRedo()
        {
            // With five entries, index 3 can redo and index 4 cannot; index −1 can redo whenever
            // any entry exists.
            return _historyIndex < (_history.Count - 1);
        }
        /// <summary>
        /// Empty when CanUndo is false; otherwise the title of the current entry, the one an undo
        /// would leave. Entries created with a null or empty name are given no title.
        /// </summary>
        public string GetUndoTitle()
        {
            if (CanUndo() == false)
            {
                return string.Empty;
            }

            // A pending edit is what Undo takes back first, under the name CommitIfNeeded gives it.
            if (_commitNeeded)
            {
                return DRAW_ENTRY_NAME;
            }

            return _history[_historyIndex].Title;
        }
        /// <summary>
        /// Title of the entry a redo would move to.
        /// </summary>
        public string GetRedoTitle()
        {
            if (CanRedo() == false)
            {
                return string.Empty;
            }

            return _history[_historyIndex + 1].Title;
        }
        public int HistoryGetCount()
        {
            return _history.Count;
        }

        /// <summary>
        /// Commits the current surface as a new history entry.
        /// </summary>
        private void HistoryCreateEntry(string entryName)
        {
            if (SuspendUndo)
            {
                return;
            }

            HistoryDiscardForwardItems();

            var count = _history.Count;
            HistoryItem item = new HistoryItem();

            // A new base is cloned for the first entry and whenever the size differs from the
            // previous entry; it is charged at four bytes per pixel, 1,228,800 bytes for 640×480.
            // Otherwise the entry shares the previous entry's base and adds no cost for it.
            if (count <= 0 || _history[count - 1].Width != CommitSurface.Width ||
                _history[count - 1].Height != CommitSurface.Height)
            {
                item.Shared_CurrentUndoRedo_BaseArray_Pixels = CommitSurface.CloneData();
                item.SizeFactored_Shared_CurrentUndoRedo_BaseArray_Pixels = true;
                item.ApproximateSizeBytes += item.Shared_CurrentUndoRedo_BaseArray_Pixels.Length * 4;
            }
            else
            {
                item.Shared_CurrentUndoRedo_BaseArray_Pixels = _history[count - 1].Shared_CurrentUndoRedo_BaseArray_Pixels;
            }

            switch (_undoRedoTrackingMode)
            {
                case PaintMode.Direct:
                    // The difference is built from the previous state in the base against the
                    // current pixels, then the base is overwritten with the current pixels, so the
                    // shared base always holds the newest committed state. At a new size both
                    // arrays already hold the same pixels.
                    item.Pixels = new DiffArray(
                        item.Shared_CurrentUndoRedo_BaseArray_Pixels, CommitSurface.Pixels);
                    System.Buffer.BlockCopy(CommitSurface.Pixels, 0,
                        item.Shared_CurrentUndoRedo_BaseArray_Pixels, 0,
                        CommitSurface.Pixels.Length * sizeof(int));
                    item.ApproximateSizeBytes += item.Pixels.GetApproximateSize();
                    break;
                case PaintMode.OpacityLayer:
                    // The mask base is created once, for the first entry, as a clamped byte copy;
                    // later entries share it, including one given to the current entry by
                    // StartOpacityTrackingAndSetUndoLimit.
                    if (count <= 0)
                    {
                        item.Shared_CurrentUndoRedo_BaseArray_OpacityMask = new byte[OpacityMask.Length];
                        item.SizeFactored_Shared_CurrentUndoRedo_BaseArray_OpacityMask = true;
                        ClampAndCopyArray(OpacityMask, item.Shared_CurrentUndoRedo_BaseArray_OpacityMask);
                        item.ApproximateSizeBytes += item.Shared_CurrentUndoRedo_BaseArray_OpacityMask.Length;
                    }
                    else
                    {
                        item.Shared_CurrentUndoRedo_BaseArray_OpacityMask = _history[count - 1].Shared_CurrentUndoRedo_BaseArray_OpacityMask;
                    }

                    // As with pixels, the mask difference is taken against the base and the base
                    // is then updated to the current mask; no pixel difference is stored in this
                    // mode, so undo restores pixels by composition.
                    item.OpacityMaskIfAny = new DiffArrayByte(item.Shared_CurrentUndoRedo_BaseArray_OpacityMask, OpacityMask);
                    ClampAndCopyArray(OpacityMask, item.Shared_CurrentUndoRedo_BaseArray_OpacityMask);
                    item.ApproximateSizeBytes += item.OpacityMaskIfAny.GetApproximateSize();
                    break;
                case PaintMode.Mold:
                    // Displacements are stored as full copies, so each Mold entry costs eight
                    // bytes per displacement element pair.
                    item.DispXIfAny = new int[_dispX.Length];
                    Buffer.BlockCopy(_dispX, 0, item.DispXIfAny, 0, _dispX.Length * 4);

                    item.DispYIfAny = new int[_dispY.Length];
                    Buffer.BlockCopy(_dispY, 0, item.DispYIfAny, 0, _dispY.Length * 4);

                    // approximate size estimation for history size control
                    item.ApproximateSizeBytes += (_dispX.Length + _dispY.Length) * 4;
                    break;
                default:
                    throw new ArgumentException("Unknown _undoRedoTrackingMode == " + _undoRedoTrackingMode.ToString());
            }

            item.EraserOriginal = EraserOriginal;
            // A new eraser original is charged to this entry once; when history is empty, the
            // entry is charged even for the same bitmap, since no remaining entry carries its
            // cost.
            if (_lastEraserOriginal != EraserOriginal)
            {
                _lastEraserOriginal = EraserOriginal;
                if (_lastEraserOriginal != null)
                {
                    item.SizeFactored_EraserOriginal = true;
                    item.ApproximateSizeBytes += _lastEraserOriginal.Pixels.Length * 4;
                }
            }
            else if (_lastEraserOriginal != null && _history.Count == 0)
            {
                item.SizeFactored_EraserOriginal = true;
                item.ApproximateSizeBytes += _lastEraserOriginal.Pixels.Length * 4;
            }

            item.Width = CommitSurface.Width;
            item.Height = CommitSurface.Height;

            if (!string.IsNullOrEmpty(entryName))
            {
                item.Title = entryName;
            }

            _history.Add(item);

            // Truncation runs before the index is set, so the index reflects entries it removed
            // and always ends on the new entry.
            HistoryTruncateIfNoMemory();

            _historyIndex = _history.Count - 1;
        }

        /// <summary>
        /// Values below 0 become 0 and above 255 become 255: −3, 128 and 300 are stored as 0, 128
        /// and 255. The target must be at least as long as the source.
        /// </summary>
        private void ClampAndCopyArray(int[] from, byte[] to)
        {
            int len = from.Length;
            for (int i = 0; i < len; i++)
            {
                int v = from[i];
                if (v < 0) v = 0;
                if (v > 255) v = 255;

                to[i] = (byte)v;
            }
        }

        /// <summary>
        /// Copies the source's length of values, so the target must be at least that long.
        /// </summary>
        private void CopyByteToIntArray(byte[] from, int[] to)
        {
            int len = from.Length;
            for (int i = 0; i < len; i++)
            {
                to[i] = from[i];
            }
        }

        public void SetUndoSizeMb(int megabytes)
        {
            // 20 MB becomes 20,971,520 bytes and history is trimmed to it at once. From 2048 up
            // the product exceeds int range and, unchecked, goes negative, which leaves only the
            // latest entry.
            _maxUndoSize = megabytes * 1024 * 1024;
            HistoryTruncateIfNoMemory();
        }
        /// <summary>
        /// Trims history once to the given size, then restores the previous limit so later entries
        /// are held to it again.
        /// </summary>
        public void TruncateUndoToSizeMb(int megabytes)
        {
            var oldUndoSize = _maxUndoSize;
            SetUndoSizeMb(megabytes);
            _maxUndoSize = oldUndoSize;
        }
        /// <summary>
        /// Sums the estimates each entry recorded, including shared arrays charged to the entry
        /// that first or last took on their cost.
        /// </summary>
        public int HistoryGetUsedMemory()
        {
            int mem = 0;

            for (int i = 0; i < _history.Count; i++)
            {
                var item = _history[i];
                mem += item.ApproximateSizeBytes;
            }

            return mem;
        }
        /// <summary>
        /// Removes oldest entries until the estimate fits the limit; the loop stops before the last
        /// entry, so the newest always stays even if it alone is over the limit.
        /// </summary>
        private void HistoryTruncateIfNoMemory()
        {
            int mem = HistoryGetUsedMemory();

            if (mem <= _maxUndoSize)
            {
                return;
            }
            else // Truncate as much as needed to fit.
            {
                int count = _history.Count;

                // Scan items older than the second-latest item
                int i = 0;
                // Example: limit 10 MB and entries of 5, 2, 2 and 3 MB (12 in total); removing
                // entry 0 leaves 7, which fits, so one entry goes and an index of 3 becomes 2.
                for (; i < count - 1; i++)
                {
                    HistoryItem cur = _history[i];
                    HistoryItem next = _history[i + 1];
                    // The removed entry's cost leaves the total; any shared array it alone was
                    // charged for is re-charged to the next entry below, which keeps referencing
                    // it.
                    mem -= _history[i].ApproximateSizeBytes;

                    // Ok now we have two consecutive entries we want to remove.
                    // We can. Check if the next one needs to retain the values from those entries.
                    if (cur.SizeFactored_EraserOriginal && !next.SizeFactored_EraserOriginal
                        && next.CanUndoPastHere)
                    {
                        // Only moved when the next entry is not a stop entry; otherwise the
                        // array's cost drops out of the total.
                        int mem2 = cur.EraserOriginal.Pixels.Length * 4;
                        mem += mem2;
                        next.ApproximateSizeBytes += mem2;
                        next.SizeFactored_EraserOriginal = true;
                    }

                    // A shared pixel base survives in the next entry, so its four bytes per pixel
                    // move there.
                    if (cur.SizeFactored_Shared_CurrentUndoRedo_BaseArray_Pixels
                        && !next.SizeFactored_Shared_CurrentUndoRedo_BaseArray_Pixels
                        && next.CanUndoPastHere)
                    {
                        int mem2 = cur.Shared_CurrentUndoRedo_BaseArray_Pixels.Length * 4;
                        mem += mem2;
                        next.ApproximateSizeBytes += mem2;
                        next.SizeFactored_Shared_CurrentUndoRedo_BaseArray_Pixels = true;
                    }

                    // The mask base is one byte per pixel, so its length is the cost moved.
                    if (cur.SizeFactored_Shared_CurrentUndoRedo_BaseArray_OpacityMask
                        && !next.SizeFactored_Shared_CurrentUndoRedo_BaseArray_OpacityMask
                        && next.CanUndoPastHere)
                    {
                        int mem2 = cur.Shared_CurrentUndoRedo_BaseArray_OpacityMask.Length;
                        mem += mem2;
                        next.ApproximateSizeBytes += mem2;
                        next.SizeFactored_Shared_CurrentUndoRedo_BaseArray_OpacityMask = true;
                    }

                    // Incrementing before the break makes i the count of scanned entries, all of
                    // which are removed below.
                    if (mem <= _maxUndoSize)
                    {
                        i++;
                        break;
                    }
                }

                // The i scanned entries are removed; the latest one always stays.
                if (i > 0)
                {
                    _history.RemoveRange(0, i);
                }

                // The index moves down by the number of removed entries, so it keeps pointing at
                // the entry shown; an index that was among them goes to −1.
                _historyIndex = Math.Max(_historyIndex - i, -1);
            }
        }

        /// <summary>
        /// Drops every entry and returns the index to −1; the pending flag, tracking mode and
        /// layers are left as they are.
        /// </summary>
        public void ResetAndClearHistoryDebug()
        {
            HistoryClearAll();
        }

        private void HistoryDiscardForwardItems()
        {
            // With six entries and the index at 3, two entries are removed; at −1 every entry
            // goes.
            _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
        }
        private void HistoryClearAll()
        {
            _history.Clear();
            _historyIndex = -1;
        }

        /// <summary>
        /// Passes the current surface's bitmap, which is the temporary one during preview.
        /// </summary>
        private void InvokeImageChanged(bool dimensionsChanged)
        {
            if (ImageChanged != null)
            {
                ImageChanged(CommitSurface.Bitmap, dimensionsChanged);
            }
        }

        #endregion

        #region Effects preview functionality

        /// <summary>
        /// Remembers the mask value that undoing to −1 restores. The current entry, if any and undo
        /// is not suspended, gets a full mask base filled with that value, charged one byte per
        /// pixel, and becomes a stop entry, so later entries diff their masks against it and undo
        /// cannot pass it.
        /// </summary>
        public void StartOpacityTrackingAndSetUndoLimit(byte opacityMaskValue)
        {
            _lastOpacityMaskValue = opacityMaskValue;
            if (_historyIndex >= 0 && SuspendUndo == false)
            {
                HistoryItem historyItem;
                historyItem = _history[_historyIndex];

                int numPixels = OpacityMask.Length;

                byte[] byteArray = new byte[numPixels];
                for (int i = 0; i < numPixels; i++)
                {
                    byteArray[i] = opacityMaskValue;
                }
                historyItem.Shared_CurrentUndoRedo_BaseArray_OpacityMask = byteArray;
                historyItem.ApproximateSizeBytes += numPixels;

                historyItem.OpacityMaskIfStopGap = opacityMaskValue;
                historyItem.IsOpacityMaskStopGapValid = true;
                historyItem.CanUndoPastHere = false;
            }
            _undoRedoTrackingMode = PaintMode.OpacityLayer;
        }
        byte _lastOpacityMaskValue;

        /// <summary>
        /// Returns tracking to pixels without touching history; it has no stop entry to collapse
        /// when undo was suspended.
        /// </summary>
        public void StopOpacityTrackingWhenUndoWasSuspended()
        {
            _undoRedoTrackingMode = PaintMode.Direct;
        }

        /// <summary>
        /// Marks the current entry as a stop entry, even while undo is suspended, and switches
        /// tracking to displacements; the mold tool is kept until the collapse.
        /// </summary>
        public void StartDisplacementTrackingAndSetUndoLimit(MoldTool moldTool)
        {
            if (_historyIndex >= 0)
            {
                HistoryItem historyItem;
                historyItem = _history[_historyIndex];

                // We do not not care about pixels and eraserorigianl.
                historyItem.CanUndoPastHere = false;
            }

            _undoRedoTrackingMode = PaintMode.Mold;
            _moldTool = moldTool;
        }

        MoldTool _moldTool;

        /// <summary>
        /// Ends an effect session: entries after the stop entry are removed, the stop entry is
        /// reopened and loses its mask base, and, unless cancelled, one commit records the result
        /// as a pixel difference under the effect's name. With entries 0–4, a stop at 1 and the
        /// index at 4, entries 4, 3 and 2 go and the commit adds a new entry 2.
        /// </summary>
        public void StopDisplacementOrOpacityTrackingAndCollapseUndo(bool isEffectCancelled, string effectFriendlyName)
        {
            if (isEffectCancelled)
            {
                _commitNeeded = false;
            }
            else
            {
                _commitNeeded = true;
            }

            HistoryDiscardForwardItems();

            _undoRedoTrackingMode = PaintMode.Direct;
            _moldTool = null;

            // With no history or an index of −1 nothing is collapsed or committed, and the pending
            // flag set above stays for a later commit.
            if (_history.Count > 0 && _historyIndex >= 0)
            {
                for (int i = _history.Count - 1; i >= 0; i--)
                {
                    HistoryItem historyItem = _history[i];
                    // Walking back from the end, every entry that is not a stop entry is removed;
                    // without any stop entry the whole history goes and the index reaches −1.
                    if (!historyItem.CanUndoPastHere)
                    {
                        historyItem.CanUndoPastHere = true;
                        historyItem.IsOpacityMaskStopGapValid = false;
                        if (historyItem.Shared_CurrentUndoRedo_BaseArray_OpacityMask != null) // Opacity mask storage
                        {
                            historyItem.ApproximateSizeBytes -= historyItem.Shared_CurrentUndoRedo_BaseArray_OpacityMask.Length;
                            historyItem.Shared_CurrentUndoRedo_BaseArray_OpacityMask = null;
                        }
                        break;
                    }
                    else
                    {
                        _history.RemoveAt(i);
                        _historyIndex--;
                    }
                }

                CommitIfNeeded(effectFriendlyName);
            }
        }

        /// <summary>
        /// Captures the mode fields, tracking mode and displacement arrays so SetPaintMode can put
        /// them back later.
        /// </summary>
        public SavedPaintMode GetPaintMode()
        {
            return new SavedPaintMode()
            {
                PaintMode = _paintMode,
                RecalcBrush = _recalcBrush,
                Original = _original,
                Updated = _updated,
                UpdatedColor = _updatedColor,
                UpdatedR = _updatedR,
                UpdatedG = _updatedG,
                UpdatedB = _updatedB,
                UpdatedColorMap = _updatedColorMap,
                TrackingMode = _undoRedoTrackingMode,
                DispX = _dispX,
                DispY = _dispY
            };
        }
        /// <summary>
        /// Restores every field captured by GetPaintMode, tracking mode included; the surface, mask
        /// and history are not touched.
        /// </summary>
        public void SetPaintMode(SavedPaintMode mode)
        {
            _paintMode = mode.PaintMode;
            _recalcBrush = mode.RecalcBrush;
            _original = mode.Original;
            _updated = mode.Updated;
            _updatedColor = mode.UpdatedColor;
            _updatedR = mode.UpdatedR;
            _updatedG = mode.UpdatedG;
            _updatedB = mode.UpdatedB;
            _updatedColorMap = mode.UpdatedColorMap;
            _undoRedoTrackingMode = mode.TrackingMode;
            _dispX = mode.DispX;
            _dispY = mode.DispY;

            // The picture may have changed since the mode was saved, so the brush recalculates its
            // layers from it.
            if (_paintMode == PaintMode.OpacityLayer || _paintMode == PaintMode.Mold)
            {
                _recalcBrush(this);
            }
        }

        #endregion
    }
}
