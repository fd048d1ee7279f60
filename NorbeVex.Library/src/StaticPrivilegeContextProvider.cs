using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;

namespace NorbeVex.Library
{
    /// <summary>
    /// Implements IPrivilegeContextProvider interface and provides privilege
    /// context. This has basic functions used in console applications
    /// </summary>
    public class StaticPrivilegeContextProvider : IPrivilegeContextProvider
    {
        public const string PrivilegeKey = "privilege";
        public const string ElevatePrivilegeKey = "ElevatePrivilege";
        public const string ProductAdminPrivilegeKey = "ProductAdminPrivilege";
        /// <summary>
        /// Sets the privilege context.
        /// </summary>
        /// <param name="privilegeName">Name of the privilege.</param>
        public void SetPrivilegeContext(string privilegeName)
        {
            // Item is one static dictionary shared by every thread in the process. It is created
            // on first use, so the privilege entry set here is seen by all callers, not just the
            // current one.
            if (StaticPrivilegeContext.Item == null)
            {
                StaticPrivilegeContext.Item = new Dictionary<string, object>();
            }
            // Dictionary.Add throws on an existing key, so the old entry is removed first. Each
            // call replaces the previous context.
            if (StaticPrivilegeContext.Item.ContainsKey(PrivilegeKey))
            {
                StaticPrivilegeContext.Item.Remove(PrivilegeKey);
            }
            StaticPrivilegeContext.Item.Add(PrivilegeKey, new PrivilegeContext(privilegeName));
        }
        /// <summary>
        /// Gets the current privilege context.
        /// </summary>
        /// <returns>Privilege context object.</returns>
        public PrivilegeContext GetCurrentPrivilegeContext()
        {
            // Returns null when no context has been set yet, or when the stored entry is null.
            if (StaticPrivilegeContext.Item != null && StaticPrivilegeContext.Item.ContainsKey(PrivilegeKey)
                && StaticPrivilegeContext.Item[PrivilegeKey] != null)
            {
                return (PrivilegeContext)StaticPrivilegeContext.Item[PrivilegeKey];
            }
            return null;
        }


        /// <summary>
        /// Elevates the privilege check for the duration of the request.
        /// </summary>
        /// <remarks>
        /// This method required to implement management pages and should only be used
        /// in management pages with necessary CUD privileges
        /// </remarks>
        public void ElevatePrivilege()
        {
            // HttpContext.Current.Items lasts only for the current request, so elevation ends with
            // the request. A current HttpContext is required. The key is removed first because
            // Items.Add throws on a duplicate key.
            if (HttpContext.Current.Items.Contains(ElevatePrivilegeKey))
                HttpContext.Current.Items.Remove(ElevatePrivilegeKey);

            HttpContext.Current.Items.Add(ElevatePrivilegeKey, true);
        }

        /// <summary>
        /// Cancles the privileges check to normal.
        /// </summary>
        public void ClearPrivilegeElevation()
        {
            if (HttpContext.Current.Items.Contains(ElevatePrivilegeKey))
                HttpContext.Current.Items.Remove(ElevatePrivilegeKey);

            // Clearing stores false instead of removing the key. IsElevatedPrivilege treats false
            // and a missing key the same way.
            HttpContext.Current.Items.Add(ElevatePrivilegeKey, false);
        }


        /// <summary>
        /// Whether the context has elevated privilege.
        /// </summary>
        /// <returns></returns>
        public bool IsElevatedPrivilege()
        {
            // A missing key reads as not elevated. Any value stored under this key must be a bool,
            // or the cast throws.
            return HttpContext.Current.Items.Contains(ElevatePrivilegeKey)
                && (bool)HttpContext.Current.Items[ElevatePrivilegeKey];
        }

        /// <summary>
        /// Sets the product admin privilege. Which means all the services inside this are can be
        /// access by the product admin tenant. When this method is enabled it could be suseptible for
        /// Cross Site Scripting. To avoid that User Isolation Id should be checked for user / tenant relationships.
        /// </summary>
        public void SetProductAdminPrivilege()
        {
            // Remove-then-add lets repeated calls overwrite the flag for this request rather than
            // throw.
            if (HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }
            HttpContext.Current.Items.Add(ProductAdminPrivilegeKey, true);
        }

        /// <summary>
        /// Clears the product admin privilege. This removes the product admin security context from the current execution context
        /// <remarks>Better to call this method after calling "SetProductAdminPrivilege()" to avoid the current context is 
        /// vulnerable to XSS attack.</remarks>
        /// </summary>
        public void ClearProductAdminPrivilege()
        {
            if (HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }
            // Stores false rather than removing the key, matching ClearPrivilegeElevation. Both
            // count as not product admin.
            HttpContext.Current.Items.Add(ProductAdminPrivilegeKey, false);
        }

        /// <summary>
        /// Checks the current execution context has a product admin privilege in its context.
        /// </summary>
        /// <returns>Returns true if the current context has product admin security context else returns false</returns>
        public bool IsProductAdminPrivilege()
        {
            // A missing key reads as false. The stored value must be a bool.
            return HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey) &&
                (bool)HttpContext.Current.Items[ProductAdminPrivilegeKey];
        }
    }
    /// <summary>
    /// StaticPrivilegeContext
    /// </summary>
    public static class StaticPrivilegeContext
    {
        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>The item.</value>
        public static Dictionary<string, object> Item { get; set; }
    }
}
