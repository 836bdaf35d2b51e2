/*
 * Data contract for a picture object, with field names that differ from the JSON.
 */
using System.Runtime.Serialization;

namespace Facebook.Objects
{
    [DataContract]
    public class PictureInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The JSON "name" field lands in Caption.
        /// </summary>
        [DataMember(Name = "name")]
        public string Caption { get; set; }

        [DataMember(Name = "from")]
        public UserInfo User { get; set; }
        
        /// <summary>
        /// "picture" is the thumbnail URL and "source" is the full-size URL.
        /// </summary>
        [DataMember(Name="picture")]
        public string ThumbnailLink {get;set;}

        [DataMember(Name="source")]
        public string OriginalLink {get;set;}

        [DataMember(Name="link")]
        public string PageLink {get;set;}

        /// <summary>
        /// Width and Height are ints, so an absent field deserializes as 0.
        /// </summary>
        [DataMember(Name="width")]
        public int Width {get;set;}

        [DataMember(Name="height")]
        public int Height {get;set;}
    }
}
