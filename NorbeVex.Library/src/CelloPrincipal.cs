/*
 * Implements IPrincipal over a given identity, holding role and privilege arrays, an API key and
 * two string dictionaries for tenant settings and additional properties. The constructor sets
 * every value, and outside this class they can only be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;


namespace NorbeVex.Library
{
    public class CelloPrincipal : IPrincipal
    {
        IIdentity _identity;

        public CelloPrincipal(IIdentity identity, string[] roles, string[] privileges, string api_key, Dictionary<string, string> settings, Dictionary<string, string> additionalSettings = null)
        {
            _identity = identity;
            // Null role or privilege arrays become empty ones, so IsInRole and callers can
            // enumerate them without null checks; the dictionaries are stored as given and may be
            // null.
            Roles = roles ?? new string[] { };
            Privileges = privileges ?? new string[] { };
            ApiKey = api_key;
            TenantSettings = settings;
            AdditionalProperties = additionalSettings;
        }

        public Dictionary<string, string> AdditionalProperties { get; private set; }

        #region IPrincipal Members

        public IIdentity Identity
        {
            get { return _identity; }
        }

        public bool IsInRole(string role)
        {
            // Exact, case-sensitive match through LINQ Contains with the default string comparer:
            // "admin" does not match "Admin".
            return this.Roles.Contains(role);
        }

        #endregion

        public string[] Roles { get; private set; }
        public string[] Privileges { get; private set; }
        public string ApiKey { get; private set; }
        public Dictionary<string, string> TenantSettings { get; private set; }
    }
}
