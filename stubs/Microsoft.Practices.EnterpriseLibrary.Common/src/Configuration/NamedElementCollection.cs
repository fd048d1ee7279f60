// Stand-in for Enterprise Library's NamedElementCollection<T> (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// a configuration collection of <add name="..."/> elements, looked up by name.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class NamedElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : NamedConfigurationElement, new()
    {
        /// <summary>
        /// Returns the element with the given name, or null when there is none.
        /// </summary>
        public T Get(string name)
        {
            return (T)BaseGet(name);
        }

        public new IEnumerator<T> GetEnumerator()
        {
            IEnumerator elements = base.GetEnumerator();
            while (elements.MoveNext())
                yield return (T)elements.Current;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((T)element).Name;
        }
    }
}
