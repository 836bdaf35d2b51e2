/*
 * Runs the client API against a local GraphServer on a free loopback port, pointing every static
 * endpoint of Api at that server. Tests follow the login redirects to get a token, queue uploads
 * and requests, and wait up to ten seconds for their completion callbacks. The server is stopped
 * in Dispose; the static endpoints keep pointing at it until the next test's constructor sets them
 * again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Facebook;
using FacebookServer;
using Xunit;

namespace Tests.Facebook
{
	public class ApiTests : IDisposable
	{
		private const string AppId = "test-app";
		private readonly GraphServer _server;
		/// <summary>
		/// Redirects are off so that FollowLogin sees every Location header itself.
		/// </summary>
		private readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

		public ApiTests()
		{
			// Binding port 0 lets the system choose a free port, and the listener is stopped so
			// the server can bind that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_server = new GraphServer(port, AppId);
			_server.Start();

			Api.AppId = AppId;
			Api.GraphRootUrl = _server.BaseUrl;
			Api.PostPhotoUri = new Uri(_server.BaseUrl + "/me/photos");
			Api.PostMessageUri = new Uri(_server.BaseUrl + "/me/feed");
			Api.LoadFriendsUri = new Uri(_server.BaseUrl + "/me/friends");
			Api.AmazonS3BucketUri = new Uri(_server.BaseUrl + "/s3/example-bucket");
			Api.LoginRedirectUrl = _server.BaseUrl + "/connect/login_success.html";
			// Clears the test thread's context, so code that captures the current context finds
			// none.
			SynchronizationContext.SetSynchronizationContext(null);
		}

		public void Dispose()
		{
			_server.Stop();
		}

		[Fact]
		public void LoginEndsAtAnAddressCarryingTheToken()
		{
			Uri final = FollowLogin();

			Assert.Equal("/connect/login_success.html", final.AbsolutePath);
			Assert.StartsWith("#access_token=", final.Fragment);
			Assert.Equal(HttpStatusCode.OK, _http.GetAsync(final).Result.StatusCode);

			// A different app id must end at an address carrying error_reason instead of a token.
			Api.AppId = "another-app";
			Assert.Contains("error_reason", FollowLogin().ToString());
		}

		[Fact]
		public void PhotoUploadStoresPictureAndMessage()
		{
			string token = Token();
			byte[] jpeg = Jpeg();

			var item = Run(done => Api.QueueFileUpload(Api.PostPhotoUri, token, "image/jpeg", jpeg, done, "message", "My painting"));

			Assert.Null(item.Error);
			string id = Json(item.Result).GetProperty("id").GetString();
			var photo = Json(_http.GetStringAsync(_server.BaseUrl + "/" + id + "?access_token=" + token).Result);
			Assert.Equal("My painting", photo.GetProperty("name").GetString());
			Assert.Equal(jpeg, _http.GetByteArrayAsync(photo.GetProperty("source").GetString()).Result);
		}

		[Fact]
		public void AmazonS3UploadStoresFileUnderKey()
		{
			byte[] jpeg = Jpeg();
			string link = Api.AmazonS3BucketUri + "/pic.jpg";

			var item = Run(done => Api.QueueFileUploadAmazonS3(Api.AmazonS3BucketUri, "image/jpeg", jpeg, link, done,
				"acl", "public-read", "success_action_status", "201", "key", "pic.jpg"));

			Assert.Null(item.Error);
			// The link given as user data must come back as the same string object.
			Assert.Same(link, item.UserData);
			Assert.Equal(jpeg, _http.GetByteArrayAsync(link).Result);
		}

		[Fact]
		public void GraphErrorBecomesFacebookException()
		{
			var item = Run(done => Api.QueueFileUpload(Api.PostPhotoUri, "never-issued", "image/jpeg", Jpeg(), done, "message", "x"));

			var error = Assert.IsType<FacebookException>(item.Error);
			Assert.Equal("OAuthException", error.ErrorType);
			Assert.Equal("Invalid OAuth access token.", error.Message);
		}

		[Fact]
		public void QueuedRequestsReachServerInTurn()
		{
			string token = Token();
			var order = new List<string>();
			var done = new CountdownEvent(3);
			// The lock guards the list because completion callbacks may run on other threads.
			WebWorkItem.CompletedHandler record = item => { lock (order) { order.Add(item.Result); } done.Signal(); };

			Api.QueuePostData(Api.PostMessageUri, token, record, "message", "first & second");
			Api.QueueGetData(Api.LoadFriendsUri, token, record);
			Api.QueuePostData(Api.PostMessageUri, token, record, "message", "third");
			Assert.True(done.Wait(10000));

			string firstId = Json(order[0]).GetProperty("id").GetString();
			Assert.Equal(0, Json(order[1]).GetProperty("data").GetArrayLength());
			// The third post's id is one more than the first's, and the friends list in between is
			// empty, so the three requests were handled in the order they were queued.
			Assert.Equal(int.Parse(firstId) + 1, int.Parse(Json(order[2]).GetProperty("id").GetString()));

			var info = Run(complete => Api.QueueGetObjectInfo(token, firstId, complete));
			// The & inside the message must reach the server as part of the stored text.
			Assert.Equal("first & second", Json(info.Result).GetProperty("message").GetString());
		}

		private static WebWorkItem Run(Func<WebWorkItem.CompletedHandler, WebWorkItem> queue)
		{
			var done = new ManualResetEventSlim();
			WebWorkItem result = null;
			// Blocks until the completion callback hands over the work item; if no callback comes
			// within ten seconds, the test fails.
			queue(item => { result = item; done.Set(); });
			Assert.True(done.Wait(10000));
			return result;
		}

		private Uri FollowLogin()
		{
			Uri address = Api.LoginUri;
			// Keeps following Location headers and returns the address of the first response that
			// has none.
			for (var response = _http.GetAsync(address).Result; response.Headers.Location != null; response = _http.GetAsync(address).Result)
			{
				address = response.Headers.Location;
			}
			return address;
		}

		private string Token()
		{
			string fragment = FollowLogin().Fragment;
			// The token lies between "#access_token=" and the first '&', so the fragment must
			// contain an '&' after it.
			return fragment.Substring("#access_token=".Length, fragment.IndexOf('&') - "#access_token=".Length);
		}

		private static byte[] Jpeg()
		{
			// A fixed seed gives the same 300 bytes on every run; the first two bytes are set to
			// the JPEG start-of-image marker.
			var bytes = new byte[300];
			new Random(7).NextBytes(bytes);
			bytes[0] = 0xFF;
			bytes[1] = 0xD8;
			return bytes;
		}

		private static System.Text.Json.JsonElement Json(string text)
		{
			return System.Text.Json.JsonDocument.Parse(text).RootElement;
		}
	}
}
