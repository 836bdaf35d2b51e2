/*
 * Data contract whose "data" JSON array deserializes into UserInfo entries.
 */
using System.Runtime.Serialization;

namespace Facebook.Objects
{
    [DataContract]
    public class FriendsInfo
    {
        [DataMember(Name = "data")]
        public UserInfo[] Users { get; set; }
    }
}
