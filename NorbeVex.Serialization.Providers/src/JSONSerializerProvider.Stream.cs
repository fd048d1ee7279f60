namespace NorbeVex.Serialization.Providers
{
    using System.Text;
    using Newtonsoft.Json;

    /// <summary>
    /// Byte-array part of the JSON serializer provider.
    /// </summary>
    public partial class JSONSerializerProvider
    {
        /// <summary>
        /// Serializes to a UTF-8 JSON byte array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The OBJ.</param>
        /// <returns></returns>
        public byte[] SerializetoStream<T>(T obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        /// Deserializes from a UTF-8 JSON byte array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream">The bytes.</param>
        /// <returns></returns>
        public T DeserializefromStream<T>(byte[] stream)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(stream));
        }
    }
}
