/*
 * Stores error messages per property name in lists and calls the owner's callback after each add,
 * and after each clear that removed something. A property's errors are dropped as a whole, never
 * one message at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Keeps the validation errors of an object by property name and tells the object when a
    /// property's errors change.
    /// </summary>
    public class ValidationErrorManager
    {
        private readonly object _owner;
        private readonly Action<string> _errorsChanged;
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public ValidationErrorManager(object owner, Action<string> errorsChanged)
        {
            _owner = owner;
            _errorsChanged = errorsChanged;
        }

        public bool HasErrors
        {
            // An entry is created only to take an error and is removed rather than emptied, so any
            // entry present means an error.
            get { return _errors.Values.Any(e => e.Count > 0); }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errors;
            if (propertyName != null && _errors.TryGetValue(propertyName, out errors))
            {
                return errors;
            }
            return null;
        }

        public void AddError(string propertyName, string error)
        {
            // Duplicate messages are kept, and each add raises the callback.
            if (!_errors.ContainsKey(propertyName))
            {
                _errors.Add(propertyName, new List<string>());
            }
            _errors[propertyName].Add(error);
            _errorsChanged(propertyName);
        }

        public void ClearErrors(string propertyName)
        {
            // The callback runs only when the property had errors to remove.
            if (_errors.Remove(propertyName))
            {
                _errorsChanged(propertyName);
            }
        }
    }
}
