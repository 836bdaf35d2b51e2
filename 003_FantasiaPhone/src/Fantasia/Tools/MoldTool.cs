/*
 * Warps a bitmap by keeping a snapshot of its original pixels plus per-pixel X and Y displacement
 * arrays. A selected DisplacementBrush (bloat, shrink, move or repair) rewrites the current pixels
 * around the pointer. InitResources must run first: it subscribes to the per-frame Rendering
 * event, allocates the buffers and copies the starting pixels, and ReleaseResources unsubscribes
 * and drops them. Pointer handlers turn screen positions into image pixels and call Displace,
 * while the Rendering handler keeps applying non-move brushes each frame as long as the button is
 * held. While _isRecording is set, pointer events, mode changes and the Multiply, Invert and Reset
 * actions are appended to a macro list, and _isPlayingMacro suppresses the cursor, redraw and
 * dirty callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Fantasia.Brushes;
using Fantasia.Imaging.Silverlight;
using FantasiaPhone;
using FantasiaPhone.Brushes;
using Adorners;
using System.Windows.Media;

namespace Fantasia.Tools 
{
	public class MoldTool : Tool
	{
		public delegate void MarkDirtyHandler();
		public delegate void ShowCursorHandler(bool show, int x, int y, DisplacementBrushMode currentBrushMode);		
		
		private ShowCursorHandler _showCursorCommand;
		private MarkDirtyHandler _markDirty;

		/// <summary>
		/// Set to one of the four brush fields according to _currentMode; identity checks against
		/// _moveBrush and _repairBrush later decide how it is applied.
		/// </summary>
		private DisplacementBrush _currentBrush;
		private DisplacementBrush _bloatBrush;
		private DisplacementBrush _shrinkBrush;
		private DisplacementBrush _moveBrush;
		private DisplacementBrush _repairBrush;
		
		private DisplacementBrushMode _currentMode;
		
		/// <summary>
		/// Brush diameters at zoom 1, and also the upper limits: zooming in shrinks the brushes,
		/// but zooming out never grows them past these values.
		/// </summary>
		private const int SIZE_AT_SCALE_ONE_ALL_BUT_MOVE = 200;
		private const int SIZE_AT_SCALE_ONE_MOVE = 140;				
		
		private int _width;
		private int _height;
		/// <summary>
		/// Filled once by InitResources and passed as the source image to every brush call,
		/// together with the two displacement arrays.
		/// </summary>
		public int[] _origPixels;
		private int[] _currPixels;		
		/// <summary>
		/// Per-pixel offsets with width*height entries each, changed by the brushes and scaled or
		/// negated by Multiply and Invert.
		/// </summary>
		public int[] _displacementX;
		public int[] _displacementY;
		
		private SilverlightBitmap _surface;
		
		public bool IsAddingToSelection = true;
		
		private bool _isDrawing;
		private float _lastX;
		private float _lastY;
		
		protected override CursorType CursorWhenSelected
		{
			get { return CursorType.MoldTool;	}
		}

		/// <summary>
		/// Uses the all-but-move diameter in every mode, and is skipped during replay like the
		/// other UI calls.
		/// </summary>
		private void UpdateCursorSize()
		{
			if (_isPlayingMacro) return;
			_cursor.SetSize(_sizeAllButMove, _sizeAllButMove);		
		}

		/// <summary>
		/// Static, so the scaled sizes are shared by all MoldTool instances and survive
		/// ReleaseResources; InitResources builds its brushes at whatever size was last computed.
		/// </summary>
		private static int _sizeAllButMove = SIZE_AT_SCALE_ONE_ALL_BUT_MOVE;
		private static int _sizeMove = SIZE_AT_SCALE_ONE_MOVE;

		private double _lastOneOverZoom = 1.0;
		
		/// <summary>
		/// Rebuilds the brushes when the zoom changes their pixel size. For example, oneOverZoom
		/// 0.5 gives 100 and 70; 2.0 gives 400 and 280, clamped to 200 and 140; 0.001 gives 0,
		/// raised to 1. Does nothing before InitResources has created the brushes.
		/// </summary>
		public void UpdateBrushesForScaleChangeIfNeeded()
		{						
			if (_bloatBrush == null)
				return;
			
			double oneOverZoom = GetOneOverZoom();
			if (_lastOneOverZoom == oneOverZoom)
				return;
			
			// Stored before the size check, so a zoom change that rounds to the same size is not
			// examined again.
			_lastOneOverZoom = oneOverZoom;
			
			int size = (int)(oneOverZoom * SIZE_AT_SCALE_ONE_ALL_BUT_MOVE);
			if (size < 1) size = 1;
			if (size > SIZE_AT_SCALE_ONE_ALL_BUT_MOVE) size = SIZE_AT_SCALE_ONE_ALL_BUT_MOVE;
			
			// The move size comes from the same factor, so an unchanged all-but-move size is taken
			// to mean nothing needs rebuilding.
			if (size == _sizeAllButMove)
				return;
			
			_sizeAllButMove = size;
			_sizeMove = (int)(oneOverZoom * SIZE_AT_SCALE_ONE_MOVE);
			if (_sizeMove < 1) _sizeMove = 1;
			if (_sizeMove > SIZE_AT_SCALE_ONE_MOVE) _sizeMove = SIZE_AT_SCALE_ONE_MOVE;
			
			_bloatBrush = DisplacementBrush.GetBloatBrush(_sizeAllButMove);
			_shrinkBrush = DisplacementBrush.GetShrinkBrush(_sizeAllButMove);
			_moveBrush = DisplacementBrush.GetMoveBrush(_sizeMove);
			_repairBrush = DisplacementBrush.GetRepairBrush(_sizeAllButMove);
			
			// The old brush objects have just been replaced, so _currentBrush must be pointed at a
			// new one or the identity checks against _moveBrush and _repairBrush would stop
			// matching.
			switch (_currentMode)
			{
				case DisplacementBrushMode.Bloat:
					_currentBrush = _bloatBrush;
					break;
				case DisplacementBrushMode.Shrink:
					_currentBrush = _shrinkBrush;
					break;
				case DisplacementBrushMode.Move:
					_currentBrush = _moveBrush;
					break;
				case DisplacementBrushMode.Repair:
					_currentBrush = _repairBrush;
					break;
				default:
					_currentBrush = _moveBrush;
					break;
			}		
		}
		
		/// <summary>
		/// Must be called before any pointer handler or action, because they all use the buffers
		/// set here. Each call adds another Rendering handler, so each call should be paired with
		/// one ReleaseResources.
		/// </summary>
		public void InitResources(SilverlightBitmap originalSurface, ShowCursorHandler showCursorCommand, MarkDirtyHandler markDirty)			
		{												
			System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
			_width = originalSurface.Width;
			_height = originalSurface.Height;
			
			int size = _width * _height;
			// Brushes and buffers are built on first use, after ReleaseResources has nulled the
			// brushes, or when the new surface has a different pixel count. For example, a 480x800
			// surface gives 384000 entries.
			if (_bloatBrush == null || (_origPixels != null && _origPixels.Length != size))
			{
				_bloatBrush = DisplacementBrush.GetBloatBrush(_sizeAllButMove);
				_shrinkBrush = DisplacementBrush.GetShrinkBrush(_sizeAllButMove);
				_moveBrush = DisplacementBrush.GetMoveBrush(_sizeMove);
				_repairBrush = DisplacementBrush.GetRepairBrush(_sizeAllButMove);
				_origPixels = new int[size];
				_displacementX = new int[size];
				_displacementY = new int[size];				
			}
			
			_currentBrush = _bloatBrush;
			_currentMode = DisplacementBrushMode.Bloat;
			
			_showCursorCommand = showCursorCommand;
			_markDirty = markDirty;
			
			_surface = originalSurface;
			// Brush writes go to this array and InvalidateSurface then invalidates the surface's
			// bitmap; the copy below makes the snapshot equal to the starting image.
			_currPixels = _surface.Pixels;
			Array.Copy(_currPixels, _origPixels, _origPixels.Length);
		}
		
		public void SetBrushMode(DisplacementBrushMode brushMode)				
		{			
			// Recorded before the equality check, so a repeated mode change still lands in the
			// macro.
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.SetBrushMode) { BrushMode = brushMode });
			
			if (_currentMode == brushMode)
				return;
			
			_currentMode = brushMode;
			
			switch (_currentMode)
			{
				case DisplacementBrushMode.Bloat:
					_currentBrush = _bloatBrush;
					break;
				case DisplacementBrushMode.Shrink:
					_currentBrush = _shrinkBrush;
					break;
				case DisplacementBrushMode.Move:
					_currentBrush = _moveBrush;
					break;
				case DisplacementBrushMode.Repair:
					_currentBrush = _repairBrush;
					break;
				default:
					_currentBrush = _moveBrush;
					break;
			}				
		}
		
		/// <summary>
		/// Unsubscribes first, so no frame callback runs against the fields nulled below.
		/// </summary>
		public void ReleaseResources()			
		{			
			System.Windows.Media.CompositionTarget.Rendering -= CompositionTarget_Rendering;
			
			_bloatBrush = null;
			_shrinkBrush = null;
			_moveBrush = null;
			_repairBrush = null;
			
			_currentBrush = null;
			
			_origPixels = null;
			_currPixels = null;
			_displacementX = null;
			_displacementY = null;
			_surface = null;
			
			_showCursorCommand = null;
			_markDirty = null;
			
			//after leaving the tool probably a new image will be created, so the GC will kindly do a collection
			GC.Collect();
		}
		
		/// <summary>
		/// Scales every displacement, then rebuilds the whole image from the snapshot. The cast
		/// truncates toward zero: with factor 0.5, offsets 3 and -3 become 1 and -1, so repeated
		/// shrinking eventually reaches 0.
		/// </summary>
		public void Multiply(float factor)
		{												
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.Multiply) { MultiplyFactor = factor });
			
			int size = _displacementX.Length;
			for (int i = 0; i < size; i++)
			{
				_displacementX[i] = (int)(factor * _displacementX[i]);
				_displacementY[i] = (int)(factor * _displacementY[i]);
			}

			RecalcMoldComplete();
			MarkDirty();
		}
		
		/// <summary>
		/// Negating each offset points every pixel's displacement the opposite way, and
		/// RecalcMoldComplete then redraws the full image.
		/// </summary>
		public void Invert()
		{						
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.Invert));
			
			int size = _displacementX.Length;
			for (int i = 0; i < size; i++)
			{
				_displacementX[i] = -_displacementX[i];
				_displacementY[i] = -_displacementY[i];
			}

			RecalcMoldComplete();
			MarkDirty();
		}
		
		/// <summary>
		/// Scans for the first pixel that differs from the snapshot. If there is none, it returns
		/// without touching the displacement arrays, but the Reset has already been recorded.
		/// </summary>
		public void Reset()
		{						
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.Reset));
			
			int size = _origPixels.Length;
			bool hasChanges = false;
			for (int i = 0; i < size; i++)			
				if (_origPixels[i] != _currPixels[i])
				{
					hasChanges = true; 
					break;
				}
			if (!hasChanges) 
				return;
			
			Array.Clear(_displacementX, 0, _displacementX.Length);
			Array.Clear(_displacementY, 0, _displacementX.Length);
			// Copying the snapshot back gives the unwarped image directly, without a brush pass.
			Array.Copy(_origPixels, _currPixels, _origPixels.Length);
			InvalidateSurface();
			MarkDirty();
		}
		
		/// <summary>
		/// If the button is still held when the pointer re-enters, the last position is re-anchored
		/// here, so the next MouseMove measures only movement from the re-entry point.
		/// </summary>
		public override void MouseEnter(Point posRelativeToFrame, Point posRelativeToImage)
		{						
			float oneOverZoom = GetOneOverZoom();
			
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.MouseEnter) { PosRelativeToFrame = posRelativeToFrame, PosRelativeToImage = posRelativeToImage, OneOverZoom = oneOverZoom });
			
			base.MouseEnter(posRelativeToFrame, posRelativeToImage);
			UpdateCursorSize();
			
			if (_isMouseDown)
			{
				// Image pixel is the position relative to the image times 1/zoom: at zoom 2, a
				// point 300 units in maps to pixel 150.
				_lastX = (float)posRelativeToImage.X * oneOverZoom;
				_lastY = (float)posRelativeToImage.Y * oneOverZoom;
			}
		}
		
		/// <summary>
		/// Recomputes every pixel from the snapshot and the displacement arrays; it is skipped
		/// during replay.
		/// </summary>
		public void RecalcMoldComplete()
		{
			if (_isPlayingMacro) return;
			DisplacementBrush.ApplyToAll(_origPixels, _currPixels, _displacementX, _displacementY, _width, _height);
			InvalidateSurface();
		}
		
		public override void MouseLeftButtonDown(Point posRelativeToFrame, Point posRelativeToImage)
		{						
			float oneOverZoom = GetOneOverZoom();
			
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.MouseLeftButtonDown) { PosRelativeToFrame = posRelativeToFrame, PosRelativeToImage = posRelativeToImage, OneOverZoom = oneOverZoom });
			
			base.MouseLeftButtonDown(posRelativeToFrame, posRelativeToImage);
			
			_lastX = (float)posRelativeToImage.X * oneOverZoom;
			_lastY = (float)posRelativeToImage.Y * oneOverZoom;
			_isDrawing = true;
			
			// A move stroke has no motion at its first dab, so the smudge vector is zeroed.
			if (_currentBrush == _moveBrush)
				_currentBrush.SetSmudgeVectorToZero();
			
			Displace((int)_lastX, (int)_lastY);
			ShowCursor((int)posRelativeToFrame.X, (int)posRelativeToFrame.Y);			
		}
		
		public override void MouseMove(Point posRelativeToFrame, Point posRelativeToImage)
		{						
			float oneOverZoom = GetOneOverZoom();
			
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.MouseMove) { PosRelativeToFrame = posRelativeToFrame, PosRelativeToImage = posRelativeToImage, OneOverZoom = oneOverZoom });
			
			base.MouseMove(posRelativeToFrame, posRelativeToImage);
			if (!_isMouseDown)
				return;
			
			float x = (float)posRelativeToImage.X * oneOverZoom;
			float y = (float)posRelativeToImage.Y * oneOverZoom;

			
			// The smudge vector is the motion since the last event: going from (10,10) to (14,7)
			// gives (4,-3).
			if (_currentBrush == _moveBrush)
				_currentBrush.SetSmudgeVector(x - _lastX, y - _lastY);
			
			_lastX = x;
			_lastY = y;
			
			Displace((int)_lastX, (int)_lastY);
			ShowCursor((int)posRelativeToFrame.X, (int)posRelativeToFrame.Y);			
		}
		
		public override void MouseLeftButtonUp(Point posRelativeToFrame, Point posRelativeToImage)
		{						
			SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.MouseLeftButtonUp) { PosRelativeToFrame = posRelativeToFrame, PosRelativeToImage = posRelativeToImage });
			
			base.MouseLeftButtonUp(posRelativeToFrame, posRelativeToImage);
			
			// Ends the per-frame dabs from the Rendering handler.
			_isDrawing = false;
			
			HideCursor();
		}
		
		private void CompositionTarget_Rendering(object sender, EventArgs e)
		{			
			// The move brush is left out here because it acts only along pointer motion, which
			// MouseMove handles.
			if (_isDrawing && _currentBrush != _moveBrush)
			{
				// Frame-driven displacements are recorded too, because replaying the pointer events
				// alone would miss them; the pointer-driven ones come back with their events.
				SaveOperationIfNeeded(new MoldOperation(MoldOperationFunction.Displace) { DisplaceX = (int)_lastX, DisplaceY = (int)_lastY });
				Displace((int)_lastX, (int)_lastY);
			}
		}
		
		/// <summary>
		/// The repair brush calls Restore instead of Displace. Both receive the snapshot, the
		/// current pixels, the offset arrays and the dab centre in image pixels.
		/// </summary>
		private void Displace(int x, int y)
		{						
			if (_currentBrush == _repairBrush)
				_currentBrush.Restore(_origPixels, _currPixels, _displacementX, _displacementY, _width, _height, x, y);
			else
				_currentBrush.Displace(_origPixels, _currPixels, _displacementX, _displacementY, _width, _height, x, y);
			
			InvalidateSurface();
			MarkDirty();
		}
		
		/// <summary>
		/// This helper and the redraw and cursor helpers below all return early during replay, so a
		/// macro only rebuilds pixel and displacement state.
		/// </summary>
		private void MarkDirty()
		{
			if (_isPlayingMacro) return;
			_markDirty();
		}
		
		private void InvalidateSurface()
		{			
			if (_isPlayingMacro) return;
			// using the fastest invalidate possible
			_surface.Bitmap.Invalidate();
		}
		
		private void ShowCursor(int x, int y)
		{
			if (_isPlayingMacro) return;
			_showCursorCommand(true, x, y, _currentMode);
		}
		
		private void HideCursor()
		{
			if (_isPlayingMacro) return;
			_showCursorCommand(false, 0, 0, _currentMode);
		}
		
		private List<MoldOperation> _currentMacro = new List<MoldOperation>();
		private bool _isRecording = true;
		
		public void MacroResetAndPlay(List<HistoryItem> items, int fromIndexInclusive, int toIndexExclusive)
		{			
		}
		
		/// <summary>
		/// Hands the recorded list to the caller and starts a fresh one, so later recording never
		/// touches the returned list; the size counter is reset with it.
		/// </summary>
		public void MacroGetCurrentAndClear(out List<MoldOperation> macro, out int approximateSizeBytes)
		{			
			macro = _currentMacro;
			approximateSizeBytes = _approximateSizeBytes;
			_currentMacro = new List<MoldOperation>();
			_approximateSizeBytes = 0;			
		}
		
		private bool _isPlayingMacro;		
		private int _approximateSizeBytes;
		
		private float _macroOneOverZoom;
		
		/// <summary>
		/// During replay, the zoom stored with each operation is used, so recorded positions map to
		/// the same image pixels as when they were recorded.
		/// </summary>
		private float GetOneOverZoom()
		{			
			if (_isPlayingMacro) return _macroOneOverZoom;
			return _cursor.OneOverZoom;
		}
		
		/// <summary>
		/// Replays a single recorded operation. The handlers it calls, all but Displace, record
		/// again whenever _isRecording is set.
		/// </summary>
		private void ExecuteOperation(MoldOperation operation)
		{
			// Set before dispatch so that the handler's GetOneOverZoom call sees the recorded
			// zoom.
			_macroOneOverZoom = operation.OneOverZoom;
			switch (operation.Function)
			{
				case MoldOperationFunction.MouseMove:
					MouseMove(operation.PosRelativeToFrame, operation.PosRelativeToImage);
					break;
				case MoldOperationFunction.MouseLeftButtonDown:
					MouseLeftButtonDown(operation.PosRelativeToFrame, operation.PosRelativeToImage);
					break;
				case MoldOperationFunction.MouseLeftButtonUp:
					MouseLeftButtonUp(operation.PosRelativeToFrame, operation.PosRelativeToImage);
					break;
				case MoldOperationFunction.Displace:
					Displace(operation.DisplaceX, operation.DisplaceY);
					break;
				case MoldOperationFunction.Invert:
					Invert();
					break;
				case MoldOperationFunction.MouseEnter:
					MouseEnter(operation.PosRelativeToFrame, operation.PosRelativeToImage);
					break;
				case MoldOperationFunction.SetBrushMode:
					SetBrushMode(operation.BrushMode);
					break;
				case MoldOperationFunction.Multiply:
					Multiply(operation.MultiplyFactor);
					break;
				case MoldOperationFunction.Reset:
					Reset();
					break;
				default:
					// Any function value not listed above is rejected.
					throw new ArgumentException("Unknown Mold operation: " + operation.ToString());
			}		
		}
		
		private void SaveOperationIfNeeded(MoldOperation operation)
		{						
			if (!_isRecording) return;
			
			// A fixed estimate of 48 bytes per operation, summed and reported by
			// MacroGetCurrentAndClear.
			_approximateSizeBytes += 48;
			_currentMacro.Add(operation);
		}
	}
}
