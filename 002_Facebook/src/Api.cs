using System;
using System.IO;
using System.Net;
using System.Text;
using Facebook.Objects;

namespace Facebook
{
    public class Api
    {
        #region Constant Static Variables

        private const string Boundary = "ghiExampleDFD@QQ";
        private const string PostContentType = "multipart/form-data; boundary=" + Boundary;

        #endregion Constant Static Variables

        #region Public Static Variables

        public static string AppId = null;
        public static Uri PostPhotoUri = new Uri("https://graph.facebook.com/me/photos", UriKind.Absolute);
        public static Uri PostMessageUri = new Uri("https://graph.facebook.com/me/feed", UriKind.Absolute);
        public static Uri LoadFriendsUri = new Uri("https://graph.facebook.com/me/friends", UriKind.Absolute);
        public static string GraphRootUrl = "https://graph.facebook.com";
        public static Uri AmazonS3BucketUri = new Uri("http://s3.amazonaws.com/example-bucket", UriKind.Absolute);
        public static string LoginRedirectUrl = "http://www.facebook.com/connect/login_success.html";

        #endregion Public Static Variables

        #region Private Static Variables

        private static readonly WebClient _webClient = new WebClient();
        private static readonly System.Collections.Generic.List<WebWorkItem> _queue = new System.Collections.Generic.List<WebWorkItem>();
        private static bool _isProcessingRequest = false;
        private static WebWorkItem _currentItem = null;

        #endregion Private Static Variables

        /// <summary>
        /// returns a Uri you can use to open an authentication web page to login new Facebook users
        /// </summary>
        /// <returns>Uri with proper login url</returns>
        public static Uri LoginUri
        {
            get
            {
                if(string.IsNullOrEmpty(AppId))
                {
                    throw new ArgumentException("Missing AppId, please set Facebook.Api.AppId before logging in to Facebook (public calls don't need app id)");
                }

                return new Uri(string.Format("{0}/oauth/authorize?client_id={1}&redirect_uri={2}&type=user_agent&display=touch&scope=publish_stream,user_photos", GraphRootUrl, AppId, LoginRedirectUrl), UriKind.Absolute);
            }
        }
        #region Constructors

        static Api()
        {
            _webClient.UploadStringCompleted += _webClient_UploadStringCompleted;
            _webClient.DownloadStringCompleted += _webClient_DownloadStringCompleted;
        }

        private static void ProcessErrorResponse(WebWorkItem item)
        {
            if(item.Error != null || string.IsNullOrEmpty(item.Result))
            {
                return;
            }

            var errorInfo = ObjectSerializer.Deserialize<ErrorInfo>(item.Result);

            if(errorInfo == null)
            {
                return;
            }

            var error = errorInfo.Error;

            if(error == null)
            {
                return;
            }

            item.Error = new FacebookException(error.Type, error.Message);
        }

        #endregion Constructors

        #region Event Handlers

        private static void _webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            var item = (WebWorkItem)e.UserState;

            if(item.Completed != null)
            {
                try
                {
                    item.Result = e.Result;
                    item.Error = e.Error;
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                }

                ProcessErrorResponse(item);
                item.Completed(item);
            }

            lock(_queue)
            {
                _isProcessingRequest = false;
                ProcessRequestIfPossible();
            }
        }

        private static void _webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            var item = (WebWorkItem)e.UserState;

            if(item.Completed != null)
            {
                try
                {
                    item.Result = e.Result;
                    item.Error = e.Error;
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                }

                ProcessErrorResponse(item);
                item.Completed(item);
            }

            lock(_queue)
            {
                _isProcessingRequest = false;
                ProcessRequestIfPossible();
            }
        }

        #endregion Event Handlers

        #region Public Static Methods

        /// <summary>
        /// Queues a file upload to the work item (works with mp4, mov, png and jpg file types, expand content type supported to work with more mime types).
        /// Notice: It is not guaranteed that the request have started when the function returns.
        /// </summary>
        /// <param name="uri">target uri</param>
        /// <param name="mimeFileType">the mime type for the file; ie 'image/jpeg', 'movie/mp4'</param>
        /// <param name="data">byte array with data to post</param>
        /// <param name="completed">method to call when the work item is completed</param>
        /// <param name="parameters">method parameters</param>
        /// <returns>The work item added to the queue, using this you can track the progress of a task.</returns>
        public static WebWorkItem QueueFileUpload(Uri uri, string accessToken, string mimeFileType, byte[] data, WebWorkItem.CompletedHandler completed, params string[] parameters)
        {
            WebWorkItem item = new WebWorkItem
            {
                TaskType = TaskType.FileUpload,
                Uri = uri,
                PostData = data,
                MimeFileType = mimeFileType,
                AccessToken = accessToken,
                Parameters = parameters,
                Completed = completed
            };

            Add(item);
            return item;
        }

        /// <summary>
        /// Queues a file upload to Amazon s3 bucket
        /// </summary>
        /// <param name="uri">Full uri including Amazon S3 bucket name and everything.</param>
        /// <param name="mimeFileType">The mime type of the posted file.</param>
        /// <param name="data">The data for the file.</param>
        /// <param name="userData">Some custom user data, will be present in the "WebWorkItem" provided in callback method.</param>
        /// <param name="completed">The completed delegate, can be null, gets a WebWorkItem as parameter and the WebWorkItem contains the response from the POST.</param>
        /// <param name="parameters">Amazon S3 requires POST data for the S3 policy etc. Use constants when possible.</param>
        /// <returns></returns>
        public static WebWorkItem QueueFileUploadAmazonS3(Uri uri, string mimeFileType, byte[] data, object userData, WebWorkItem.CompletedHandler completed, params string[] parameters)
        {
            WebWorkItem item = new WebWorkItem
            {
                TaskType = TaskType.FileUploadAmazonS3,
                Uri = uri,
                PostData = data,
                MimeFileType = mimeFileType,
                AccessToken = null,
                Parameters = parameters,
                Completed = completed,
                UserData = userData
            };

            Add(item);
            return item;
        }

        /// <summary>
        /// Queues a request to load information about an object (note! be sure to check what information you can load with the current access token and app key settings).
        /// Notice: It is not guaranteed that the request have started when the function returns.
        /// </summary>
        /// <param name="accessToken">access token for the request</param>
        /// <param name="objectId">id of the object</param>
        /// <param name="completed">method that gets called when the request is completed. Called also when there was an error. Second parameter specifies the result string (not serialized).</param>
        /// <param name="parameters">additional parameters to send to the server</param>
        /// <returns></returns>
        public static WebWorkItem QueueGetObjectInfo(string accessToken, string objectId, WebWorkItem.CompletedHandler completed, params string[] parameters)
        {
            WebWorkItem item = new WebWorkItem
            {
                TaskType = TaskType.Get,
                Uri = new Uri(string.Format("{0}/{1}", GraphRootUrl, objectId)),
                AccessToken = accessToken,
                Parameters = parameters,
                Completed = completed
            };

            Add(item);
            return item;
        }

        /// <summary>
        /// Queues a post request
        /// Notice: It is not guaranteed that the request have started when the function returns.
        /// </summary>
        /// <param name="uri">The target uri</param>
        /// <param name="accessToken">The access token for the request</param>
        /// <param name="completed">The completed delegate, can be null, gets a WebWorkItem as parameter and the WebWorkItem contains the response from the POST.</param>
        /// <param name="parameters">Additional parameters, example new string[] { "message", "hello world" }</param>
        /// <returns>The work item added to the queue, using this you can track the progress of a task.</returns>
        public static WebWorkItem QueuePostData(Uri uri, string accessToken, WebWorkItem.CompletedHandler completed, params string[] parameters)
        {
            WebWorkItem item = new WebWorkItem
            {
                TaskType = TaskType.Post,
                Uri = uri,
                AccessToken = accessToken,
                Parameters = parameters,
                Completed = completed
            };

            Add(item);
            return item;
        }

        /// <summary>
        /// Queues a get request
        /// Notice: It is not guaranteed that the request have started when the function returns.
        /// </summary>
        /// <param name="uri">The target uri</param>
        /// <param name="accessToken">The access token for the request (optional)</param>
        /// <param name="completed">The completed delegate, can be null, gets a WebWorkItem as parameter and the WebWorkItem contains the response from the POST.</param>
        /// <param name="parameters">Additional parameters, example new string[] { "message", "hello world" }</param>
        /// <returns>The work item added to the queue, using this you can track the progress of a task.</returns>
        public static WebWorkItem QueueGetData(Uri uri, string accessToken, WebWorkItem.CompletedHandler completed, params string[] parameters)
        {
            WebWorkItem item = new WebWorkItem
            {
                TaskType = TaskType.Get,
                Uri = uri,
                AccessToken = accessToken,
                Parameters = parameters,
                Completed = completed
            };

            Add(item);
            return item;
        }

        public static void Cancel(WebWorkItem item)
        {
            lock(_queue)
            {
                for(int i = 0; i < _queue.Count; i++)
                {
                    WebWorkItem current = _queue[i];

                    if(current == item)
                    {
                        _queue.RemoveAt(i);

                        if(item.Completed != null)
                        {
                            current.Result = null;
                            ProcessErrorResponse(item);
                            item.Completed(item);
                        }

                        return;
                    }
                }

                if(item == _currentItem)
                {
                    _webClient.CancelAsync();
                }
            }
        }

        #endregion Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Process request (if possible)
        /// </summary>
        private static void ProcessRequestIfPossible()
        {
            #region Check if we are already processing...

            if(_isProcessingRequest)
            {
                return;
            }

            #endregion Check if we are already processing...

            #region Test if we have to do something

            if(_queue.Count == 0)
            {
                _isProcessingRequest = false;
                return;
            }

            #endregion Test if we have to do something

            #region Set current to the first in line (removes it from the queue)

            // Signal we are processing a request
            _isProcessingRequest = true;

            // Get work item and remove it from the queue
            WebWorkItem current = _queue[0];
            _queue.RemoveAt(0);
            _currentItem = current;

            HttpWebRequest webRequest;

            switch(current.TaskType)
            {
                case TaskType.FileUpload:
                    webRequest = (HttpWebRequest)WebRequest.Create(current.Uri);
                    webRequest.Method = "POST";
                    webRequest.ContentType = PostContentType;
                    webRequest.AllowReadStreamBuffering = true;

                    // execute request
                    webRequest.BeginGetRequestStream(BeginRequest, new HttpWebRequestData() { Request = webRequest, Item = current });
                    break;

                case TaskType.FileUploadAmazonS3:
                    webRequest = (HttpWebRequest)WebRequest.Create(current.Uri);
                    webRequest.Method = "POST";
                    webRequest.ContentType = PostContentType;
                    webRequest.AllowReadStreamBuffering = true;

                    // execute request
                    webRequest.BeginGetRequestStream(BeginRequestAmazonS3, new HttpWebRequestData() { Request = webRequest, Item = current });
                    break;

                case TaskType.Get:
                    _webClient.DownloadStringAsync(new Uri(string.Format("{0}?{1}", current.Uri.OriginalString, GetUrlEncodedData(current.AccessToken, current.Parameters))), current);
                    break;

                case TaskType.Post:
                    _webClient.UploadStringAsync(current.Uri, "POST", GetUrlEncodedData(current.AccessToken, current.Parameters), current);
                    break;

                default:
                    throw new ArgumentException("Unknown task type: " + current.TaskType);
            }

            #endregion Set current to the first in line (removes it from the queue)
        }

        /// <summary>
        /// Add a work item to the queue (runs the process immediately, if possible)
        /// </summary>
        /// <param name="item">work item to queue</param>
        private static void Add(WebWorkItem item)
        {
            lock(_queue)
            {
                _queue.Add(item);
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Called when a upload is initiated
        /// </summary>
        /// <param name="ar">The active result.</param>
        private static void BeginRequest(IAsyncResult ar)
        {
            HttpWebRequestData requestdata = (HttpWebRequestData)ar.AsyncState;
            WebWorkItem item = requestdata.Item;

            // create the post data
            byte[] postdata = CreatePostData(item.PostData, item.MimeFileType, item.AccessToken, item.Parameters);

            // end the stream request operation and add post data to request
            try
            {
                using(Stream postStream = requestdata.Request.EndGetRequestStream(ar))
                {
                    postStream.Write(postdata, 0, postdata.Length);
                    postStream.Close();
                }
            }
            catch(WebException ex)
            {
                CompleteFailedRequest(item, ex);
                return;
            }

            // start the web request
            requestdata.Request.BeginGetResponse(BeginResponse, requestdata);
        }

        /// <summary>
        /// Called when an upload to Amazon S3 is initiated
        /// </summary>
        /// <param name="ar">The active result.</param>
        private static void BeginRequestAmazonS3(IAsyncResult ar)
        {
            HttpWebRequestData requestdata = (HttpWebRequestData)ar.AsyncState;
            WebWorkItem item = requestdata.Item;

            // create the post data
            byte[] postdata = CreateAmazonS3PostData(item.PostData, item.MimeFileType, item.AccessToken, item.Parameters);

            // end the stream request operation and add post data to request
            try
            {
                using(Stream postStream = requestdata.Request.EndGetRequestStream(ar))
                {
                    postStream.Write(postdata, 0, postdata.Length);
                    postStream.Close();
                }
            }
            catch(WebException ex)
            {
                CompleteFailedRequest(item, ex);
                return;
            }

            // start the web request
            requestdata.Request.BeginGetResponse(BeginResponse, requestdata);
        }

        /// <summary>
        /// Called when the request stream of an upload could not be obtained: the item completes with the error and the
        /// next request starts.
        /// </summary>
        /// <param name="item">The failed work item.</param>
        /// <param name="ex">The exception of the request stream.</param>
        private static void CompleteFailedRequest(WebWorkItem item, WebException ex)
        {
            if(item.Completed != null)
            {
                item.Error = new FacebookException("Server", "An unknown exception occured. Look at innerexception for details", ex);
                item.Completed(item);
            }

            lock(_queue)
            {
                _isProcessingRequest = false;
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Called when the response from facebook is completed.
        /// </summary>
        /// <param name="ar">The active result.</param>
        private static void BeginResponse(IAsyncResult ar)
        {
            HttpWebRequestData requestdata = (HttpWebRequestData)ar.AsyncState;

            string result = null;
            Exception error = null;

            try
            {
                using(WebResponse response = requestdata.Request.EndGetResponse(ar))
                {
                    using(Stream reader = response.GetResponseStream())
                    {
                        byte[] data = new byte[reader.Length];
                        reader.Read(data, 0, (int)reader.Length);

                        result = Encoding.UTF8.GetString(data, 0, data.Length);

                        reader.Close();
                    }

                    response.Close();
                }
            }
            catch(WebException ex)
            {
                error = new FacebookException("Server", "An unknown exception occured. Look at innerexception for details", ex);
            }
            catch(System.Security.SecurityException ex)
            {
                error = new FacebookException("Security", "An exception occured while downloading data. Look at innerexception for details", ex);
            }

            WebWorkItem item = requestdata.Item;

            if(item.Completed != null)
            {
                item.Result = result;
                item.Error = error;
                ProcessErrorResponse(item);
                item.Completed(item);
            }

            lock(_queue)
            {
                _isProcessingRequest = false;
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Gets URL encoded data for parameters
        /// </summary>
        /// <param name="accessToken">access token (can be null)</param>
        /// <param name="parameters">parameters for the post function (must be in pairs, like 'new string[] { "message", "my message" }</param>
        /// <returns>Returns a URL encoded string for parameters</returns>
        private static string GetUrlEncodedData(string accessToken, params string[] parameters)
        {
            StringBuilder sb = new StringBuilder();

            if(!string.IsNullOrEmpty(accessToken))
            {
                sb.Append(Constants.AccessToken);
                sb.Append("=");
                sb.Append(accessToken);
                sb.Append("&");
            }

            if(parameters != null)
            {
                for(int c = parameters.Length, i = 0; i < c - 1; i = i + 2)
                {
                    sb.Append(HttpUtility.UrlEncode(parameters[i + 0]));
                    sb.Append("=");
                    sb.Append(HttpUtility.UrlEncode(parameters[i + 1]));
                    sb.Append("&");
                }
            }

            if(sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// Creates post data for a single photo upload
        /// </summary>
        /// <param name="data">photo data</param>
        /// <param name="mimeType">photo type (image/jpeg or image/png)</param>
        /// <param name="accessToken">access token</param>
        /// <param name="parameters">additional parameters, must be in pairs, ie new string[] { "parameterName", "parameterValue", "caption", "my super photo"</param>
        /// <returns>Returns a byte array, that is the formatted post data acceptable by the facebook api</returns>
        private static byte[] CreatePostData(byte[] data, string mimeType, string accessToken, params string[] parameters)
        {
            // create message
            StringBuilder messageBuilder = new StringBuilder();

            // create first boundary
            messageBuilder.Append("--").Append(Boundary).Append("\r\n");

            // access token
            messageBuilder.Append("Content-Disposition: form-data; name=\"").Append(Constants.AccessToken).Append("\"");
            messageBuilder.Append("\r\n");
            messageBuilder.Append("\r\n");
            messageBuilder.Append(accessToken);
            messageBuilder.Append("\r\n");

            // access all additional parameters
            if(parameters != null)
            {
                for(int c = parameters.Length, i = 0; i < c - 1; i = i + 2)
                {
                    // create  boundary
                    messageBuilder.Append("--").Append(Boundary).Append("\r\n");

                    // parameter header
                    messageBuilder.Append("Content-Disposition: form-data; name=\"").Append(parameters[i + 0]).Append("\"");
                    messageBuilder.Append("\r\n");
                    messageBuilder.Append("\r\n");

                    // the value of the parameter
                    messageBuilder.Append(parameters[i + 1]);
                    messageBuilder.Append("\r\n");
                }
            }

            // Photo mimeType
            messageBuilder.Append("--").Append(Boundary).Append("\r\n");
            messageBuilder.Append("Content-Disposition: form-data; filename=\"dummyFileName.dat\"").Append("\r\n");
            messageBuilder.Append("Content-Type: ").Append(mimeType).Append("\r\n").Append("\r\n");

            // final boundary
            byte[] lastBoundary = Encoding.UTF8.GetBytes("\r\n" + "--" + Boundary + "--" + "\r\n");

            // header (added to memorystream with header and post data)
            byte[] header = Encoding.UTF8.GetBytes(messageBuilder.ToString());

            // create stream
            using(MemoryStream postData = new MemoryStream(header.Length + data.Length + lastBoundary.Length))
            {
                postData.Write(header, 0, header.Length);
                postData.Write(data, 0, data.Length);
                postData.Write(lastBoundary, 0, lastBoundary.Length);

                return postData.GetBuffer();
            }
        }

        /// <summary>
        /// Creates post data for a single file upload to Amazon S3
        /// </summary>
        /// <param name="data">file data</param>
        /// <param name="mimeType">file type (image/jpeg or image/png)</param>
        /// <param name="accessToken">access token (not used)</param>
        /// <param name="parameters">additional parameters, must be in pairs, ie new string[] { "parameterName", "parameterValue", "key", "my file"</param>
        /// <returns>Returns a byte array, that is the formatted multipart post data</returns>
        private static byte[] CreateAmazonS3PostData(byte[] data, string mimeType, string accessToken, params string[] parameters)
        {
            // create message
            StringBuilder messageBuilder = new StringBuilder();

            // access all additional parameters
            if(parameters != null)
            {
                for(int c = parameters.Length, i = 0; i < c - 1; i = i + 2)
                {
                    // create  boundary
                    messageBuilder.Append("--").Append(Boundary).Append("\r\n");

                    // parameter header
                    messageBuilder.Append("Content-Disposition: form-data; name=\"").Append(parameters[i + 0]).Append("\"");
                    messageBuilder.Append("\r\n");
                    messageBuilder.Append("\r\n");

                    // the value of the parameter
                    messageBuilder.Append(parameters[i + 1]);
                    messageBuilder.Append("\r\n");
                }
            }

            // Photo mimeType
            messageBuilder.Append("--").Append(Boundary).Append("\r\n");
            messageBuilder.Append("Content-Disposition: form-data; name=\"file\"; filename=\"test.jpg\"").Append("\r\n");
            messageBuilder.Append("Content-Type: ").Append(mimeType).Append("\r\n").Append("\r\n");

            // final boundary
            StringBuilder lastBoundaryBuilder = new StringBuilder();
            lastBoundaryBuilder.Append("\r\n").Append("--").Append(Boundary).Append("\r\n");
            lastBoundaryBuilder.Append("Content-Disposition: form-data; name=\"Upload\"").Append("\r\n").Append("\r\n").Append("Submit Query").Append("\r\n");
            lastBoundaryBuilder.Append("--").Append(Boundary);

            byte[] lastBoundary = Encoding.UTF8.GetBytes(lastBoundaryBuilder.ToString());

            // header (added to memorystream with header and post data)
            byte[] header = Encoding.UTF8.GetBytes(messageBuilder.ToString());

            // create stream
            using(MemoryStream postData = new MemoryStream(header.Length + data.Length + lastBoundary.Length))
            {
                postData.Write(header, 0, header.Length);
                postData.Write(data, 0, data.Length);
                postData.Write(lastBoundary, 0, lastBoundary.Length);

                return postData.GetBuffer();
            }
        }

        #endregion Private Static Methods
    }
}
