/*
 * One queued request for Api. The caller sets the inputs, and Api fills Result and Error before
 * calling Completed.
 */
using System;

namespace Facebook
{
    public class WebWorkItem
    {
        public TaskType TaskType;

        public byte[] PostData;

        public string MimeFileType;
        public Uri Uri;

        public string AccessToken;

        public string[] Parameters;

        public string Result;
        public Exception Error;

        /// <summary>
        /// Api never reads UserData.
        /// </summary>
        public object UserData;

        public delegate void CompletedHandler(WebWorkItem item);
        public CompletedHandler Completed;
    }

    /// <summary>
    /// Selects how Api sends the item: a multipart upload, an S3 multipart upload, a query-string
    /// GET or a form POST.
    /// </summary>
    public enum TaskType
    {
        FileUpload,
        FileUploadAmazonS3,
        Get,
        Post
    }
}
