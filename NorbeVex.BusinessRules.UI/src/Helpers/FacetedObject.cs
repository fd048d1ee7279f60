using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Faceted Object
    /// </summary>
    public class FacetedObject : ICustomTypeProvider, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Facets list the names and types the custom type exposes. Values are kept apart in
        /// _facetValues, so a value can exist for a name that has no facet.
        /// </summary>
        List<Facet> _currentFacets;

        Guid _Id;

        /// <summary>
        /// Gets or sets the unique Id.
        /// </summary>
        /// <value>The unique Id.</value>
        public Guid Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Stores errors
        /// </summary>
        private ValidationErrorManager _errorManager;

        /// <summary>
        /// Stores the facet values
        /// </summary>
        private Dictionary<string, object> _facetValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="FacetedObject"/> class.
        /// </summary>
        public FacetedObject()
        {
            // Set through the property, so PropertyChanged fires, but no handler can be attached
            // yet.
            this.Id = Guid.NewGuid();
            _facetValues = new Dictionary<string, object>();
            // The manager reports changes through OnErrorsChanged, so ErrorsChanged is raised with
            // this object as sender.
            _errorManager = new ValidationErrorManager(this, (s) => this.OnErrorsChanged(s));
            _currentFacets = new List<Facet>();
        }

        /// <summary>
        /// Returns an object that can be used for accessing a property's value using late binding
        /// </summary>
        /// <param name="key">The property name.</param>
        /// <returns>
        /// A late-binding object
        /// </returns>
        public object this[string key]
        {
            get
            {
                // by returning null when we couldn't find a key (the index accessor property), we make sure that an error doesn't happen when
                // we're trying to do late binding accesses from the XAML UI in a generated type
                if (!_facetValues.ContainsKey(key))
                {
                    return null;
                }

                // A stored null reads the same as a missing key, so callers cannot tell them
                // apart. A null key makes ContainsKey throw ArgumentNullException.
                return _facetValues[key];
            }

            set
            {
                // we'll add a null valued key in the event we're building up types dynamically through late binding before popluating the values
                // otherwise a value would never get set
                if (!_facetValues.ContainsKey(key))
                {
                    _facetValues.Add(key, null);
                }
                // Setting a value adds no facet, so the key shows in GetCustomType only once
                // AddProperty or AddFacet names it.
                _facetValues[key] = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(key);
            }
        }

        /// <summary>
        /// Get's the current type information of the object
        /// </summary>
        /// <returns>
        /// The custom type.
        /// </returns>
        public Type GetCustomType()
        {
            // return a new FacetedObjectType
            return new FacetedObjectType<FacetedObject>(_currentFacets);
        }

        /// <summary>
        /// This method extends the fold for a faceted object by adding a new facet.
        /// </summary>
        /// <param name="f">The facet to be added.</param>
        public void AddFacet(Facet f)
        {
            // No duplicate check here, so the same name can appear twice among the facets.
            _currentFacets.Add(f);
        }

        /// <summary>
        /// This method extends the fold for a faceted object by adding a new facet.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        public void AddProperty(string name, Type type)
        {
            // The first facet with a name wins, and a later call with another type is ignored.
            if (!HasProperty(name))
            {
                _currentFacets.Add(new Facet() { PropertyName = name, PropertyType = type });
            }
        }

        /// <summary>
        /// This method will run through each of the facets to determine if a facet with the
        /// same name has already been added.  It returns true if found, otherwise false.
        /// 
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>true if a facet with the name exists; otherwise, false.</returns>
        /// <remarks>Adding properties and creating new types is pretty expensive in
        /// terms of runtime overhead and should be used judiciously.</remarks>
        public bool HasProperty(string name)
        {
            // method simply checks the current facets to determine if the property is already there
            return _currentFacets.Any(f => f.PropertyName == name);
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyDataErrorInfo implementation

        /// <summary>
        /// Occurs when the validation errors of a property change.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Raises the Errors Changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnErrorsChanged(string propertyName)
        {
            if (null != ErrorsChanged)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets the errors for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The errors of the property.</returns>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            return _errorManager.GetErrors(propertyName);
        }

        /// <summary>
        /// Gets whether this instance has errors.
        /// </summary>
        public bool HasErrors
        {
            get { return _errorManager.HasErrors; }
        }

        /// <summary>
        /// Adds an error.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="errorTxt">The error TXT.</param>
        public void AddError(string propertyName, string errorTxt)
        {
            _errorManager.AddError(propertyName, errorTxt);
        }

        /// <summary>
        /// Removes the errors.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void RemoveErrors(string propertyName)
        {
            _errorManager.ClearErrors(propertyName);
        }

        #endregion
    }
}
