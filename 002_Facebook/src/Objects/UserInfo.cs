/*
 * Data contracts for a user object and its nested hometown. The serializer reads the listed JSON
 * fields and skips any others.
 */
using System.Runtime.Serialization;

namespace Facebook.Objects
{
    [DataContract]
    public class UserInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
        
        [DataMember(Name="picture")]
        public string PictureLink {get;set;}

        [DataMember(Name="gender")]
        public string Gender {get;set;}

        [DataMember(Name = "link")]
        public string Link { get; set; }

        /// <summary>
        /// "hometown" is a JSON object, and only its name is read.
        /// </summary>
        [DataMember(Name = "hometown")]
        public HomeTown HomeTown { get; set; }
    }

    [DataContract]
    public class HomeTown
    {
        [DataMember(Name="name")]
        public string Name { get; set; }
    }
}
