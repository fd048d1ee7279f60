using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class LDAPExtensions
    {
        /// <summary>
        /// Gets the domain name from the LDAP connection string format.
        /// </summary>
        /// <param name="ldapConnectionString"></param>
        /// <returns></returns>
        public static string LDAPDomainName(this string ldapConnectionString)
        {
            if (string.IsNullOrEmpty(ldapConnectionString))
                return null;

            if (!ldapConnectionString.StartsWith("LDAP://"))
                return null;

            return ldapConnectionString.Replace("LDAP://", string.Empty).Trim();
        }

        /// <summary>
        /// Gets the domain part of the connection string.
        /// </summary>
        /// <param name="ldapConnectionString"></param>
        /// <returns></returns>
        private static List<string> GetDomainParts(string ldapConnectionString)
        {
            string[] parts = ldapConnectionString.Split(new[] { "DC=" }, StringSplitOptions.RemoveEmptyEntries);

            return parts
                .Where(ip => !ip.EqualsIgnoreCase("LDAP://"))
                .Select(x => x.TrimEnd(',')).ToList();
        }

        /// <summary>
        /// Gets the Domain Controller Name as in LDAP_CONNECTION_STRING
        /// </summary>
        /// <param name="ldapConnectionString"></param>
        /// <returns></returns>
        public static string GetDomainControllerName(this string ldapConnectionString)
        {
            if (string.IsNullOrEmpty(ldapConnectionString))
                return null;

            if (!ldapConnectionString.StartsWith("LDAP://"))
                return null;

            var parts = GetDomainParts(ldapConnectionString);

            return parts[0].TrimEnd(',');
        }

        /// <summary>
        /// Transforms user name as LDAP Domain qualified name.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="ldapConnectionString"></param>
        /// <returns></returns>
        public static string TransformAsLDAPUserName(this string userName, string ldapConnectionString)
        {
            var ldapDomainName = ldapConnectionString.LDAPDomainName();

            // Keeps only the first domain label, e.g. "corp.example.com" and user "jdoe" give
            // "corp\jdoe"; a null or non-LDAP string throws here.
            var domainControllerName = string.Join(".", ldapDomainName.Split('.').Take(1));

            return string.Format("{0}\\{1}",
                domainControllerName,
                userName);
        }
    }
}
