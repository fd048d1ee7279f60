/*
 * Tracks the current privilege name and two boolean flags, elevation and product admin, in
 * HttpContext.Current.Items, so they last only for the current HTTP request. Each setter replaces
 * any earlier value under its key. Outside a request the setters do nothing,
 * GetCurrentPrivilegeContext returns null, IsElevatedPrivilege returns true and
 * IsProductAdminPrivilege returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace NorbeVex.Library
{
    public class RequestPrivilegeContextProvider : IPrivilegeContextProvider
    {
        public const string PrivilegeKey = "privilege";
        public const string ElevatePrivilegeKey = "ElevatePrivilege";
        public const string ProductAdminPrivilegeKey = "ProductAdminPrivilege";

        public void SetPrivilegeContext(string privilegeName)
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return;
            }
            // Items.Add throws on an existing key, so the old entry is removed first; every setter
            // below follows the same remove-then-add pattern.
            if (HttpContext.Current.Items.Contains(PrivilegeKey))
            {
                HttpContext.Current.Items.Remove(PrivilegeKey);
            }

            HttpContext.Current.Items.Add(PrivilegeKey, new PrivilegeContext(privilegeName));
        }

        public PrivilegeContext GetCurrentPrivilegeContext()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return null;
            }
            if (HttpContext.Current.Items[PrivilegeKey] != null)
            {
                // Whatever is stored under this key is cast to PrivilegeContext, which is the only
                // type SetPrivilegeContext stores.
                return (PrivilegeContext)HttpContext.Current.Items[PrivilegeKey];
            }
            return null;
        }

        public void ElevatePrivilege()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return ;
            }

            if (HttpContext.Current.Items.Contains(ElevatePrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ElevatePrivilegeKey);
            }

            HttpContext.Current.Items.Add(ElevatePrivilegeKey, true);
        }

        public void ClearPrivilegeElevation()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return;
            }

            if (HttpContext.Current.Items.Contains(ElevatePrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ElevatePrivilegeKey);
            }

            // Clearing stores false instead of removing the key, and IsElevatedPrivilege treats
            // false and a missing entry the same way.
            HttpContext.Current.Items.Add(ElevatePrivilegeKey, false);
        }

        public bool IsElevatedPrivilege()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                // With no HTTP context, for example on a thread outside any request, the check
                // reports elevated.
                return true;
            }

            // True only when the key exists and holds true; a missing entry or a stored false
            // gives false.
            return HttpContext.Current.Items.Contains(ElevatePrivilegeKey) && (bool)HttpContext.Current.Items[ElevatePrivilegeKey];
        }


        public void SetProductAdminPrivilege()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return;
            }

            if (HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }

            HttpContext.Current.Items.Add(ProductAdminPrivilegeKey, true);
        }

        public void ClearProductAdminPrivilege()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return;
            }

            if (HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                HttpContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }

            HttpContext.Current.Items.Add(ProductAdminPrivilegeKey, false);
        }

        public bool IsProductAdminPrivilege()
        {
            if (HttpContext.Current == null || HttpContext.Current.Items == null)
            {
                return false;
            }

            // Same rule as IsElevatedPrivilege, except that with no request context the answer is
            // false.
            return HttpContext.Current.Items.Contains(ProductAdminPrivilegeKey) && (bool)HttpContext.Current.Items[ProductAdminPrivilegeKey];
        }
    }

    /// <summary>
    /// Holds the privilege name that SetPrivilegeContext stores for the current request.
    /// </summary>
    public class PrivilegeContext {
        public PrivilegeContext(string privilegeName){
            this.PrivilegeName = privilegeName;
        }

        public String PrivilegeName { get; set; }
    }
}
