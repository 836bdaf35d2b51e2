/*
 * Hosts a crop dialog over the main image and commits its result back as a new image. The
 * constructor hands the dialog the committed bitmap and places it in cropHolder. While the page is
 * shown, touch frames are forwarded to the dialog for pinch handling. The back key never leaves
 * the page directly: it either lets the dialog close its own selector or toggles a save panel
 * whose buttons commit, discard or hide it. Leaving goes through NavigateAway, which steps back in
 * the stack when it can.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using FantasiaPhone;
using Fantasia.Imaging;
using System.ComponentModel;

namespace FantasiaPhone
{
	public partial class CropPage : PhoneApplicationPage
	{
		private CropDialog _cropDialog;
		/// <summary>
		/// Tracks whether panelSave is shown; ShowSaveDialog is the only method that changes it.
		/// </summary>
		private bool       _isSaveVisible = false;
		
		public CropPage()
		{
			InitializeComponent();
			
			_cropDialog = new CropDialog();			
			_cropDialog.Result += CropDialogResultHandler;
			// The dialog's lifecycle calls bracket the setup: OnDisplaying runs before the bitmap
			// is set, and OnDisplayed runs only after the dialog is placed in cropHolder.
			_cropDialog.OnDisplaying();
			_cropDialog.SetBitmap(Globals.MainImage.CommitSurface.Bitmap);
			cropHolder.Content = _cropDialog;
			_cropDialog.OnDisplayed();
		}

		///////////////////////////////////////////////////////////////////////
		private void CropDialogResultHandler(Fantasia.Imaging.IDialog sender, ResultType result, bool uiDismissed)
		{
			// Only uiDismissed is tested; when it is set, the dialog's image replaces the main
			// image under the label "Crop", the same commit that btnSave_Click makes.
			if (uiDismissed)
			{
				Globals.MainImage.SetNewImage(_cropDialog.GetImage(), "Crop");
				NavigateAway();
			}
		}

		///////////////////////////////////////////////////////////////////////
		private void NavigateAway()
		{
			// With an empty back stack the effect page is opened instead.
			if (NavigationService.CanGoBack)
			{
				NavigationService.GoBack();
			}
			else
			{
				Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
			}
		}



		///////////////////////////////////////////////////////////////////////
		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// On a fast app switch this returns before the base call, so the gestures and the
			// touch subscription from the earlier visit are left as they were, with no second
			// subscription.
			if (Globals.GetIsFastAppSwitchingAndReset())
			{
				return;
			}
			base.OnNavigatedTo(e);

			Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = 
				Microsoft.Xna.Framework.Input.Touch.GestureType.Pinch |
				Microsoft.Xna.Framework.Input.Touch.GestureType.PinchComplete;
				
			System.Windows.Input.Touch.FrameReported += Touch_FrameReported;
		}

		///////////////////////////////////////////////////////////////////////
		protected override void OnNavigatingFrom(NavigatingCancelEventArgs e) 
		{
			if (Globals.IsFastAppSwitchingUri(e.Uri))
			{
				return;
			}
			base.OnNavigatingFrom(e);
			
			// Undoes what OnNavigatedTo set up; without the unsubscribe the handler would keep
			// forwarding touches to the dialog after the page is gone.
			Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = 0;
			System.Windows.Input.Touch.FrameReported -= Touch_FrameReported;			
			_cropDialog.OnHiding();
		}
		
		///////////////////////////////////////////////////////////////////////////////
		private void Touch_FrameReported(object sender, TouchFrameEventArgs e) 
		{
			if (_cropDialog != null) 
			{
				_cropDialog.ProcessTouchGestures();
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////
		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			base.OnBackKeyPress(e);
			
			// An open region selector is closed first; before this the key toggled the save
			// prompt and the selector could not be closed with it.
			if (_cropDialog.BackKeyPressed())
			{
				e.Cancel = true;
				return;
			}

			// Every path cancels the navigation, so the back key only toggles the save panel; the
			// page is left through the panel's buttons or a dismissed dialog.
			if (_isSaveVisible)
			{
				ShowSaveDialog(false);
				e.Cancel = true;
			}
			else
			{
				ShowSaveDialog(true);
				e.Cancel = true;
			}
			
		}

		///////////////////////////////////////////////////////////////////////////////
		private void ShowSaveDialog(bool show)
		{
			// Calls that ask for the current state do nothing.
			if (show == _isSaveVisible)
			{
				return;
			}
			_isSaveVisible = show;
			if (_isSaveVisible)
			{
				panelSave.Visibility = Visibility.Visible;
				btnSave.Focus();
			}
			else
			{
				panelSave.Visibility = Visibility.Collapsed;
			}
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			Globals.MainImage.SetNewImage(_cropDialog.GetImage(), "Crop");
			NavigateAway();
		}

		/// <summary>
		/// Leaves without touching the main image.
		/// </summary>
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
