/*
 * Runs a Facebook login inside an embedded browser. Once a loaded page's address carries an access
 * token in its fragment, the token is decoded, stored in Globals.AccessToken, and Login is
 * invoked. A page reporting error_reason asks the user to try again, and any other page shows the
 * browser with the top info panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using FantasiaPhone;

namespace FantasiaPhone
{
	public partial class FacebookLoginControl : UserControl
	{
		/// <summary>
		/// Invoked with no arguments after the token is stored; it may be null.
		/// </summary>
		public NotificationHandler Login;
		
		public FacebookLoginControl()
		{
			InitializeComponent();
			
			this.Loaded += FacebookLoginControl_Loaded;
		}
		
		public void ReleaseResources()
		{
			progressBar.Visibility = Visibility.Collapsed;
			progressBar.IsLoading = false;			
		}

		///////////////////////////////////////////////////////////////////////
		private void FacebookLoginControl_Loaded(object sender, RoutedEventArgs e)
		{
			ApplicationTitle.Text = "Connecting to Facebook";
			panelTitle.Visibility = Visibility.Visible;			
			webBrowser.Visibility = Visibility.Visible;
			panelTopInfo.Visibility = Visibility.Collapsed;
			webBrowser.Navigate(Facebook.Api.LoginUri);
		}

		private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
		{
			// Lowercased only for the error_reason test; the token itself is read from the
			// unaltered fragment.
			var address = e.Uri.OriginalString.ToLower();
			var fragment = e.Uri.Fragment;
			
			int tokenIndex = fragment.IndexOf("access_token");
			if (tokenIndex >= 0)
			{
				// Skips the name and the '=' after it. For "#access_token=abc%2B&expires_in=0" the
				// name starts at 1 and the value at 14, with '&' at 20, so "abc%2B" is taken and
				// decoded to "abc+".
				int valueStart = tokenIndex + "access_token".Length + 1;
				int valueEnd = fragment.IndexOf('&', valueStart);
				string encodedToken;
				// With no later '&', the token runs to the end of the fragment.
				if (valueEnd < 0) 
				{
					encodedToken = fragment.Substring(valueStart);
				}
				else 
				{
					encodedToken = fragment.Substring(valueStart, valueEnd - valueStart);
				}
				Globals.AccessToken = System.Net.HttpUtility.UrlDecode(encodedToken);
				
				if (Login != null)
				{
					Login();
				}
			}
			else if (address.IndexOf("error_reason") >= 0)
			{
				// An error occurred during login
				ApplicationTitle.Text = "Please login/try again";
				panelTitle.Visibility = Visibility.Collapsed;
				panelTopInfo.Visibility = Visibility.Collapsed;
				progressBar.Visibility = Visibility.Collapsed;
				progressBar.IsLoading = false;				
			}
			else
			{
				// hide panel, show browser
				panelTitle.Visibility = Visibility.Collapsed;
				webBrowser.Visibility = Visibility.Visible;
				panelTopInfo.Visibility = Visibility.Visible;
				progressBar.Visibility = Visibility.Collapsed;
				progressBar.IsLoading = false;
			}
		}


	}
}
