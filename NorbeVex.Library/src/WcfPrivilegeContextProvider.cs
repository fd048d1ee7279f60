/*
 * Keeps privilege state for the current operation in CelloOperationContext.Current.Items under
 * three fixed keys: a PrivilegeContext for the named privilege and two boolean flags, one for
 * elevation and one for product-admin privilege. Each setter removes any existing entry before
 * adding, so a repeated call replaces the value. The clear methods store false instead of removing
 * the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library.Wcf;

namespace NorbeVex.Library
{
    public class WcfPrivilegeContextProvider : IPrivilegeContextProvider
    {
        public const string PrivilegeKey = "privilege";
        public const string ElevatePrivilegeKey = "ElevatePrivilege";
        public const string ProductAdminPrivilegeKey = "ProductAdminPrivilege";

        public void SetPrivilegeContext(string privilegeName)
        {
            if (CelloOperationContext.Current.Items.Contains(PrivilegeKey))
            {
                CelloOperationContext.Current.Items.Remove(PrivilegeKey);
            }
            CelloOperationContext.Current.Items.Add(PrivilegeKey, new PrivilegeContext(privilegeName));
        }

        public PrivilegeContext GetCurrentPrivilegeContext()
        {
            // Returns null when the entry reads as null; otherwise the stored value must be a
            // PrivilegeContext for the cast to succeed.
            if (CelloOperationContext.Current.Items[PrivilegeKey] != null)
                return (PrivilegeContext)CelloOperationContext.Current.Items[PrivilegeKey];
            return null;
        }

        public void ElevatePrivilege()
        {
            if (CelloOperationContext.Current.Items.Contains(ElevatePrivilegeKey))
            {
                CelloOperationContext.Current.Items.Remove(ElevatePrivilegeKey);
            }
            CelloOperationContext.Current.Items.Add(ElevatePrivilegeKey, true);
        }

        public void ClearPrivilegeElevation()
        {
            if (CelloOperationContext.Current.Items.Contains(ElevatePrivilegeKey))
            {
                CelloOperationContext.Current.Items.Remove(ElevatePrivilegeKey);
            }
            // Stores false rather than leaving the key out, so IsElevatedPrivilege finds the key
            // but returns false.
            CelloOperationContext.Current.Items.Add(ElevatePrivilegeKey, false);
        }

        public bool IsElevatedPrivilege()
        {
            // Contains is checked first, so the bool cast runs only on an entry that exists; a
            // never-set flag and a cleared flag both give false.
            return (CelloOperationContext.Current.Items.Contains(ElevatePrivilegeKey) &&
                    ((bool)CelloOperationContext.Current.Items[ElevatePrivilegeKey] == true));
        }

        public void SetProductAdminPrivilege()
        {
            if (CelloOperationContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                CelloOperationContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }
            CelloOperationContext.Current.Items.Add(ProductAdminPrivilegeKey, true);
        }

        public void ClearProductAdminPrivilege()
        {
            if (CelloOperationContext.Current.Items.Contains(ProductAdminPrivilegeKey))
            {
                CelloOperationContext.Current.Items.Remove(ProductAdminPrivilegeKey);
            }
            CelloOperationContext.Current.Items.Add(ProductAdminPrivilegeKey, false);
        }

        public bool IsProductAdminPrivilege()
        {
            return (CelloOperationContext.Current.Items.Contains(ProductAdminPrivilegeKey) &&
                   ((bool)CelloOperationContext.Current.Items[ProductAdminPrivilegeKey] == true));
        }
    }
}
