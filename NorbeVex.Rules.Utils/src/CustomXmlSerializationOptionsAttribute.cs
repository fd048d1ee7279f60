/*
 * Attaches custom XML serialization settings to a class or struct by filling a
 * SerializationOptions object with the type-cache and graph-serialization flags passed to the
 * constructor.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class CustomXmlSerializationOptionsAttribute : Attribute
    {
        public CustomXmlSerializer.SerializationOptions SerializationOptions = new CustomXmlSerializer.SerializationOptions();

        public CustomXmlSerializationOptionsAttribute(bool useTypeCache, bool useGraphSerialization)
        {
            SerializationOptions.UseTypeCache = useTypeCache;
            SerializationOptions.UseGraphSerialization = useGraphSerialization;
        }
    }
}
