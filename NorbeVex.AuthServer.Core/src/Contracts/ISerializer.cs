/*
 * Declares generic conversion of objects to and from strings and byte arrays.
 */
namespace NorbeVex.AuthServer.Core.Contracts
{
    public interface ISerializer
    {
        string SerializeToString<T>(T obj);
        T DeserializeFromString<T>(string serializedContent);
        byte[] SerializetoStream<T>(T obj);
        T DeserializefromStream<T>(byte[] stream);
    }
}
