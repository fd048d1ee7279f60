namespace NorbeVex.Serialization.Providers
{
    using Newtonsoft.Json;

    /// <summary>
    /// Summary description for JSONSerializerProvider
    /// </summary>
    public partial class JSONSerializerProvider : IDataSerializer
    {
        /// <summary>
        /// Serializes to string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The OBJ.</param>
        /// <returns></returns>
        public string SerializeToString<T>(T obj)
        {
            // Uses Json.NET default settings, so output holds no type names and reading it back
            // needs the target type.
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Deserializes from string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedContent">Content of the serialized.</param>
        /// <returns></returns>
        public T DeserializeFromString<T>(string serializedContent)
        {
            // Json.NET default settings apply; the text must parse as T or Json.NET throws.
            return JsonConvert.DeserializeObject<T>(serializedContent);
        }

        /// <summary>
        /// Deserializes from string with type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public object DeserializeFromStringWithType(string typeName, string content)
        {
            // Null or empty content returns null directly instead of passing it to Json.NET.
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            // typeName is resolved to a type and the content is read as that type; when it cannot be
            // resolved, Json.NET returns a JObject, JArray or primitive value shaped by the content alone.
            System.Type targetType = string.IsNullOrEmpty(typeName) ? null : System.Type.GetType(typeName);
            return JsonConvert.DeserializeObject(content, targetType);
        }
    }
}
