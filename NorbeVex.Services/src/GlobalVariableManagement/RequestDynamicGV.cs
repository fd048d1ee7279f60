/*
 * Supplies global variable values from the current HTTP request: query string values for given
 * keys, or a string stored in HttpContext.Items. Each overload that reads the request returns null
 * when there is no current HttpContext.
 */
namespace NorbeVex.Services.GlobalVariableManagement
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Web;
    using NorbeVex.ServiceContracts.GlobalVariableManagement;

    /// <summary>
    /// RequestDynamicGV Business Logic class
    /// </summary>
    public class RequestDynamicGV : IDynamicGlobalVariableProvider
    {
        /// <summary>
        /// Gets the global variable value.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public object GetGlobalVariableValue(object[] values)
        {
            // Also null when the query string has no keys or no values are given.
            if (HttpContext.Current == null || HttpContext.Current.Request == null
                || HttpContext.Current.Request.QueryString == null || !HttpContext.Current.Request.QueryString.HasKeys()
                || values == null || values.Count() < 1)
                return null;

            var ret = new Dictionary<object, object>();
            foreach (var value in values)
            {
                // Each value's ToString() must equal a query string key exactly; unmatched values
                // are left out, results are keyed by the original object, and a value repeated in
                // the array makes Add throw ArgumentException.
                if (HttpContext.Current.Request.QueryString.AllKeys.Contains(value.ToString()))
                    ret.Add(value, HttpContext.Current.Request.QueryString[value.ToString()]);
            }
            return ret;
        }

        public object GetGlobalVariableValue()
        {
            return null;
        }

        public object GetGlobalVariableValue(string id)
        {
            if (HttpContext.Current == null)
            {
                return null;
            }

            // An absent item or one that is not a string yields null.
            return HttpContext.Current.Items[id] as string;
        }

        public object GetGlobalVariableValue(object value)
        {
            if (HttpContext.Current == null || HttpContext.Current.Request == null
                || HttpContext.Current.Request.QueryString == null || !HttpContext.Current.Request.QueryString.HasKeys()
                || value == null)
                return null;

            // Null when the key is absent from the query string.
            return HttpContext.Current.Request.QueryString[value.ToString()];
        }
    }
}
