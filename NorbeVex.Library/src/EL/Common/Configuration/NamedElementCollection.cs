using System.Collections.Generic;
using System.Configuration;

namespace NorbeVex.EL.Common.Configuration
{
    /// <summary>
    /// A configuration collection of named elements (add, remove and clear entries), read by name.
    /// </summary>
    public class NamedElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : NamedConfigurationElement, new()
    {
        /// <summary>
        /// Gets the element of the name, or null when there is none.
        /// </summary>
        public T Get(string name)
        {
            return (T)BaseGet(name);
        }

        /// <summary>
        /// Tells whether the collection has an element of the name.
        /// </summary>
        public bool Contains(string name)
        {
            return BaseGet(name) != null;
        }

        public new IEnumerator<T> GetEnumerator()
        {
            System.Collections.IEnumerator elements = base.GetEnumerator();
            while (elements.MoveNext())
            {
                yield return (T)elements.Current;
            }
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
