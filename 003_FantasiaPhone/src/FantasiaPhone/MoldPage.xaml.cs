using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Input.Touch;
using Fantasia;
using Fantasia.Tools;
using FantasiaPhone.Brushes;

namespace FantasiaPhone
{
	/// <summary>
	/// Warps the picture with the mold brushes. The brushes keep their size on the screen, so
	/// zooming in (pinch) makes them smaller on the picture. The back key asks whether to keep the
	/// warp: Save makes it one undo step, Discard leaves the picture as it was.
	/// </summary>
	public partial class MoldPage : PhoneApplicationPage
	{
		private MoldTool _mold = AvailableTools.Mold;
		private SavedPaintMode _savedPaintMode;
		private bool _isSaveVisible;
		private bool _saveChanges;

		public MoldPage()
		{
			InitializeComponent();
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			if (Globals.GetIsFastAppSwitchingAndReset())
				return;
			base.OnNavigatedTo(e);

			ImageData image = Globals.MainImage;
			image.CommitIfNeeded();
			_savedPaintMode = image.GetPaintMode();
			_mold.InitResources(image.CommitSurface, (show, x, y, mode) => { }, image.MarkDirty);
			image.SetMoldPaintingMode(_mold._origPixels, _mold._displacementX, _mold._displacementY, RecalcMold);
			image.StartDisplacementTrackingAndSetUndoLimit(_mold);

			frame.CanPickColor = false;
			frame.PaintImmediatelyOnMouseDown = true;
			frame.SetImage(image);
			frame.CurrentTool = _mold;
			frame.ScaleChanged = frame_ScaleChanged;
			frame.Fit();

			TouchPanel.EnabledGestures = GestureType.Pinch | GestureType.PinchComplete;
			Touch.FrameReported += Touch_FrameReported;
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			if (Globals.IsFastAppSwitchingUri(e.Uri))
				return;
			base.OnNavigatedFrom(e);

			TouchPanel.EnabledGestures = GestureType.None;
			Touch.FrameReported -= Touch_FrameReported;
			frame.ScaleChanged = null;
			frame.SetImage(null);

			// Unless saved, the picture goes back to how it came in, and the mold steps leave no trace in the history.
			if (!_saveChanges)
				_mold.Reset();
			Globals.MainImage.StopDisplacementOrOpacityTrackingAndCollapseUndo(!_saveChanges, "Mold");
			Globals.MainImage.SetPaintMode(_savedPaintMode);
			_mold.ReleaseResources();
		}

		private void RecalcMold(ImageData image)
		{
			_mold.RecalcMoldComplete();
		}

		private void frame_ScaleChanged(float newScale)
		{
			_mold.UpdateBrushesForScaleChangeIfNeeded();
		}

		private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
		{
			frame.ProcessTouchGestures();
		}

		private void btnMode_Click(object sender, RoutedEventArgs e)
		{
			_mold.SetBrushMode((DisplacementBrushMode)Enum.Parse(typeof(DisplacementBrushMode), (string)((FrameworkElement)sender).Tag));
		}

		private void btnMultiply_Click(object sender, RoutedEventArgs e)
		{
			_mold.Multiply(2);
		}

		private void btnInvert_Click(object sender, RoutedEventArgs e)
		{
			_mold.Invert();
		}

		private void btnReset_Click(object sender, RoutedEventArgs e)
		{
			_mold.Reset();
		}

		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			// The back key never leaves directly: it toggles the save prompt.
			base.OnBackKeyPress(e);
			ShowSaveDialog(!_isSaveVisible);
			e.Cancel = true;
		}

		private void ShowSaveDialog(bool show)
		{
			_isSaveVisible = show;
			panelSave.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
		}

		private void NavigateAway()
		{
			if (NavigationService.CanGoBack)
				NavigationService.GoBack();
			else
				Globals.NavigateSafe(NavigationService, Globals.MainPageUri);
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			_saveChanges = true;
			NavigateAway();
		}

		private void btnDiscard_Click(object sender, RoutedEventArgs e)
		{
			NavigateAway();
		}

		private void btnSaveCancel_Click(object sender, RoutedEventArgs e)
		{
			ShowSaveDialog(false);
		}
	}
}
