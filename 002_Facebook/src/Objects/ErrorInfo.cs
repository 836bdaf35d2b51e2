/*
 * Data contracts for a JSON error body shaped like {"error": {"type", "message"}}, which Api turns
 * into a FacebookException.
 */
using System.Runtime.Serialization;

namespace Facebook.Objects
{
    [DataContract]
    public class ErrorInfo
    {
        [DataMember(Name = "error")]
        public ErrorTypeAndMessage Error { get; set; }
    }

    [DataContract]
    public class ErrorTypeAndMessage
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
