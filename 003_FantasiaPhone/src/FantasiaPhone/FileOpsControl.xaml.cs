/*
 * A dialog control with the app's file and sharing actions: open, camera, new, save, share, email,
 * help, settings, feedback, rating and search. Save, Share and Email store a destination in the
 * shared Globals.SaveTo and go to the caption page, or go to the trial page for trial users. Open,
 * Camera and New only call delegates that the host sets, and the host also supplies the
 * NavigationService used for every navigation here. The host then calls OnDisplaying, OnDisplayed
 * and OnHiding in turn. OnHiding closes any partner overlay and clears the delegates and
 * navigation service, so the host must set them again before the next showing.
 */
namespace FantasiaPhone
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using System.Windows.Navigation;
	using Microsoft.Phone.Controls;

	using Fantasia.Imaging;

	public partial class FileOpsControl : UserControl, IDialog
	{
		/// <summary>
		/// The host page assigns these before showing the dialog; a button whose delegate is null
		/// does nothing when clicked.
		/// </summary>
		public NotificationHandler OpenClick;
		public NotificationHandler CameraClick;
		public NotificationHandler NewClick;
		public NavigationService NavigationService;

		string _mediaLibImagePath;
		/// <summary>
		/// This holds the partner overlay added to rootPanel, or null when none is open;
		/// BackKeyPressed checks it to decide whether to consume the back key.
		/// </summary>
		PartnerAppControl _partnerApp;

		public FileOpsControl()
		{
			InitializeComponent();
			textShareWhere.Text= "facebook";
			textSaveShare.Text= "share";

			imgSaveShare.Visibility= Visibility.Collapsed;
			imgShare.Visibility= Visibility.Visible;
		}

		void Help_Click(object sender, RoutedEventArgs e)
		{
			Globals.NavigateSafe(NavigationService, Globals.HelpPageUri);
		}

		void Settings_Click(object sender, RoutedEventArgs e)
		{
			Globals.NavigateSafe(NavigationService, Globals.SettingsPageUri);
		}

		void TutorialsOnline_Click(object sender, RoutedEventArgs e)
		{
			Globals.FeedbackTutorialsOnline();
		}

		void FeedbackVote_Click(object sender, RoutedEventArgs e)
		{
			Globals.FeedbackVoteOnFeatures();
		}

		void Feedback_Click(object sender, RoutedEventArgs e)
		{
			Globals.FeedbackSendEmail("About Fantasia {0}");
		}

		void Rate_Click(object sender, RoutedEventArgs e)
		{
			Globals.MarketplaceReview();
		}

		void Flickr_Click(object sender, RoutedEventArgs e)
		{
			Globals.NavigateSafe(NavigationService, Globals.SearchPageUri);
		}

		void Save_Click(object sender, RoutedEventArgs e)
		{
			if (Globals.IsTrial)
				Globals.NavigateSafe(NavigationService, Globals.TrialPageUri);
			else
			{
				// Save, Share and Email differ only in the SaveTo value set here; for trial users
				// SaveTo keeps its previous value.
				Globals.SaveTo = Globals.SaveLocation.Phone;
				Globals.NavigateSafe(NavigationService, Globals.CaptionPageUri);
			}
		}

		void Share_Click(object sender, RoutedEventArgs e)
		{
			if (Globals.IsTrial)
				Globals.NavigateSafe(NavigationService, Globals.TrialPageUri);
			else
			{
				Globals.SaveTo = Globals.SaveLocation.Facebook;
				Globals.NavigateSafe(NavigationService, Globals.CaptionPageUri);
			}
		}
		void Email_Click(object sender, RoutedEventArgs e)
		{
			if (Globals.IsTrial)
				Globals.NavigateSafe(NavigationService,Globals.TrialPageUri);
			else
			{
				Globals.SaveTo = Globals.SaveLocation.Email;
				Globals.NavigateSafe(NavigationService, Globals.CaptionPageUri);
			}
		}
		void Open_Click(object sender, RoutedEventArgs e)
		{
			if (OpenClick != null)
				OpenClick();
		}

		void Camera_Click(object sender, RoutedEventArgs e)
		{
			if (CameraClick != null)
				CameraClick();
		}

		void dasImage_Click(object sender, RoutedEventArgs e)
		{
			if (Globals.DasImageOnlineReminderShown)
				return;
			// The overlay is added only while the reminder flag is false; it closes through its OK
			// callback or the back key.
			_partnerApp= new PartnerAppControl();
			_partnerApp.ClickOK = DasImageClickOK;
			rootPanel.Children.Add(_partnerApp);
		}

		void DasImageClickOK()
		{
			// Notified by PartnerAppControl
			RemovePartnerAppControlIfPresent();
		}

		void New_Click(object sender, RoutedEventArgs e)
		{
			if (NewClick != null)
				NewClick();
		}

		public FrameworkElement Element
		{
			get { return this; }
		}

		public event DialogResultHandler Result;

		public void OnDisplaying()
		{
			// OnHiding turns tilt off again.
			TiltEffect.SetIsTiltEnabled(rootPanel,true);
		}

		void RemovePartnerAppControlIfPresent()
		{
			// With no overlay this call does nothing, so OnHiding and DasImageClickOK can both
			// call it. Clearing ClickOK removes the overlay's reference back to this control.
			if (_partnerApp != null)
			{
				if (rootPanel.Children.Contains(_partnerApp))
					rootPanel.Children.Remove(_partnerApp);
				_partnerApp.ClickOK= null;
				_partnerApp= null;
			}
		}

		public void OnHiding()
		{
			RemovePartnerAppControlIfPresent();
			_mediaLibImagePath= null;
			TiltEffect.SetIsTiltEnabled(rootPanel,false);

			// After this, navigation clicks use a null service until the host assigns a new one.
			NavigationService= null;
			NewClick= null;
			OpenClick= null;
			CameraClick= null;
		}

		public bool BackKeyPressed()
		{
			// Partner app control open
			if(_partnerApp!=null)
			{
				RemovePartnerAppControlIfPresent();
				// True means the back press was used to close the overlay; false leaves the
				// default back handling in place.
				return true;
			}
			return false;
		}
		public void OnDisplayed()
		{
			animAppear.Begin();
		}
	}
}
