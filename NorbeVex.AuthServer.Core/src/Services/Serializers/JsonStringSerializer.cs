/*
 * ISerializer that works only on strings, using Json.NET with its default settings. The byte array
 * methods throw NotSupportedException. This is the default serializer that DecryptString resolves.
 */
using System;
using NorbeVex.AuthServer.Core.Contracts;
using Newtonsoft.Json;

namespace NorbeVex.AuthServer.Core.Services.Serializers
{
	public class JsonStringSerializer : ISerializer
	{
		public string SerializeToString<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public T DeserializeFromString<T>(string serializedContent)
		{
			return JsonConvert.DeserializeObject<T>(serializedContent);
		}

		public byte[] SerializetoStream<T>(T obj)
		{
			throw new NotSupportedException();
		}

		public T DeserializefromStream<T>(byte[] stream)
		{
			throw new NotSupportedException();
		}
	}
}
