/*
 * ISerializer that works only on byte arrays, using BinaryFormatter. The string methods throw
 * NotSupportedException. A null input gives null when serializing and default(T) when
 * deserializing.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.AuthServer.Core.Contracts;

namespace NorbeVex.AuthServer.Core.Services.Serializers
{
	public class BinarySerializer : ISerializer
	{
		public byte[] SerializetoStream<T>(T o)
		{
			if (o == null)
			{
				return null;
			}
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// BinaryFormatter throws SerializationException for any object in the graph whose
				// type is not marked [Serializable].
				binaryFormatter.Serialize(memoryStream, o);
				result = memoryStream.ToArray();
			}
			return result;
		}

		public T DeserializefromStream<T>(byte[] stream)
		{
			if (stream == null)
			{
				return default(T);
			}
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream serializationStream = new MemoryStream(stream);
			T result;
			using (MemoryStream memoryStream = serializationStream)
			{
				// The cast throws InvalidCastException when the stored object is not a T.
				T t = (T)((object)binaryFormatter.Deserialize(memoryStream));
				result = t;
			}
			return result;
		}

		public string SerializeToString<T>(T obj)
		{
			throw new NotSupportedException();
		}

		public T DeserializeFromString<T>(string serializedContent)
		{
			throw new NotSupportedException();
		}
	}
}
