/*
 * Round-trips data through JSONSerializerProvider, a dictionary through the string form and a list
 * through the byte form. Assert.Equal compares the collections element by element.
 */
namespace NorbeVex.Tests.SerializationProviders
{
    using System.Collections.Generic;
    using NorbeVex.Serialization.Providers;
    using Xunit;

    public class JSONSerializerProviderTests
    {
        private readonly IDataSerializer serializer = new JSONSerializerProvider();

        [Fact]
        public void RoundTripThroughString()
        {
            var data = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
            var text = serializer.SerializeToString(data);
            Assert.Equal(data, serializer.DeserializeFromString<Dictionary<string, int>>(text));
        }

        [Fact]
        public void RoundTripThroughBytes()
        {
            // "ü" is not ASCII, so the byte round trip must keep its encoding intact.
            var data = new List<string> { "x", "ü" };
            var bytes = serializer.SerializetoStream(data);
            Assert.Equal(data, serializer.DeserializefromStream<List<string>>(bytes));
        }
    }
}
