// Stand-in for Enterprise Library's ConfigurationReflectionCache (Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder):
// keeps the attribute look-ups made while objects are built from configuration.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder
{
    public class ConfigurationReflectionCache
    {
        private readonly Dictionary<Tuple<Type, Type>, Attribute> attributes = new Dictionary<Tuple<Type, Type>, Attribute>();

        public T GetCustomAttribute<T>(Type type) where T : Attribute
        {
            Tuple<Type, Type> key = Tuple.Create(type, typeof(T));
            Attribute attribute;
            lock (attributes)
            {
                if (!attributes.TryGetValue(key, out attribute))
                    attributes[key] = attribute = Attribute.GetCustomAttribute(type, typeof(T));
            }
            return (T)attribute;
        }
    }
}
