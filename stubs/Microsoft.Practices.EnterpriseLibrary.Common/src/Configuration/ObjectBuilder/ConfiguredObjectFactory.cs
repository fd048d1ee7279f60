// Part of the Enterprise Library stand-in (Microsoft.Practices.EnterpriseLibrary.Common): builds the object a
// configuration element names. A class marked [ConfigurationElementType] is built by the assembler that its
// element class names with [Assembler]; any other class through a constructor that takes the element's
// loose attributes, or else its parameterless one.
using System;
using System.Collections.Specialized;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder
{
    public static class ConfiguredObjectFactory
    {
        public static TObject Create<TObject, TConfiguration>(NameTypeConfigurationElement element, IConfigurationSource configurationSource)
            where TConfiguration : NameTypeConfigurationElement
        {
            ConfigurationReflectionCache reflectionCache = new ConfigurationReflectionCache();
            Type type = element.Type;
            ConfigurationElementTypeAttribute elementType = reflectionCache.GetCustomAttribute<ConfigurationElementTypeAttribute>(type);
            AssemblerAttribute assembler = elementType == null ? null : reflectionCache.GetCustomAttribute<AssemblerAttribute>(elementType.ConfigurationType);
            if (assembler != null)
            {
                TConfiguration data = (TConfiguration)Activator.CreateInstance(elementType.ConfigurationType);
                data.Name = element.Name;
                data.Type = type;
                foreach (string key in element.Attributes)
                    data.SetValue(key, element.Attributes[key]);
                IAssembler<TObject, TConfiguration> builder = (IAssembler<TObject, TConfiguration>)Activator.CreateInstance(assembler.AssemblerType);
                return builder.Assemble(null, data, configurationSource, reflectionCache);
            }
            if (type.GetConstructor(new[] { typeof(NameValueCollection) }) != null)
                return (TObject)Activator.CreateInstance(type, element.Attributes);
            return (TObject)Activator.CreateInstance(type);
        }
    }
}
