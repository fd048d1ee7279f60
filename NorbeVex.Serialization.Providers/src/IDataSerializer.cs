namespace NorbeVex.Serialization.Providers
{

    /// <summary>
    /// Serializer interface
    /// </summary>
    public interface IDataSerializer
    {
        string SerializeToString<T>(T obj);

        T DeserializeFromString<T>(string serializedContent);

        /// <summary>
        /// Serializes to and from a byte array.
        /// </summary>
        byte[] SerializetoStream<T>(T obj);

        T DeserializefromStream<T>(byte[] stream);
    }
}
