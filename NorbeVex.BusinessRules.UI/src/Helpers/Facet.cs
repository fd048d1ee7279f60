using System;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Stores facet details
    /// </summary>
    public class Facet
    {
        /// <summary>
        /// Stores property name
        /// </summary>
        private string _propertyName;

        /// <summary>
        /// Stores property type
        /// </summary>
        private Type _propertyType;

        /// <summary>
        /// Initializes a new instance of the <see cref="Facet"/> class.
        /// </summary>
        public Facet()
        {

        }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            // Plain holder with no checks. AddProperty skips a name already present, but AddFacet
            // does not.
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>The type of the property.</value>
        public Type PropertyType
        {
            // Stored unchecked, so null is accepted.
            get { return _propertyType; }
            set { _propertyType = value; }
        }
    }
}
