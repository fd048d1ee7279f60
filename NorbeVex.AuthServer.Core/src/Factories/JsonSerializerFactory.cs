/*
 * Static access to the ISerializer registered under the name JsonStringSerializer, resolved once
 * when the class is first used. The string methods forward to it; the byte-array methods always
 * throw NotImplementedException, so callers needing binary output must use another serializer.
 */
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.Library;
using System;

namespace NorbeVex.AuthServer.Core.Factories
{
    public static class JsonSerializerFactory
    {
        static ISerializer _jsonSerializer;
        static JsonSerializerFactory()
        {
            if (_jsonSerializer == null)
            {
                _jsonSerializer = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer");
            }            
        }

        public static string SerializeToString<T>(T obj)
        {
            return _jsonSerializer.SerializeToString(obj);
        }
        public static T DeserializeFromString<T>(string serializedContent)
        {
            return _jsonSerializer.DeserializeFromString<T>(serializedContent);
        }
        public static byte[] SerializetoStream<T>(T obj)
        {
            throw new NotImplementedException("This function is not application to JSON serializer");
        }
        public static T DeserializefromStream<T>(byte[] stream)
        {
            throw new NotImplementedException("This function is not application to JSON serializer");
        }
    }
}
