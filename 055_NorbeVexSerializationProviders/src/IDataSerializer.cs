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
        /// Byte-array members are declared here but not implemented in the shown class part.
        /// </summary>
        byte[] SerializetoStream<T>(T obj);

        T DeserializefromStream<T>(byte[] stream);
    }
}
