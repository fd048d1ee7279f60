/*
 * Gives rows of a decision table dynamic columns that data binding and validation can see as
 * ordinary properties. The column list and each column's attributes are static, so they are shared
 * by every CustomTypeHelper<T> of the same T. The static constructor installs a TypeDescriptor
 * provider that appends these columns to T's own properties. Each instance keeps only its values
 * and its errors, the errors through a ValidationErrorManager that raises ErrorsChanged. Columns
 * should be defined before rows are bound, although descriptors are rebuilt on every query, so
 * later changes appear on the next lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// An object whose dynamic properties belong to the type T, so every instance of T (every
    /// decision table row) has the same columns. The properties are shown through TypeDescriptor,
    /// where bindings find them and Validator finds their attributes (RequiredAttribute of a
    /// mandatory column); the values and errors are kept per instance.
    /// </summary>
    public class CustomTypeHelper<T> : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Static fields of a generic class belong to each closed type, so all rows of one T share
        /// this list while another T has its own. The list order is the column order.
        /// </summary>
        private static readonly List<Facet> _properties = new List<Facet>();
        /// <summary>
        /// Kept in step with _properties by AddProperty, RemoveProperty and ClearProperties,
        /// because the descriptor indexes it by name without checking.
        /// </summary>
        private static readonly Dictionary<string, List<Attribute>> _attributes = new Dictionary<string, List<Attribute>>();

        /// <summary>
        /// Keys stay here after RemoveProperty, so GetPropertyValue still returns a removed
        /// column's old value.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly ValidationErrorManager _errorManager;

        static CustomTypeHelper()
        {
            // This runs once per T before its first use. It wraps T's existing provider, so T's
            // own properties stay and the dynamic ones are added after them.
            TypeDescriptor.AddProvider(new DynamicTypeDescriptionProvider(TypeDescriptor.GetProvider(typeof(T))), typeof(T));
        }

        public CustomTypeHelper()
        {
            // The manager reports every change back through OnErrorsChanged, which raises
            // ErrorsChanged for this row.
            _errorManager = new ValidationErrorManager(this, OnErrorsChanged);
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

        public static void AddProperty(string name, Type propertyType)
        {
            AddProperty(name, propertyType, new List<Attribute>());
        }

        /// <summary>
        /// A name already there keeps its first type and attributes.
        /// </summary>
        public static void AddProperty(string name, Type propertyType, List<Attribute> attributes)
        {
            // A duplicate name is ignored, with no error.
            if (!HasProperty(name))
            {
                _properties.Add(new Facet() { PropertyName = name, PropertyType = propertyType });
                // The caller's list is copied, and null becomes an empty list.
                _attributes[name] = new List<Attribute>(attributes ?? new List<Attribute>());
            }
        }

        public static void AddAttributeToProperty(string name, List<Attribute> attributes)
        {
            if (HasProperty(name))
            {
                foreach (var attribute in attributes)
                {
                    // Only one attribute of each runtime type is kept, so a second
                    // RequiredAttribute is dropped. An unknown name is ignored.
                    if (!_attributes[name].Any(a => a.GetType() == attribute.GetType()))
                    {
                        _attributes[name].Add(attribute);
                    }
                }
            }
        }

        public static bool HasProperty(string name)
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
            // This removes the column for every instance of T at once.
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

        /// <summary>
        /// Null for a property with no value yet.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            object value;
            // This is null both for a value never set and for a stored null.
            return _values.TryGetValue(name, out value) ? value : null;
        }

        public void SetPropertyValue(string name, object value)
        {
            _values[name] = value;
            // PropertyChanged is raised on every set, even when the value is unchanged; nothing is
            // validated here.
            OnPropertyChanged(name);
        }

        /// <summary>
        /// The dynamic properties of the type, in the order they were added.
        /// </summary>
        public PropertyInfo[] GetProperties()
        {
            // Only the dynamic columns are returned, not T's own properties.
            return new FacetedObjectType<T>(_properties).GetFacetProperties();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            return _errorManager.GetErrors(propertyName);
        }

        public bool HasErrors
        {
            get { return _errorManager.HasErrors; }
        }

        public void AddErrorForProperty(string propertyName, string error)
        {
            _errorManager.AddError(propertyName, error);
        }

        public void ClearErrors()
        {
            // Only errors under the current column names are cleared; errors added under other
            // names remain and still count in HasErrors.
            foreach (var property in _properties)
            {
                _errorManager.ClearErrors(property.PropertyName);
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
                // Descriptors are built from the current list on each query, so columns added or
                // removed since then show up.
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
                // Reset is not supported; ResetValue does nothing.
                return false;
            }

            public override object GetValue(object component)
            {
                // The component must be a CustomTypeHelper<T>, or the cast throws
                // InvalidCastException.
                return ((CustomTypeHelper<T>)component).GetPropertyValue(Name);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                ((CustomTypeHelper<T>)component).SetPropertyValue(Name, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                // False keeps designer serialization from writing these values.
                return false;
            }
        }

        #endregion
    }
}
