using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// A faceted object whose dynamic properties belong to the type T, so every instance of T
    /// (every decision table row) has the same columns. The properties are shown to bindings
    /// (ICustomTypeProvider) and to TypeDescriptor, through which Validator finds the attributes
    /// (RequiredAttribute of a mandatory column).
    /// </summary>
    public class CustomTypeHelper<T> : FacetedObject, ICustomTypeProvider
    {
        private static readonly List<Facet> _properties = new List<Facet>();
        private static readonly Dictionary<string, List<Attribute>> _attributes = new Dictionary<string, List<Attribute>>();

        static CustomTypeHelper()
        {
            TypeDescriptor.AddProvider(new DynamicTypeDescriptionProvider(TypeDescriptor.GetProvider(typeof(T))), typeof(T));
        }

        public CustomTypeHelper()
            : base()
        {
        }

        /// <summary>
        /// Set while a stored row's values are loaded into it.
        /// </summary>
        public bool IsIntialLoad { get; set; }

        /// <summary>
        /// Whether the row passed its last validation.
        /// </summary>
        public bool IsValid { get; set; }

        #region Properties of the type

        public static new void AddProperty(string name, Type propertyType)
        {
            AddProperty(name, propertyType, new List<Attribute>());
        }

        /// <summary>
        /// A name already there keeps its first type and attributes.
        /// </summary>
        public static void AddProperty(string name, Type propertyType, List<Attribute> attributes)
        {
            if (!HasProperty(name))
            {
                _properties.Add(new Facet() { PropertyName = name, PropertyType = propertyType });
                _attributes[name] = new List<Attribute>(attributes ?? new List<Attribute>());
            }
        }

        public static void AddAttributeToProperty(string name, List<Attribute> attributes)
        {
            if (HasProperty(name))
            {
                foreach (var attribute in attributes)
                {
                    if (!_attributes[name].Any(a => a.GetType() == attribute.GetType()))
                    {
                        _attributes[name].Add(attribute);
                    }
                }
            }
        }

        public static new bool HasProperty(string name)
        {
            return _properties.Any(p => p.PropertyName == name);
        }

        /// <summary>
        /// The type of the named property, null when there is none.
        /// </summary>
        public static Type GetPropertyType(string name)
        {
            var property = _properties.FirstOrDefault(p => p.PropertyName == name);
            return property != null ? property.PropertyType : null;
        }

        public static void RemoveProperty(string name)
        {
            _properties.RemoveAll(p => p.PropertyName == name);
            _attributes.Remove(name);
        }

        public static void ClearProperties()
        {
            _properties.Clear();
            _attributes.Clear();
        }

        #endregion

        #region Values and errors of an instance

        public object GetPropertyValue(string name)
        {
            return this[name];
        }

        public void SetPropertyValue(string name, object value)
        {
            this[name] = value;
        }

        /// <summary>
        /// The dynamic properties of the type, in the order they were added.
        /// </summary>
        public PropertyInfo[] GetProperties()
        {
            return new FacetedObjectType<T>(_properties).GetFacetProperties();
        }

        public new Type GetCustomType()
        {
            return new FacetedObjectType<T>(_properties);
        }

        public void AddErrorForProperty(string propertyName, string error)
        {
            AddError(propertyName, error);
        }

        public void ClearErrors()
        {
            foreach (var property in _properties)
            {
                RemoveErrors(property.PropertyName);
            }
        }

        #endregion

        #region TypeDescriptor

        private class DynamicTypeDescriptionProvider : TypeDescriptionProvider
        {
            public DynamicTypeDescriptionProvider(TypeDescriptionProvider parent)
                : base(parent)
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new DynamicTypeDescriptor(base.GetTypeDescriptor(objectType, instance));
            }
        }

        private class DynamicTypeDescriptor : CustomTypeDescriptor
        {
            public DynamicTypeDescriptor(ICustomTypeDescriptor parent)
                : base(parent)
            {
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                var properties = base.GetProperties(attributes).Cast<PropertyDescriptor>().ToList();
                properties.AddRange(_properties.Select(p => new DynamicPropertyDescriptor(p.PropertyName, p.PropertyType, _attributes[p.PropertyName].ToArray())));
                return new PropertyDescriptorCollection(properties.ToArray());
            }
        }

        private class DynamicPropertyDescriptor : PropertyDescriptor
        {
            private readonly Type _propertyType;

            public DynamicPropertyDescriptor(string name, Type propertyType, Attribute[] attributes)
                : base(name, attributes)
            {
                _propertyType = propertyType;
            }

            public override Type ComponentType
            {
                get { return typeof(T); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return _propertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return ((FacetedObject)component)[Name];
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                ((FacetedObject)component)[Name] = value;
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        #endregion
    }
}
