/*
 * Exception that Api attaches to a work item's Error. ErrorType is the category, such as "Server",
 * "Security" or the type from a JSON error body.
 */
using System;

namespace Facebook
{
    public class FacebookException : Exception
    {
        public string ErrorType { get; set; }

        public FacebookException()
            : base() { }

        public FacebookException(string errorType, string message)
            : base(message)
        {
            ErrorType = errorType;
        }

        public FacebookException(string errorType, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorType = errorType;
        }

        /// <summary>
        /// Prefixes the category, giving for example "Server: " followed by the base exception
        /// text.
        /// </summary>
        public override string ToString()
        {
            return ErrorType + ": " + base.ToString();
        }
    }
}
