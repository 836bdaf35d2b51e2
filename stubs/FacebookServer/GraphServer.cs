// Stand-in of the Facebook Graph API and the Amazon S3 bucket: issues tokens, stores photos, posts and bucket files, answers from what it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace FacebookServer
{
	public class GraphServer
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _appId;
		private readonly HashSet<string> _tokens = new HashSet<string>();
		private readonly Dictionary<string, Dictionary<string, string>> _objects = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, byte[]> _pictures = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, byte[]> _bucketFiles = new Dictionary<string, byte[]>();
		private int _nextId = 1000;

		public string BaseUrl { get; private set; }

		public GraphServer(int port, string appId)
		{
			_appId = appId;
			BaseUrl = "http://127.0.0.1:" + port;
			_listener.Prefixes.Add(BaseUrl + "/");
			// The one user every token stands for, answered as /me and under its id.
			_objects["me"] = _objects["100"] = new Dictionary<string, string> { { "id", "100" }, { "name", "Stand-in User" } };
		}

		public void Start()
		{
			_listener.Start();
			var thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				try
				{
					lock (_objects)
					{
						Handle(context.Request, context.Response);
					}
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath.TrimEnd('/');
			string[] segments = path.Trim('/').Split('/');
			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);

			if (request.HttpMethod == "GET" && path == "/oauth/authorize")
			{
				Authorize(request, response);
			}
			else if (request.HttpMethod == "GET" && path == "/connect/login_success.html")
			{
				Answer(response, 200, "text/html", Encoding.UTF8.GetBytes("<html><body>Success</body></html>"));
			}
			else if (segments[0] == "s3" && request.HttpMethod == "POST" && segments.Length == 2)
			{
				var form = Multipart.Parse(ReadBody(request), request.ContentType);
				string key = segments[1] + "/" + Multipart.Value(form, "key");
				// The file is stored without checking the policy or signature fields that S3
				// requires. The answer is always 201 with an XML body, which S3 gives only when
				// success_action_status is 201; by default S3 answers 204 with no body.
				_bucketFiles[key] = Multipart.File(form).Data;
				Answer(response, 201, "application/xml", Encoding.UTF8.GetBytes("<PostResponse><Location>" + BaseUrl + "/s3/" + key + "</Location><Key>" + key + "</Key></PostResponse>"));
			}
			else if (segments[0] == "s3" && request.HttpMethod == "GET" && _bucketFiles.ContainsKey(path.Substring(4)))
			{
				Answer(response, 200, "application/octet-stream", _bucketFiles[path.Substring(4)]);
			}
			else if (request.HttpMethod == "POST" && path == "/me/photos")
			{
				var form = Multipart.Parse(ReadBody(request), request.ContentType);
				if (CheckToken(response, Multipart.Value(form, "access_token")))
				{
					string id = Store("name", Multipart.Value(form, "message"));
					_pictures[id] = Multipart.File(form).Data;
					_objects[id]["source"] = BaseUrl + "/" + id + "/picture";
					AnswerJson(response, new Dictionary<string, string> { { "id", id } });
				}
			}
			else if (request.HttpMethod == "POST" && path == "/me/feed")
			{
				var form = ParseQuery(Encoding.UTF8.GetString(ReadBody(request)));
				if (CheckToken(response, Get(form, "access_token")))
				{
					AnswerJson(response, new Dictionary<string, string> { { "id", Store("message", Get(form, "message")) } });
				}
			}
			else if (request.HttpMethod == "GET" && segments.Length == 2 && segments[1] == "picture" && _pictures.ContainsKey(segments[0]))
			{
				Answer(response, 200, "image/jpeg", _pictures[segments[0]]);
			}
			else if (request.HttpMethod == "GET" && path == "/me/friends")
			{
				if (CheckToken(response, request.QueryString["access_token"]))
				{
					// Always an empty list, whatever friends the user has, and without Graph's
					// paging fields.
					AnswerJson(response, new Dictionary<string, object> { { "data", new object[0] } });
				}
			}
			else if (request.HttpMethod == "GET" && segments.Length == 1 && _objects.ContainsKey(segments[0]))
			{
				if (CheckToken(response, request.QueryString["access_token"]))
				{
					AnswerJson(response, _objects[segments[0]]);
				}
			}
			else
			{
				AnswerError(response, 404, "GraphMethodException", "Unsupported request: " + request.HttpMethod + " " + path);
			}
		}

		/// <summary>
		/// A token is granted at once to any matching client_id, with no login or consent step,
		/// unlike Graph. Tokens are never removed, so the expires_in of 3600 is not enforced here.
		/// </summary>
		private void Authorize(HttpListenerRequest request, HttpListenerResponse response)
		{
			string redirect = request.QueryString["redirect_uri"];
			if (request.QueryString["client_id"] == _appId)
			{
				string token = Guid.NewGuid().ToString("N");
				_tokens.Add(token);
				response.Redirect(redirect + "#access_token=" + token + "&expires_in=3600");
			}
			else
			{
				response.Redirect(redirect + "?error_reason=user_denied&error=access_denied&error_description=Unknown+client_id");
			}
		}

		private string Store(string field, string value)
		{
			string id = (_nextId++).ToString();
			_objects[id] = new Dictionary<string, string> { { "id", id }, { field, value } };
			return id;
		}

		/// <summary>
		/// A token this server never issued gets the Graph error object; the status stays 200, as clients
		/// that can't read the body of a failed request are served.
		/// </summary>
		private bool CheckToken(HttpListenerResponse response, string token)
		{
			if (token != null && _tokens.Contains(token))
			{
				return true;
			}

			AnswerError(response, 200, "OAuthException", "Invalid OAuth access token.");
			return false;
		}

		private static void AnswerError(HttpListenerResponse response, int status, string type, string message)
		{
			response.StatusCode = status;
			AnswerJson(response, new Dictionary<string, object> { { "error", new Dictionary<string, string> { { "type", type }, { "message", message } } } });
		}

		private static void AnswerJson(HttpListenerResponse response, object value)
		{
			Answer(response, response.StatusCode, "application/json", JsonSerializer.SerializeToUtf8Bytes(value));
		}

		private static void Answer(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		private static byte[] ReadBody(HttpListenerRequest request)
		{
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		private static Dictionary<string, string> ParseQuery(string text)
		{
			var values = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				values[WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals))] = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
			}
			return values;
		}

		private static string Get(Dictionary<string, string> values, string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : null;
		}
	}
}
