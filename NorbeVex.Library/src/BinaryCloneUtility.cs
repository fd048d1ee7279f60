using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace NorbeVex.Library
{
    /// <summary>
    /// Deep copies of serializable objects, made through the binary formatter.
    /// </summary>
    public static class BinaryCloneUtility
    {
        /// <summary>
        /// Gets a deep copy of the object; null gives null.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (ReferenceEquals(source, null))
            {
                return source;
            }

            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
