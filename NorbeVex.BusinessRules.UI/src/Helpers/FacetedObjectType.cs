using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// The type a faceted object shows to bindings: the properties of T and, after them, one
    /// property for each facet, read and written through the object's indexer.
    /// </summary>
    public class FacetedObjectType<T> : TypeDelegator
    {
        private readonly List<Facet> _facets;

        public FacetedObjectType(IEnumerable<Facet> facets)
            : base(typeof(T))
        {
            _facets = facets.ToList();
        }

        /// <summary>
        /// The facets alone, as properties.
        /// </summary>
        public PropertyInfo[] GetFacetProperties()
        {
            return _facets.Select(f => (PropertyInfo)new DynamicPropertyInfo(f.PropertyType, typeof(T), f.PropertyName)).ToArray();
        }

        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
        {
            return base.GetProperties(bindingAttr).Concat(GetFacetProperties()).ToArray();
        }

        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
        {
            var facet = _facets.FirstOrDefault(f => f.PropertyName == name);
            if (facet != null)
            {
                return new DynamicPropertyInfo(facet.PropertyType, typeof(T), facet.PropertyName);
            }
            return base.GetPropertyImpl(name, bindingAttr, binder, returnType, types, modifiers);
        }
    }
}
