// Stand-in for Unity 2's configuration section (Microsoft.Practices.Unity.Configuration). It reads
// the plain form of the `unity` section:
//   <unity>
//     <alias alias="IFoo" type="My.IFoo, My"/> <namespace name="My"/> <assembly name="My"/>
//     <container name="Services">
//       <register type="IFoo" mapTo="Foo" name="IFoo"><lifetime type="singleton"/></register>
//       <interception><policy name="All"><callHandler name="h" type="My.Handler, My"/></policy></interception>
//     </container>
//   </unity>
// The interception element (a separate configuration assembly in Unity 2) is read here too: a
// policy applies its call handlers to every intercepted call, as one without matching rules does.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        private readonly ContainerElementCollection containers = new ContainerElementCollection();

        public ContainerElementCollection Containers
        {
            get { return containers; }
        }

        protected override void DeserializeSection(XmlReader reader)
        {
            reader.MoveToContent();
            var root = (XElement)XNode.ReadFrom(reader);
            // A section kept in its own file (<unity configSource="Config\unity.config" />): the
            // runtime reads that file and hands its root to DeserializeElement below.
            var source = (string)root.Attribute("configSource");
            if (source != null)
            {
                SectionInformation.ConfigSource = source;
                return;
            }
            Read(root);
        }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            reader.MoveToContent();
            Read((XElement)XNode.ReadFrom(reader));
        }

        private void Read(XElement root)
        {
            var types = new TypeResolver(root);
            foreach (var element in root.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "alias":
                    case "namespace":
                    case "assembly":
                    // This stub skips a section extension, while Unity 2 loads it, so aliases and
                    // elements that an extension would add are unknown here.
                    case "sectionExtension":
                        break;
                    case "container":
                        containers.Add(new ContainerElement(element, types));
                        break;
                    default:
                        throw Unsupported(element);
                }
            }
        }

        internal static ConfigurationErrorsException Unsupported(XElement element)
        {
            return new ConfigurationErrorsException("Element <" + element.Name.LocalName + "> of the unity section is not supported.");
        }
    }

    public class ContainerElementCollection
    {
        private readonly Dictionary<string, ContainerElement> byName = new Dictionary<string, ContainerElement>();

        /// <summary>The container of this name, or null when the section has none.</summary>
        public ContainerElement this[string name]
        {
            get
            {
                ContainerElement element;
                return byName.TryGetValue(name ?? string.Empty, out element) ? element : null;
            }
        }

        internal void Add(ContainerElement element)
        {
            byName[element.Name] = element;
        }
    }

    public class ContainerElement
    {
        private readonly XElement element;

        private readonly TypeResolver types;

        internal ContainerElement(XElement element, TypeResolver types)
        {
            this.element = element;
            this.types = types;
            Name = (string)element.Attribute("name") ?? string.Empty;
        }

        public string Name { get; private set; }

        /// <summary>Registers this container's mappings, handlers and policies in the given container.</summary>
        public void Configure(IUnityContainer container)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "register":
                        var from = types.Resolve(Required(child, "type"));
                        var mapTo = (string)child.Attribute("mapTo");
                        // This stub ignores child elements of register other than lifetime, such
                        // as constructor, property and method, while Unity 2 applies them as
                        // injection members.
                        container.RegisterType(from, mapTo == null ? from : types.Resolve(mapTo), (string)child.Attribute("name"), Lifetime(child));
                        break;
                    case "extension":
                        // Interception needs no extension in the stand-in.
                        break;
                    case "interception":
                        foreach (var policy in child.Elements())
                        {
                            ConfigurePolicy(container, policy);
                        }

                        break;
                    default:
                        // Elements such as instance, which Unity 2 reads to register a configured
                        // value, throw here.
                        throw UnityConfigurationSection.Unsupported(child);
                }
            }
        }

        private void ConfigurePolicy(IUnityContainer container, XElement policy)
        {
            if (policy.Name.LocalName != "policy")
                throw UnityConfigurationSection.Unsupported(policy);

            var handlerNames = new List<string>();
            foreach (var handler in policy.Elements())
            {
                // Matching rule elements throw here, while Unity 2 lets a policy list matchingRule
                // elements that limit which calls it applies to.
                if (handler.Name.LocalName != "callHandler")
                    throw UnityConfigurationSection.Unsupported(handler);

                var name = Required(handler, "name");
                container.RegisterType(typeof(InterceptionExtension.ICallHandler), types.Resolve(Required(handler, "type")), name, Lifetime(handler));
                handlerNames.Add(name);
            }

            container.RegisterInstance(typeof(InterceptionExtension.InjectionPolicy), Required(policy, "name"), new ConfiguredPolicy(handlerNames), null);
        }

        private LifetimeManager Lifetime(XElement registration)
        {
            var lifetime = registration.Element("lifetime");
            return lifetime == null ? null : (LifetimeManager)Activator.CreateInstance(types.Resolve(Required(lifetime, "type")));
        }

        private static string Required(XElement element, string attribute)
        {
            var value = (string)element.Attribute(attribute);
            if (string.IsNullOrEmpty(value))
                throw new ConfigurationErrorsException("Element <" + element.Name.LocalName + "> of the unity section needs attribute " + attribute + ".");
            return value;
        }
    }

    /// <summary>A configured policy: its call handlers, registered by name, for every call.</summary>
    internal class ConfiguredPolicy : InterceptionExtension.InjectionPolicy
    {
        private readonly IList<string> handlerNames;

        public ConfiguredPolicy(IList<string> handlerNames)
        {
            this.handlerNames = handlerNames;
        }

        public override IEnumerable<InterceptionExtension.ICallHandler> GetHandlersFor(System.Reflection.MethodBase member, IUnityContainer container)
        {
            return handlerNames.Select(n => (InterceptionExtension.ICallHandler)container.Resolve(typeof(InterceptionExtension.ICallHandler), n));
        }
    }

    /// <summary>Finds a type by alias, by the section's namespaces and assemblies, or by its assembly-qualified name.</summary>
    internal class TypeResolver
    {
        /// <summary>
        /// Only these lifetime aliases are built in here, while Unity 2 also predefines perresolve
        /// and aliases for common system types such as int and string.
        /// </summary>
        private static readonly Dictionary<string, Type> BuiltIn = new Dictionary<string, Type>
        {
            { "singleton", typeof(ContainerControlledLifetimeManager) },
            { "transient", typeof(TransientLifetimeManager) },
            { "perthread", typeof(PerThreadLifetimeManager) },
            { "external", typeof(ExternallyControlledLifetimeManager) },
            { "hierarchical", typeof(HierarchicalLifetimeManager) },
        };

        private readonly Dictionary<string, string> aliases;

        private readonly List<string> namespaces;

        private readonly List<string> assemblies;

        public TypeResolver(XElement section)
        {
            aliases = section.Elements("alias").ToDictionary(e => (string)e.Attribute("alias"), e => (string)e.Attribute("type"));
            namespaces = section.Elements("namespace").Select(e => (string)e.Attribute("name")).ToList();
            assemblies = section.Elements("assembly").Select(e => (string)e.Attribute("name")).ToList();
        }

        public Type Resolve(string name)
        {
            string aliased;
            if (aliases.TryGetValue(name, out aliased))
                name = aliased;

            Type type;
            if (BuiltIn.TryGetValue(name, out type))
                return type;

            type = Type.GetType(name, false)
                ?? assemblies.SelectMany(a => new[] { string.Empty }.Concat(namespaces.Select(n => n + ".")).Select(n => n + name + ", " + a))
                    .Select(n => Type.GetType(n, false))
                    .FirstOrDefault(t => t != null);
            if (type == null)
                throw new ConfigurationErrorsException("The type name or alias " + name + " could not be resolved.");
            return type;
        }
    }
}
