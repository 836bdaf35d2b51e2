// Example of the Facebook library: logs in through Api.LoginUri (or takes a token), reads me, posts a message to the
// feed, loads the friends and cancels a queued request, printing each answer. Arguments: the server (such as
// http://127.0.0.1:8085, the stand-in in stubs/FacebookServer), the app id, the message, optionally "--token <token>".
using System;
using System.Net.Http;
using System.Threading;
using Facebook;
using Facebook.Objects;

namespace FacebookExample
{
	public static class Program
	{
		private static readonly CountdownEvent _answers = new CountdownEvent(4);

		public static void Main(string[] args)
		{
			if (args.Length != 3 && !(args.Length == 5 && args[3] == "--token"))
			{
				Console.Error.WriteLine("usage: FacebookExample <server> <app id> <message> [--token <token>]");
				Environment.Exit(2);
			}

			string server = args[0].TrimEnd('/');
			Api.AppId = args[1];
			Api.GraphRootUrl = server;
			Api.PostPhotoUri = new Uri(server + "/me/photos", UriKind.Absolute);
			Api.PostMessageUri = new Uri(server + "/me/feed", UriKind.Absolute);
			Api.LoadFriendsUri = new Uri(server + "/me/friends", UriKind.Absolute);
			Api.AmazonS3BucketUri = new Uri(server + "/s3/example-bucket", UriKind.Absolute);
			Api.LoginRedirectUrl = server + "/connect/login_success.html";

			string token = args.Length == 5 ? args[4] : Login();
			Console.WriteLine("token: " + token);

			Api.QueueGetObjectInfo(token, "me", item =>
			{
				if (!Failed("me", item))
				{
					var user = ObjectSerializer.Deserialize<UserInfo>(item.Result);
					Console.WriteLine("me: {0} {1}", user.Id, user.Name);
				}

				// Queued while this answer is handled, so they wait in turn and the last is cancelled before it starts.
				Api.QueuePostData(Api.PostMessageUri, token, PostCompleted, "message", args[2]);
				Api.QueueGetData(Api.LoadFriendsUri, token, FriendsCompleted);
				Api.Cancel(Api.QueueGetObjectInfo(token, "me", CancelCompleted));
				_answers.Signal();
			});

			if (!_answers.Wait(TimeSpan.FromSeconds(10)))
			{
				Console.WriteLine("no answer in 10 s");
				Environment.Exit(1);
			}
		}

		/// <summary>
		/// Follows the login page's redirects as the phone's browser would and reads the token from the final address.
		/// </summary>
		private static string Login()
		{
			using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
			{
				Uri address = Api.LoginUri;
				for (var response = http.GetAsync(address).Result; response.Headers.Location != null; response = http.GetAsync(address).Result)
				{
					address = new Uri(address, response.Headers.Location);
				}

				foreach (string pair in address.Fragment.TrimStart('#').Split('&'))
				{
					if (pair.StartsWith(Constants.AccessToken + "="))
					{
						return pair.Substring(Constants.AccessToken.Length + 1);
					}
				}

				Console.WriteLine("login: no token, ended at " + address);
				Environment.Exit(1);
				return null;
			}
		}

		private static void PostCompleted(WebWorkItem item)
		{
			if (!Failed("feed", item))
			{
				Console.WriteLine("feed: posted " + ObjectSerializer.Deserialize<IdInfo>(item.Result).Id);
			}
			_answers.Signal();
		}

		private static void FriendsCompleted(WebWorkItem item)
		{
			if (!Failed("friends", item))
			{
				UserInfo[] users = ObjectSerializer.Deserialize<FriendsInfo>(item.Result).Users;
				Console.WriteLine("friends: " + users.Length);
				foreach (UserInfo user in users)
				{
					Console.WriteLine("  {0} {1}", user.Id, user.Name);
				}
			}
			_answers.Signal();
		}

		private static void CancelCompleted(WebWorkItem item)
		{
			if (!Failed("cancelled", item))
			{
				Console.WriteLine("cancelled: no error, result " + (item.Result ?? "null"));
			}
			_answers.Signal();
		}

		/// <summary>
		/// Prints the error of a failed request: the Graph error's type and message, or what went wrong on the way.
		/// </summary>
		private static bool Failed(string what, WebWorkItem item)
		{
			if (item.Error == null)
			{
				return false;
			}

			var graphError = item.Error as FacebookException;
			Console.WriteLine("{0}: error {1}: {2}", what, graphError != null ? graphError.ErrorType : item.Error.GetBaseException().GetType().Name,
				graphError != null ? graphError.Message : item.Error.GetBaseException().Message);
			return true;
		}
	}
}
