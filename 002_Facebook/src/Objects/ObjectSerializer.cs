using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Facebook.Objects
{
    /// <summary>
    /// Makes serialization of objects from json data easier
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// Deserialized a json object into an object object
        /// </summary>
        /// <typeparam name="T">Must be a data contract, make sure the deserialized objects are decorated with DataContract and DataMember (from System.Runtime.Serialization).</typeparam>
        /// <param name="data">json serialized object (String, check WebWorkItem's Result if you deserialize item results).</param>
        /// <returns>The object that was serialized</returns>
        public static T Deserialize<T>(string data) where T : class
        {
            // T needs DataContract and DataMember attributes, or members map to nothing.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

            // Encoding the string throws on null data, outside the try, so callers guard null
            // results first.
            var bytes = Encoding.UTF8.GetBytes(data);

            // Any parse failure returns null instead of throwing, so callers must check for null.
            // A reply that is not an error object also returns null or empty fields.
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    return serializer.ReadObject(stream) as T;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
