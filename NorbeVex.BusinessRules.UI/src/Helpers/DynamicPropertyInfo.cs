using System.Globalization;
using System.Reflection;
using System;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Dynamic Property
    /// </summary>
    public class DynamicPropertyInfo : System.Reflection.PropertyInfo
    {
        /// <summary>
        /// Describes a property with no compiled member behind it. Reads and writes go through the
        /// FacetedObject string indexer by Name, so there are no accessor methods.
        /// </summary>
        private Type _propertyType;
        private Type _declaringType;
        private string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyInfo"/> class.
        /// </summary>
        /// <param name="propertyType">The property to update.</param>
        /// <param name="declaringType">The declaring type.</param>
        /// <param name="propertyName">The property name.</param>
        public DynamicPropertyInfo(Type propertyType, Type declaringType, string propertyName)
        {
            // Nothing is validated, and null values are stored as given.
            _propertyType = propertyType;
            _declaringType = declaringType;
            _name = propertyName;
        }

        /// <summary>
        /// Gets the attributes for this property
        /// </summary>
        /// <returns>
        /// The attributes for this property, as a bitmask of zero or more <see cref="T:System.Reflection.PropertyAttributes"/> values.
        /// </returns>
        public override PropertyAttributes Attributes
        {
            get { return System.Reflection.PropertyAttributes.None; }
        }

        /// <summary>
        /// When overridden in a derived class, returns a Boolean value indicating whether the value of this property can be read.
        /// </summary>
        /// <returns>
        /// true if this property can be read; otherwise, false.
        /// </returns>
        public override bool CanRead
        {
            // Always readable: the indexer returns null for an unknown name instead of failing.
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, returns a Boolean value indicating whether this property can be written.
        /// </summary>
        /// <returns>
        /// true if this property can be written; otherwise, false.
        /// </returns>
        public override bool CanWrite
        {
            // Always writable: setting an unknown name adds it to the object's values.
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, returns an array of all the accessors for this property.
        /// </summary>
        /// <param name="nonPublic">Indicates whether non-public methods should be returned.</param>
        /// <returns>
        /// An array of accessor methods supported by this property.
        /// </returns>
        public override MethodInfo[] GetAccessors(bool nonPublic)
        {
            // No MethodInfo exists for a runtime property, so callers must use GetValue and
            // SetValue.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When overridden in a derived class, returns the get accessor for this property.
        /// </summary>
        /// <param name="nonPublic">Indicates whether the accessor should be public or non-public.</param>
        /// <returns>
        /// A <see cref="T:System.Reflection.MethodInfo"/> object representing the Get accessor for this property.
        /// </returns>
        public override MethodInfo GetGetMethod(bool nonPublic)
        {
            // There is no getter method; use GetValue.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When overridden in a derived class, returns the index parameters of this property.
        /// </summary>
        /// <returns>
        /// An array of type <see cref="T:System.Reflection.ParameterInfo"/> containing the parameters for the indexes.
        /// </returns>
        public override ParameterInfo[] GetIndexParameters()
        {
            // An empty array marks the property as non-indexed, so callers pass no index
            // arguments.
            return new ParameterInfo[] { };
        }

        /// <summary>
        /// When overridden in a derived class, returns the <see cref="T:System.Reflection.MethodInfo"/> for the set accessor of this property.
        /// </summary>
        /// <param name="nonPublic">Indicates whether the set accessor should be public or non-public.</param>
        /// <returns>
        /// A <see cref="T:System.Reflection.MethodInfo"/> object representing the Set accessor for this property.
        /// </returns>
        public override MethodInfo GetSetMethod(bool nonPublic)
        {
            // There is no setter method; use SetValue.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When overridden in a derived class, returns the value of the property having the specified binding, index, and culture information.
        /// </summary>
        /// <param name="obj">An object for which this <see cref="T:System.Reflection.PropertyInfo"/> object denotes a property.</param>
        /// <param name="binder">A set of defined constraints for property resolution.</param>
        /// <param name="index">A zero-length array that isn't in a ByRef context. Use the index parameter for indexed properties.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> object for the specific culture.</param>
        /// <returns>
        /// The value of the property.
        /// </returns>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            // invokeAttr, binder, index and culture are ignored, and the lookup is by Name alone.
            // An obj that is not a FacetedObject leaves o null, and the indexer access then throws
            // NullReferenceException.
            FacetedObject o = obj as FacetedObject;
            return o[this.Name];
        }

        /// <summary>
        /// When overridden in a derived class, gets the type of this property.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Type"/> object representing the type of this property.
        /// </returns>
        public override Type PropertyType
        {
            get { return _propertyType; }
        }

        /// <summary>
        /// When overridden in a derived class, sets the property value for the specified object
        /// </summary>
        /// <param name="obj">The nobject whose property value will be set.</param>
        /// <param name="value">The property value.</param>
        /// <param name="binder">A set of defined constraints for property resolution.</param>
        /// <param name="index">A zero-length array that isn't in a ByRef context. Use the index parameter for indexed properties.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> object for the specific culture.</param>
        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            FacetedObject o = obj as FacetedObject;
            // The indexer raises PropertyChanged under this Name, so bindings to the runtime
            // property refresh.
            o[this.Name] = value;
        }

        /// <summary>
        /// Gets the type that declares this property.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Type"/> object representing the class that declares this member.
        /// </returns>
        public override Type DeclaringType
        {
            get { return _declaringType; }
        }

        /// <summary>
        /// When overridden in a derived class, returns an array of all the custom attributes applied to this type expression, identified by a <see cref="T:System.Type"/> object.
        /// </summary>
        /// <param name="attributeType">An object representing the attribute type filter.</param>
        /// <param name="inherit">true to search this member's inheritance chain to find the attributes; otherwise, false.</param>
        /// <returns>
        /// An array of objects representing the custom attributes of this type expression.
        /// </returns>
        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            // Returns null, not an empty array, so callers must check before enumerating.
            return null;
        }

        /// <summary>
        /// When overridden in a derived class, returns an array of all the custom attributes applied to this type expression.
        /// </summary>
        /// <param name="inherit">true to search this member's inheritance chain to find the attributes; otherwise, false.</param>
        /// <returns>
        /// An array of objects representing the custom attributes of this type expression.
        /// </returns>
        public override object[] GetCustomAttributes(bool inherit)
        {
            // Also null rather than an empty array.
            return null;
        }

        /// <summary>
        /// When overridden in a derived class, indicates whether one or more attribute instances of the specified type or its derived types is applied to this type expression.
        /// </summary>
        /// <param name="attributeType">An object representing the attribute type filter.</param>
        /// <param name="inherit">true to search this member's inheritance chain to find the attributes; otherwise, false.</param>
        /// <returns>
        /// true if one or more instances of attributeType or any of its derived types is applied to this type expression; otherwise, false.
        /// </returns>
        public override bool IsDefined(Type attributeType, bool inherit)
        {
            // Always false, matching the absence of any attributes above.
            return false;
        }

        /// <summary>
        /// When overridden in a derived class, returns the name of this property.
        /// </summary>
        /// <returns>
        /// The name of this property.
        /// </returns>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the class object that was used to obtain this instance of MemberInfo.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Type"/> object through which this <see cref="T:System.Reflection.MemberInfo"/> object was obtained.
        /// </returns>
        public override Type ReflectedType
        {
            // Always the declaring type, since the property is never reached through another type.
            get { return this.DeclaringType; }
        }
    }
}
