/*
 * Runs the dialog where the user picks a brush, tunes its settings and chooses the paint color.
 * Each change is written to two brushes: the preview brush, which draws into a small shared
 * bitmap, and the real painting brush. Face-type brushes also get the change in their per-face
 * settings. UpdateBrushUi checks which capability interfaces the preview brush has, and shows only
 * the controls it supports, filled with its current values. Handlers call PreviewBrush, which only
 * sets a flag; a 150 ms timer redraws the sample stroke, and a per-frame handler animates it.
 * OnDisplaying must run before OnHiding, which stops both and saves the chosen color to the recent
 * list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.Windows.Threading;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Tools;
using Fantasia.Brushes;

namespace FantasiaPhone
{
	public partial class BrushAndColorControl : UserControl, IDialog
	{
		/// <summary>
		/// Bitmap shared through Globals; the preview brush paints into it and it is also the
		/// source of imgPreview, so redraws show up directly.
		/// </summary>
		SilverlightBitmap _previewBitmap;
		DispatcherTimer _previewTimer;

		/// <summary>
		/// Set by PreviewBrush and cleared by the timer only after a stroke is drawn, so many
		/// changes within one 150 ms tick cause one redraw.
		/// </summary>
		bool _mustPreview;
		/// <summary>
		/// Gates CompositionTarget_Rendering; it starts true, so the preview animates by default.
		/// </summary>
		bool _hasAnimatedPreview = true;
		/// <summary>
		/// Time of the last animation step, reset in OnDisplaying so the first frame does not
		/// measure elapsed time from DateTime.MinValue.
		/// </summary>
		DateTime _lastUpdate = DateTime.MinValue;

		InfoTipControl _tip;
		/// <summary>
		/// Set by any color change and consumed in OnHiding, so the color is added to the recent
		/// list at most once per showing.
		/// </summary>
		bool _mustAddRecentColor = false;

		/// <summary>
		/// Starts as Settings, the enum's default value, and changes only through SetViewState.
		/// </summary>
		BrushControlState _currState;
		/// <summary>
		/// Holds the state to restore when leaving a custom brush; CustomSettings here means
		/// nothing is saved. It starts as Settings, which matches _currState, so the first restore
		/// does nothing.
		/// </summary>
		BrushControlState _stateBeforeCustomBrush;


		public BrushAndColorControl()
		{
			InitializeComponent();

			// link UI elements of the custom brushes to brush 
			AvailableTools.PreviewBrush.LinkCustomUiBrushSettings( AvailableTools.Brush );

			// preview UI
			_previewBitmap = Globals.Bitmaps.BrushPreview;
			// The preview brush paints into an ImageData that wraps the shared preview bitmap,
			// with its undo size set to zero before the brush gets it.
			Fantasia.ImageData data = new Fantasia.ImageData( _previewBitmap.Bitmap );
			data.SetUndoSizeMb( 0 );
			AvailableTools.PreviewBrush.SetImage( data );
			imgPreview.Source = _previewBitmap.Bitmap;

			colorPickerVert.ColorSelected += colorPicker_ColorSelected;
			listBrush.SelectedBrushChanged += listBrush_SelectedBrushChanged;
			this.listBrush.Loaded += new RoutedEventHandler( listBrush_Loaded );
			// Runs before the slider ValueChanged handlers are attached, so the slider values set
			// by UpdateBrushUi here do not reach the handlers that write to the brushes.
			this.SelectCurrentBrush();
			sliderOpacity.ValueChanged += sliderOpacity_ValueChanged;
			sliderSize.ValueChanged += sliderSize_ValueChanged;
			sliderHardness.ValueChanged += sliderHardness_ValueChanged;
			sliderExposure.ValueChanged += sliderExposure_ValueChanged;
			sliderSpacing.ValueChanged += sliderSpacing_ValueChanged;
			sliderJitter.ValueChanged += sliderJitter_ValueChanged;

			ctlPaintMode.BrushModeChanged += ctlPaintMode_BrushModeChanged;
			ctlColorTone.ColorToneChanged += ctlColorTone_ColorToneChanged;
			ctlBrushFaces.FaceTypeChanged += ctlBrushFaces_FaceTypeChanged;

			// show tip on color picker
			if( !Globals.ColorPickerTipShown )
			{
				// Created only until TipShown sets the global flag, so later dialogs skip the tip.
				_tip = new InfoTipControl()
				{
					Title = "pick color",
					Tip = "Tap and hold on image to see color picker. Then move your finger to select color",
					Margin = new Thickness( -4, 410, 0, 0 ),
					Padding = new Thickness( -1, 0, 0, 0 ),
				};
				_tip.TipShown = TipShown;
				panelRight.Children.Add( _tip );
			}


		}

		void TipShown()
		{
			Globals.ColorPickerTipShown = true;
		}


		/// <summary>
		/// Scrolls to the brush chosen in the constructor once the list has loaded.
		/// </summary>
		void listBrush_Loaded( object sender, RoutedEventArgs e )
		{
			listBrush.ScrollToSelectedElement();
		}


		/// <summary>
		/// Creates a new timer on each showing; OnHiding stops it and drops it, so each
		/// OnDisplaying needs a matching OnHiding.
		/// </summary>
		public void OnDisplaying()
		{
			// animation and preview of brash
			_previewTimer = new DispatcherTimer();
			_previewTimer.Interval = TimeSpan.FromMilliseconds( 150 );
			_previewTimer.Tick += _previewTimer_Tick;
			_previewTimer.Start();
			_lastUpdate = DateTime.Now;
			CompositionTarget.Rendering += CompositionTarget_Rendering;

			// The preview brush takes the real brush's type, and both get the current global
			// color, so the first sample stroke matches what will be painted.
			AvailableTools.PreviewBrush.BrushType = AvailableTools.Brush.BrushType;
			ProceduralBrush pr = AvailableTools.Brush.GetCurrentBrush();
			if( pr != null )
			{
				pr.Color = Globals.CurrentColor.Color;
				AvailableTools.PreviewBrush.GetCurrentBrush().Color = Globals.CurrentColor.Color;

				PreviewBrush();

			}
			
		}
		/// <summary>
		/// Detaches the frame handler and timer set up in OnDisplaying; _previewTimer is
		/// dereferenced without a check, so OnDisplaying must have run first.
		/// </summary>
		public void OnHiding()
		{
			CompositionTarget.Rendering -= CompositionTarget_Rendering;
			_previewTimer.Stop();
			_previewTimer.Tick -= _previewTimer_Tick;
			_previewTimer = null;

			if( _mustAddRecentColor )
			{
				Globals.AddRecentColor( Globals.CurrentColor );
				_mustAddRecentColor = false;
			}
		}

		
		void SelectCurrentBrush()
		{
			listBrush.CurrentBrush = Globals.CurrentBrushType;
			UpdateBrushUi();
		}
		bool _isUpdatingUi = false;
		/// <summary>
		/// Rebuilds the settings area from the preview brush; the flag makes a nested call return
		/// at once.
		/// </summary>
		void UpdateBrushUi()
		{
			if( _isUpdatingUi )
				return;
			_isUpdatingUi = true;



			// find the settings we will apply
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			// Each cast is null when the brush lacks that capability, so its control collapses; a
			// null brush collapses every control and the custom area.
			IOpacityBrush opacityBrush = pr as IOpacityBrush;
			IHardnessBrush hardnessBrush = pr as IHardnessBrush;
			IExposureBrush exposureBrush = pr as IExposureBrush;
			ISpacingBrush spacingBrush = pr as ISpacingBrush;
			IModeBrush modeBrush = pr as IModeBrush;
			IColorToneBrush tonesBrush = pr as IColorToneBrush;
			ISizeBrush sizeBrush = pr as ISizeBrush;
			IJitterBrush jitterBrush = pr as IJitterBrush;
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			ICustomSettingsBrush customBrush = pr as ICustomSettingsBrush;


			// Set states
			if( modeBrush != null )
				ctlPaintMode.EnableSmearOption( modeBrush.IsSupported( BrushMode.Smear ) );

			if( modeBrush == null )
				ctlPaintMode.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				ctlPaintMode.BrushMode = modeBrush.Mode;
				ctlPaintMode.Visibility = System.Windows.Visibility.Visible;
			}

			if( tonesBrush == null )
				ctlColorTone.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				ctlColorTone.ColorTone = tonesBrush.ColorTone;
				ctlColorTone.Visibility = System.Windows.Visibility.Visible;
			}
			if( faceTypeBrush == null )
				ctlBrushFaces.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				ctlBrushFaces.FaceType = faceTypeBrush.FaceType;
				ctlBrushFaces.ShowSmudgeFaceNames = pr is SmudgeBrush;
				ctlBrushFaces.Visibility = System.Windows.Visibility.Visible;
			}

			// show opacity controls
			if( opacityBrush == null )
				sliderOpacity.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderOpacity.Value = opacityBrush.Opacity;
				
				sliderOpacity.Visibility = System.Windows.Visibility.Visible;
			}
			if( sizeBrush == null )
				sliderSize.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderSize.Value = sizeBrush.Size;
				sliderSize.Visibility = System.Windows.Visibility.Visible;
			}
			if( hardnessBrush == null )
				sliderHardness.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderHardness.Value = hardnessBrush.Hardness;
				sliderHardness.Visibility = System.Windows.Visibility.Visible;
			}
			if( exposureBrush == null )
				sliderExposure.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderExposure.Value = exposureBrush.Exposure;
				sliderExposure.Visibility = System.Windows.Visibility.Visible;
			}
			if( spacingBrush == null )
				sliderSpacing.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderSpacing.Value = spacingBrush.Spacing;
				sliderSpacing.Visibility = System.Windows.Visibility.Visible;
			}
			if( jitterBrush == null )
				sliderJitter.Visibility = System.Windows.Visibility.Collapsed;
			else
			{
				sliderJitter.Value = jitterBrush.Jitter;
				sliderJitter.Visibility = System.Windows.Visibility.Visible;
			}

			// Example: in SettingsLargeColor, choosing a custom brush saves SettingsLargeColor and
			// shows CustomSettings. Choosing a normal brush then restores SettingsLargeColor and
			// resets the saved state to the CustomSettings marker.
			if( customBrush == null )
			{
				controlCustomSettings.Visibility = System.Windows.Visibility.Collapsed;
				if( _stateBeforeCustomBrush != BrushControlState.CustomSettings )
				{
					SetViewState( _stateBeforeCustomBrush );
					_stateBeforeCustomBrush = BrushControlState.CustomSettings;
				}
			}
			else
			{
				// Skipping the save while already in CustomSettings keeps a later custom brush
				// from overwriting the state saved first.
				if( _currState != BrushControlState.CustomSettings )
					_stateBeforeCustomBrush = _currState;
				SetViewState( BrushControlState.CustomSettings );

				// load UI
				FrameworkElement uiCustom = customBrush.UserInterface;
				// An element can have only one parent, so a UI still hosted elsewhere is detached
				// before it moves here; its parent is assumed to be a ContentControl.
				if( uiCustom.Parent != null )
				{
					ContentControl currOwner = (ContentControl)uiCustom.Parent;
					if( currOwner != controlCustomSettings )
					{
						currOwner.Content = null;
						controlCustomSettings.Content = uiCustom;
					}
				}
				else
					controlCustomSettings.Content = uiCustom;

				// set color changed callback
				customBrush.SetColorChangedCallback( customBrushUi_ColorChanged );

				controlCustomSettings.Visibility = System.Windows.Visibility.Visible;
			}


			_isUpdatingUi = false;
		}



		/// <summary>
		/// NotSet is ignored, so the global brush type and the UI stay unchanged.
		/// </summary>
		void listBrush_SelectedBrushChanged()
		{
			BrushType t = listBrush.CurrentBrush;
			if( t == BrushType.NotSet )
				return;
			Globals.CurrentBrushType = t;

			// update preview
			this.PreviewBrush();

			// update UI
			UpdateBrushUi();
		}
		SolidColorBrush brushColorFill = new SolidColorBrush();
		/// <summary>
		/// Lets outside code set the color; the null sender takes the same path as the vertical
		/// picker.
		/// </summary>
		public void ColorSelected( Color c )
		{
			colorPicker_ColorSelected( null, c );
		}
		/// <summary>
		/// The vertical picker (or a null sender) gives only a color, so SetColor stores it and the
		/// wheel picker, if built, is moved to the coordinates now in Globals.CurrentColor. The
		/// wheel picker instead supplies its own coordinates, which are copied into the global
		/// color.
		/// </summary>
		void colorPicker_ColorSelected( UIElement sender, Color c )
		{
			_mustAddRecentColor = true;
			brushColorFill.Color = c;
			if( sender == colorPickerVert || sender == null )
			{
				// store the color
				Globals.CurrentColor.SetColor( c );

				// update color picker
				if( colorPicker != null )
				{
					colorPicker.SetColorWheelCoords( Globals.CurrentColor.X, Globals.CurrentColor.Y );
					colorPicker.ColorFineX = Globals.CurrentColor.FineX;
					colorPicker.ColorFineY = Globals.CurrentColor.FineY;
				}
			}
			else
			{
				// store the color
				Globals.CurrentColor.Color = c;
				// This branch reads colorPicker without a null check; only the wheel picker
				// reaches it, and that exists once InitExpandedColorPicker has run.
				Globals.CurrentColor.X = colorPicker.ColorX;
				Globals.CurrentColor.Y = colorPicker.ColorY;
				Globals.CurrentColor.FineX = colorPicker.ColorFineX;
				Globals.CurrentColor.FineY = colorPicker.ColorFineY;
			}

			// check for color based brush...
			ProceduralBrush br = AvailableTools.PreviewBrush.GetCurrentBrush();
			if( br != null )
			{
				// IModeBrush says Erase/Smear, change to solid
				IModeBrush modeBrush = br as IModeBrush;
				// Choosing a color switches a brush in a non-solid mode back to Solid.
				if( modeBrush != null && modeBrush.Mode != BrushMode.Solid )
					ctlPaintMode.BrushMode = BrushMode.Solid;
				
				br.Color = c;
				AvailableTools.Brush.GetCurrentBrush().Color = c;
				PreviewBrush();
			}
		}
		/// <summary>
		/// A custom brush's own UI changed the color: only the global color and the swatch fill are
		/// updated; the brushes are left as they are.
		/// </summary>
		void customBrushUi_ColorChanged( UIElement sender, Color c )
		{
			_mustAddRecentColor = true;
			Globals.CurrentColor.SetColor( c );
			brushColorFill.Color = c;
		}


		/// <summary>
		/// Applies the new face to both brushes; if the face has saved settings they load into the
		/// sliders, otherwise the current settings are stored for it.
		/// </summary>
		void ctlBrushFaces_FaceTypeChanged()
		{
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush == null )
				return;
			BrushFaceType ft = ctlBrushFaces.FaceType;
			faceTypeBrush.FaceType = ft;
			faceTypeBrush.Settings.FaceType = ft;

			// update settings
			int faceTypeIndex = (int)ft;
			// Bitmap faces are numbered from slot 10: a face equal to Bitmap plus 2 gives index
			// 12. Other faces use their enum value as the index.
			if( (ft & BrushFaceType.Bitmap) == BrushFaceType.Bitmap )
				faceTypeIndex = faceTypeIndex - (int)BrushFaceType.Bitmap + 10;
			BrushFaceSettings[] set = faceTypeBrush.Settings.FaceSettings;
			// A stored size of zero means this face has no saved settings yet, so the sliders keep
			// their current values, and these are stored for it.
			if( set[faceTypeIndex].Size > 0 )
			{
				// update UI
				if( pr is ISizeBrush )
					sliderSize.Value = set[faceTypeIndex].Size;
				// Each slider is set only when the brush has that capability, matching what
				// UpdateBrushUi shows.
				if( pr is IJitterBrush )
					sliderJitter.Value = set[faceTypeIndex].Jitter;
				if( pr is IHardnessBrush )
					sliderHardness.Value = set[faceTypeIndex].Hardness;
				if( pr is IOpacityBrush )
					sliderOpacity.Value = set[faceTypeIndex].Opacity;
				if( pr is ISpacingBrush )
					sliderSpacing.Value = set[faceTypeIndex].Spacing;
			}
			else
				Globals.StoreFaceTypeBrushSettings( faceTypeBrush );

			// move these settings
			((IFaceTypeBrush)AvailableTools.Brush.GetCurrentBrush()).FaceType = ctlBrushFaces.FaceType;

			this.PreviewBrush();
		}
		/// <summary>
		/// The real brush is cast without a check, so it must support the same interface as the
		/// preview brush; OnDisplaying gives both the same type.
		/// </summary>
		void ctlPaintMode_BrushModeChanged()
		{
			// check for color based brush...
			IModeBrush br = AvailableTools.PreviewBrush.GetCurrentBrush() as IModeBrush;
			if( br == null )
				return;
			BrushMode m = ctlPaintMode.BrushMode;
			br.Mode = m;
			((IModeBrush)AvailableTools.Brush.GetCurrentBrush()).Mode = m;
			PreviewBrush();
		}
		/// <summary>
		/// Same pattern as the paint-mode handler: change the preview brush, copy the value to the
		/// real brush, then request a redraw.
		/// </summary>
		void ctlColorTone_ColorToneChanged()
		{
			// check for color based brush...
			IColorToneBrush br = AvailableTools.PreviewBrush.GetCurrentBrush() as IColorToneBrush;
			if( br == null )
				return;
			br.ColorTone = ctlColorTone.ColorTone;
			((IColorToneBrush)AvailableTools.Brush.GetCurrentBrush()).ColorTone = ctlColorTone.ColorTone;
			PreviewBrush();
		}
		/// <summary>
		/// Writes the value to the current face's settings slot (for face brushes), then to the
		/// preview and real brushes, then requests a redraw.
		/// </summary>
		void sliderHardness_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			IHardnessBrush br = pr as IHardnessBrush;
			if( br == null )
				return;

			// update settings face section only
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush != null )
				faceTypeBrush.Settings.FaceSettings[Globals.SettingsIndexFromBrushFace( faceTypeBrush.FaceType )].Hardness = (float)newValue;

			// apply settings back
			br.Hardness = (float)newValue;
			((IHardnessBrush)AvailableTools.Brush.GetCurrentBrush()).Hardness = (float)newValue;
			PreviewBrush();
		}
		/// <summary>
		/// Exposure has no per-face slot, so only the two brushes are updated.
		/// </summary>
		void sliderExposure_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			IExposureBrush br = AvailableTools.PreviewBrush.GetCurrentBrush() as IExposureBrush;
			if( br == null )
				return;
			br.Exposure = (float)newValue;
			((IExposureBrush)AvailableTools.Brush.GetCurrentBrush()).Exposure = (float)newValue;
			PreviewBrush();
		}
		/// <summary>
		/// Spacing is stored per face like hardness, size, opacity and jitter.
		/// </summary>
		void sliderSpacing_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			ISpacingBrush br = pr as ISpacingBrush;
			if( br == null )
				return;

			// update settings face section only
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush != null )
				faceTypeBrush.Settings.FaceSettings[Globals.SettingsIndexFromBrushFace( faceTypeBrush.FaceType )].Spacing = (float)newValue;

			// apply settings back
			br.Spacing = (float)newValue;
			((ISpacingBrush)AvailableTools.Brush.GetCurrentBrush()).Spacing = (float)newValue;
			PreviewBrush();
		}
		void sliderSize_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			ISizeBrush br = pr as ISizeBrush;
			if( br == null )
				return;

			// update settings face section only
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush != null )
				faceTypeBrush.Settings.FaceSettings[Globals.SettingsIndexFromBrushFace( faceTypeBrush.FaceType )].Size = (float)newValue;

			// apply settings back
			br.Size = (float)newValue;
			((ISizeBrush)AvailableTools.Brush.GetCurrentBrush()).Size = (float)newValue;
			PreviewBrush();
		}
		/// <summary>
		/// Opacity is cast to byte, which cuts off the fraction: 127.8 becomes 127.
		/// </summary>
		void sliderOpacity_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			IOpacityBrush br = pr as IOpacityBrush;
			if( br == null )
				return;

			// update settings face section only
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush != null )
				faceTypeBrush.Settings.FaceSettings[Globals.SettingsIndexFromBrushFace( faceTypeBrush.FaceType )].Opacity = (byte)newValue;

			// apply settings back
			br.Opacity = (byte)newValue;
			((IOpacityBrush)AvailableTools.Brush.GetCurrentBrush()).Opacity = (byte)newValue;
			PreviewBrush();
		}
		/// <summary>
		/// Jitter, like the other float settings, is kept per face before reaching both brushes.
		/// </summary>
		void sliderJitter_ValueChanged( SliderPhoneSmall sender, double newValue )
		{
			// check for proper brush...
			ProceduralBrush pr = AvailableTools.PreviewBrush.GetCurrentBrush();
			IJitterBrush br = pr as IJitterBrush;
			if( br == null )
				return;

			// update settings face section only
			IFaceTypeBrush faceTypeBrush = pr as IFaceTypeBrush;
			if( faceTypeBrush != null )
				faceTypeBrush.Settings.FaceSettings[Globals.SettingsIndexFromBrushFace( faceTypeBrush.FaceType )].Jitter = (float)newValue;

			// apply settings back
			br.Jitter = (float)newValue;
			((IJitterBrush)AvailableTools.Brush.GetCurrentBrush()).Jitter = (float)newValue;
			PreviewBrush();
		}

		/// <summary>
		/// Only marks the preview as stale; the timer tick draws it.
		/// </summary>
		void PreviewBrush()
		{
			_mustPreview = true;
		}

		/// <summary>
		/// If the brush or bitmap is missing, the flag stays set and the draw is retried on the
		/// next tick.
		/// </summary>
		void _previewTimer_Tick( object sender, EventArgs e )
		{
			if( _mustPreview )
			{
				ProceduralBrush current = AvailableTools.PreviewBrush.GetCurrentBrush();
				if( current != null && _previewBitmap != null )
				{
					// draw a sample stroke
					current.Preview( _previewBitmap );
					_previewBitmap.Bitmap.Invalidate();
					_mustPreview = false;
				}
			}
		}
		/// <summary>
		/// Per frame, passes the milliseconds elapsed since the last step to the brush's preview
		/// animation.
		/// </summary>
		void CompositionTarget_Rendering( object sender, EventArgs e )
		{
			if( !_hasAnimatedPreview )
				return;

			ProceduralBrush current = AvailableTools.PreviewBrush.GetCurrentBrush();
			if( current == null || _previewBitmap == null )
				return;

			// animate the current brush
			DateTime currTime = System.DateTime.Now;
			float ms = (float)(currTime - _lastUpdate).TotalMilliseconds;
			// A frame less than 1 ms after the last step is skipped without moving _lastUpdate, so
			// the time adds up: 0.6 ms is skipped, and the next frame at 1.2 ms passes 1.2.
			if( ms < 1 )
				return;
			_lastUpdate = currTime;
			current.UpdatePreview( _previewBitmap, ms );
		}


		CustomWheelColorPicker colorPicker;
		RecentSavedColorsControl recentColors;
		Storyboard animPickerAppear;
		Storyboard animPickerDisappear;
		/// <summary>
		/// Built once, when recentColors is still null. It makes the wheel picker and the
		/// recent-colors panel, plus two 0.2 s storyboards: one turns the arrow to 180° and slides
		/// the panel from x=70 to 0, the other reverses both.
		/// </summary>
		void InitExpandedColorPicker()
		{
			if( recentColors == null )
			{
				// Alpha 192 of 255 gives a mostly opaque black backdrop.
				colorPicker = new CustomWheelColorPicker()
				{
					Background = new SolidColorBrush( Color.FromArgb( 192, 0, 0, 0 ) ),
				};
				// The wheel starts at the coordinates stored with the global color.
				colorPicker.SetColorWheelCoords( Globals.CurrentColor.X, Globals.CurrentColor.Y );
				colorPicker.ColorFineX = Globals.CurrentColor.FineX;
				colorPicker.ColorFineY = Globals.CurrentColor.FineY;
				colorPicker.ColorSelected += colorPicker_ColorSelected;
				recentColors = new RecentSavedColorsControl()
				{
					Visibility = System.Windows.Visibility.Collapsed,
				};
				recentColors.ColorPicker = colorPicker;
				contentPicker.Content = colorPicker;
				panelRight.Children.Add( recentColors );

				// create animation
				TimeSpan colorPickerAnimTime = TimeSpan.FromSeconds( 0.2 );
				DoubleAnimation animAngle = new DoubleAnimation()
				{
					To = 180,
					Duration = colorPickerAnimTime,
				};
				Storyboard.SetTarget( animAngle, imgArrowTrans );
				Storyboard.SetTargetProperty( animAngle, new PropertyPath( CompositeTransform.RotationProperty ) );
				animPickerAppear = new Storyboard();
				animPickerAppear.Children.Add( animAngle );

				TranslateTransform xTrans = new TranslateTransform();
				// The appear and disappear animations share this transform, so each starts from
				// where the other left it.
				recentColors.RenderTransform = xTrans;
				DoubleAnimation animX = new DoubleAnimation()
				{
					From = 70,
					To = 0,
					Duration = colorPickerAnimTime,
				};
				Storyboard.SetTarget( animX, xTrans );
				Storyboard.SetTargetProperty( animX, new PropertyPath( TranslateTransform.XProperty ) );
				animPickerAppear.Children.Add( animX );

				// disappear
				animAngle = new DoubleAnimation()
				{
					To = 0,
					Duration = colorPickerAnimTime,
				};
				Storyboard.SetTarget( animAngle, imgArrowTrans );
				Storyboard.SetTargetProperty( animAngle, new PropertyPath( CompositeTransform.RotationProperty ) );
				animPickerDisappear = new Storyboard();
				animPickerDisappear.Children.Add( animAngle );

				animX = new DoubleAnimation()
				{
					From = 0,
					To = 70,
					Duration = colorPickerAnimTime,
				};
				Storyboard.SetTarget( animX, xTrans );
				Storyboard.SetTargetProperty( animX, new PropertyPath( TranslateTransform.XProperty ) );
				animPickerDisappear.Children.Add( animX );

				// Hiding waits for the slide-out to end so the panel stays visible while it moves.
				animPickerDisappear.Completed += animPickerDisappear_Completed;
			}
		}

		void animPickerDisappear_Completed( object sender, EventArgs e )
		{
			// The state check keeps the panel visible if the large picker was opened again before
			// the slide-out ended.
			if( _currState == BrushControlState.Settings && recentColors != null )
				recentColors.Visibility = System.Windows.Visibility.Collapsed;
		}

		#region Color picker positioning

		/// <summary>
		/// With the color column the middle panel keeps 70 on both sides; the custom-brush layout
		/// drops the right margin.
		/// </summary>
		Thickness _middleMarginWithColor = new Thickness( 70, 0, 70, 0 );
		Thickness _middleMarginNoColor = new Thickness( 70, 0, 0, 0 );

		#endregion

		#region IDialog
		public FrameworkElement Element
		{
			get { return this; }
		}

		public event DialogResultHandler Result;
		#endregion


		public bool BackKeyPressed()
		{
			return false;
		}

		#region Color picker
		/// <summary>
		/// Toggles between the normal and the large color picker. The first time it opens, the
		/// flashing hint stops for good.
		/// </summary>
		void btnColorPicker_Click( object sender, RoutedEventArgs e )
		{
			if( _currState == BrushControlState.Settings )
			{
				if( !Globals.FineColorPickerActivatedAtLeastOnce )
				{
					animFlashColors.Stop();
					rectAccent.Opacity = 0.5;
					Globals.FineColorPickerActivatedAtLeastOnce = true;
				}

				this.SetViewState( BrushControlState.SettingsLargeColor );
			}
			else
				this.SetViewState( BrushControlState.Settings );
		}
		#endregion

		/// <summary>
		/// Plays the appear animation, and starts the flashing hint from opacity 0 until the large
		/// picker has been opened once.
		/// </summary>
		public void OnDisplayed()
		{
			animAppear.Begin();
			if( !Globals.FineColorPickerActivatedAtLeastOnce )
			{
				rectAccent.Opacity = 0;
				animFlashColors.Begin();
			}
		}


		/// <summary>
		/// Does nothing when the state is unchanged.
		/// </summary>
		public void SetViewState( BrushControlState newState )
		{
			if( _currState == newState )
				return;

			switch( newState )
			{
			case BrushControlState.Settings:
				contentPicker.Visibility = System.Windows.Visibility.Collapsed;
				panelRight.Visibility = System.Windows.Visibility.Visible;
				btnColor.Visibility = System.Windows.Visibility.Visible;
				// The disappear storyboard exists only once the large picker has been built.
				if( recentColors != null )
					animPickerDisappear.Begin();
				// NaN sets the panel back to automatic height, undoing the fixed height of the
				// large picker layout.
				panelMiddle.Height = double.NaN;
				panelMiddle.Margin = _middleMarginWithColor;
				break;

			case BrushControlState.CustomSettings:
				contentPicker.Visibility = System.Windows.Visibility.Collapsed;
				panelRight.Visibility = System.Windows.Visibility.Collapsed;
				btnColor.Visibility = System.Windows.Visibility.Collapsed;
				panelMiddle.Height = double.NaN;
				panelMiddle.Margin = _middleMarginNoColor;
				break;

			case BrushControlState.SettingsLargeColor:
				// Must come first, because recentColors and animPickerAppear are created there.
				this.InitExpandedColorPicker();
				contentPicker.Visibility = System.Windows.Visibility.Visible;
				recentColors.Visibility = System.Windows.Visibility.Visible;
				panelRight.Visibility = System.Windows.Visibility.Visible;
				btnColor.Visibility = System.Windows.Visibility.Visible;
				animPickerAppear.Begin();
				panelMiddle.Margin = _middleMarginWithColor;
				// Fixed height of 8 × 36 = 288 units.
				panelMiddle.Height = 8 * 36;
				break;

			default:
				throw new ArgumentException( "Unknown Brush/Color view state: " + _currState.ToString() );

			}

			_currState = newState;
		}
	}




	/// <summary>
	/// Settings comes first, so it is the default of _currState and _stateBeforeCustomBrush.
	/// </summary>
	public enum BrushControlState
	{
		Settings,
		CustomSettings,
		SettingsLargeColor,
	}
}
