/*
 * Deep-copies an object by binary-serializing it into a memory stream and deserializing it, giving
 * a separate copy of the whole object graph.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

namespace NorbeVex.Rules.Utils
{
    public static class ObjectCopier
    {
        public static T Clone<T>(this T source)
        {
            // Checks the static type T, not the runtime type of source; every object in the graph
            // must also be serializable, or Serialize throws SerializationException.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                // Rewinds so Deserialize reads from the start of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
