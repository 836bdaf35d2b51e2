/*
 * Tests the three ways out of the caption page: saving to the phone's picture library, sharing as
 * a Facebook photo, and emailing a link to an S3 upload, all against a local graph server. The
 * constructor builds the picture (through AppSession), moves the media library into a temporary
 * folder, starts the server, points the app's API addresses at it, opens the picture and turns the
 * trial licence off. Each test places the picture with PlacePicture, saves, waits with PumpUntil
 * and checks the JPEG with AssertPlaced. The sharing tests then stop the server and expect an
 * error text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Facebook;
using FacebookServer;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// CaptionPage reached from the file menu of a paid app, on a 200 x 150 picture, with the Facebook and S3 stand-in
	/// server as the app's server.
	/// </summary>
	public class CaptionPageTests : AppSession
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "caption-test-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can give back the host-wide library folder that other test classes also
		/// read.
		/// </summary>
		private readonly string _mediaLibrary = PhoneHostSettings.MediaLibraryFolder;
		private readonly GraphServer _server;
		private readonly HttpClient _http = new HttpClient();

		public CaptionPageTests() : base(200, 150, (x, y) => (x, y, 128))
		{
			Directory.CreateDirectory(_folder);
			PhoneHostSettings.MediaLibraryFolder = Path.Combine(_folder, "library");
			// Binding port 0 lets the system choose a free port; the number is read and the
			// listener is stopped so the graph server can bind that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_server = new GraphServer(port, Globals.FacebookAppId);
			_server.Start();
			// the app reads its server setting once a process, so the test points the addresses at its server itself
			Api.AppId = Globals.FacebookAppId;
			Api.GraphRootUrl = _server.BaseUrl;
			Api.PostPhotoUri = new Uri(_server.BaseUrl + "/me/photos");
			Api.AmazonS3BucketUri = new Uri(_server.BaseUrl + "/s3/example-bucket");
			Api.LoginRedirectUrl = _server.BaseUrl + "/connect/login_success.html";

			OpenPicture();
			// The file menu is reached as a paid app; AppSession.Dispose sets the trial answer
			// back.
			LicenseInformation.SetIsTrialForTests(false);
		}

		public override void Dispose()
		{
			base.Dispose();
			PhoneHostSettings.MediaLibraryFolder = _mediaLibrary;
			_server.Stop();
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Polls at most 200 times, each pumping the dispatcher for 50 ms and then sleeping 50 ms,
		/// so about 20 s in all. The final assert fails the test if the condition still does not
		/// hold.
		/// </summary>
		private static void PumpUntil(Func<bool> done)
		{
			for (int i = 0; i < 200 && !done(); i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(50));
				System.Threading.Thread.Sleep(50);
			}
			Assert.True(done());
		}

		private static string Saved
		{
			get { return ((TextBlock)Program.Find("textSaved")).Text; }
		}

		/// <summary>
		/// From the file menu to CaptionPage; the picture turned left and mirrored, and captioned.
		/// </summary>
		private static void PlacePicture(string fileMenuEntry, string caption)
		{
			Tap("barFile/rootPanel");
			Tap(fileMenuEntry);
			Assert.IsType<CaptionPage>(PhoneLifetime.RootFrame.Content);
			Tap("btnRotate");
			Tap("btnFlipH");
			Tap("textCaption");
			Assert.True(PhoneInput.Type(caption));
		}

		/// <summary>
		/// The picture turned left and mirrored shows its columns as rows.
		/// </summary>
		private static void AssertPlaced(byte[] jpeg)
		{
			// exactly the JPEG: it ends with its end-of-image marker
			Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpeg[^2..]);
			var image = StbImageSharp.ImageResult.FromMemory(jpeg, StbImageSharp.ColorComponents.RedGreenBlue);
			Assert.Equal(150, image.Width);
			Assert.Equal(200, image.Height);
			// The source colour is (x, y, 128), so red must be within 6 of the output row and
			// green within 6 of the output column. This means the source's columns became rows.
			// The 6 of slack absorbs JPEG loss.
			foreach (var (x, y) in new[] { (0, 0), (149, 0), (0, 199), (149, 199), (40, 170) })
			{
				// Three bytes per pixel in rows of 150, so (40, 170) gives (170 * 150 + 40) * 3 =
				// 76620.
				int i = (y * 150 + x) * 3;
				Assert.InRange(image.Data[i], y - 6, y + 6);
				Assert.InRange(image.Data[i + 1], x - 6, x + 6);
			}
		}

		[Fact]
		public void SaveToPhoneStoresThePictureAsPlacedUnderItsCaption()
		{
			PlacePicture("btnSave", "Sunset");
			Tap("btnSave");

			AssertPlaced(File.ReadAllBytes(Path.Combine(PhoneHostSettings.MediaLibraryFolder, "Sunset.jpg")));
			Tap("btnOK");
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
		}

		[Fact]
		public void ShareOnFacebookAfterTheLoginThenWithTheServerDown()
		{
			PlacePicture("btnShare", "My painting");
			// Login is done once a token exists and the login control has been emptied.
			PumpUntil(() => Globals.AccessToken != null && ((ContentControl)Program.Find("ctlLogin")).Content == null);
			Tap("btnSave");
			PumpUntil(() => Saved == "Your painting is shared");

			// Reads the stored photo back to check that the caption was sent as its name.
			string photo = _http.GetStringAsync(_server.BaseUrl + "/1000?access_token=" + Globals.AccessToken).Result;
			Assert.Contains("\"name\":\"My painting\"", photo);
			AssertPlaced(_http.GetByteArrayAsync(_server.BaseUrl + "/1000/picture").Result);

			// With the server stopped, the second share must end in the error text.
			_server.Stop();
			Tap("btnSave");
			PumpUntil(() => Saved.StartsWith("Error sharing painting"));
		}

		[Fact]
		public void EmailLinksToThePictureInTheBucketThenWithTheServerDownOpensNoMail()
		{
			ShownTasks.Clear();
			PlacePicture("btnEmail", "x");
			Tap("btnSave");
			PumpUntil(() => ShownTasks.Tasks.Count == 1);

			string link = ((EmailComposeTask)ShownTasks.Tasks[0]).Body;
			Assert.StartsWith(_server.BaseUrl + "/s3/example-bucket/5374616E64496E50686F6E6555736572_", link);
			AssertPlaced(_http.GetByteArrayAsync(link).Result);

			// a failed upload opens no mail
			_server.Stop();
			Tap("btnSave");
			PumpUntil(() => Saved.StartsWith("Error sharing painting"));
			// Still one task: the failed upload added no email compose task.
			Assert.Single(ShownTasks.Tasks);
		}
	}
}
