using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// The app as the start command runs it: launched on MainPage, with a picture of the test's own as the one the photo
	/// chooser and the camera hand back, driven through its pages.
	/// </summary>
	public abstract class AppSession : IDisposable
	{
		protected readonly string _picture = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N") + ".jpg");

		protected AppSession(int width, int height, Func<int, int, (int R, int G, int B)> color)
		{
			Pictures.WriteJpeg(_picture, width, height, color);
			PhoneHostSettings.PictureFile = _picture;
			new FantasiaPhone.App();
			PhoneLifetime.Launch();
			Pump();
		}

		/// <summary>
		/// Leaves the shown page, so its picture frame stops following the frames and gestures of the tests after, and
		/// gives the licence back its trial answer.
		/// </summary>
		public virtual void Dispose()
		{
			PhoneLifetime.RootFrame.Navigate(Globals.HelpPageUri);
			Pump();
			LicenseInformation.SetIsTrialForTests(true);
			File.Delete(_picture);
		}

		protected static object Page
		{
			get { return PhoneLifetime.RootFrame.Content; }
		}

		protected static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(100));
			}
		}

		protected static void Tap(UIElement element, double x = 1, double y = 1)
		{
			PhoneInput.Tap(element, new Point(x, y));
			Pump();
		}

		protected static void Tap(string path, double x = 1, double y = 1)
		{
			Tap(Program.Find(path), x, y);
		}

		protected static void Back()
		{
			PhoneInput.Back();
			Pump();
		}

		protected static void OpenPicture()
		{
			Tap("barFile/rootPanel");
			Tap("btnOpen");
		}
	}
}
