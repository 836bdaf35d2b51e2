/*
 * Data contract that reads only the "id" string from a JSON object.
 */
using System.Runtime.Serialization;

namespace Facebook.Objects
{
    [DataContract]
    public class IdInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
