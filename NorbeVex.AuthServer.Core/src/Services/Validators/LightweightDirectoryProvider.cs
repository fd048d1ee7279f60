/*
 * Looks up one user in a tenant's LDAP directory by object GUID and turns the found entry into a
 * UserDetails plus a list of role names. The connection string and bind credentials come from the
 * tenant's client settings, and the stored password is decrypted through the password encryption
 * service. Both services are resolved once in the static constructor. GetBinaryStringFromGuid
 * turns the user id into the escaped byte form that the search filter needs. Group memberships are
 * split into parts and, when there are any, passed through an IRoleMapper before being returned
 * through the out parameter.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.DirectoryServices;

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    using NorbeVex.AuthServer.Core.Ancilliary;
    using NorbeVex.AuthServer.Core.Contracts.Claims;
    using NorbeVex.AuthServer.Core.Factories;
    using NorbeVex.AuthServer.Core.Models;
    using NorbeVex.AuthServer.Core.Models.Clients;
    using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
    using NorbeVex.AuthServer.Core.SettingsManagement.Models;
    using NorbeVex.Library;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Model;
    using NorbeVex.Model.UserManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using System.Security.Principal;
    using System.Diagnostics;
    using System.Threading.Tasks;

    /// <summary>
    /// Reads user profile information from a tenant's LDAP directory.
    /// </summary>
    public static class LightweightDirectoryProvider
    {
        /// <summary>
        /// The _client setting service
        /// </summary>
        private static IClientSettingsService _clientSettingService;
        /// <summary>
        /// The _password encrption service
        /// </summary>
        private static IPasswordEncrptionService _passwordEncrptionService;

        /// <summary>
        /// Initializes static members of the <see cref="LightweightDirectoryProvider"/> class.
        /// </summary>
        static LightweightDirectoryProvider()
        {
            LightweightDirectoryProvider._clientSettingService = ServiceLocator.Resolve<IClientSettingsService>();
            LightweightDirectoryProvider._passwordEncrptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();
        }
        /// <summary>
        /// Gets the binary string from unique identifier.
        /// </summary>
        /// <param name="guidstring">The guidstring.</param>
        /// <returns></returns>
        private static String GetBinaryStringFromGuid(String guidstring)
        {
            // new Guid throws FormatException when the user id is not a GUID string, so this fails
            // before any directory call is made.
            Guid myguid = new Guid(guidstring);

            // ToByteArray puts the first three GUID fields in little-endian order, which is how
            // objectguid is stored as raw bytes, so the filter compares the exact 16 bytes.
            byte[] guidBytes = myguid.ToByteArray();

            StringBuilder sb = new StringBuilder();

            foreach (byte b in guidBytes)
            {
                // Each byte becomes a backslash plus two upper-case hex digits; for example, byte
                // 10 gives \0A, so 16 bytes make a 48-character escaped value.
                sb.Append(string.Format("\\{0}", b.ToString("X2")));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets the user profile information from directory.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        /// <exception cref="NorbeVex.AuthServer.Core.Models.LDAPException">user identifier or tenant identifier is missing</exception>
        /// <exception cref="NorbeVex.AuthServer.Core.Models.LDAPException">Invalid or missing LDAP connection information</exception>
        /// <exception cref="NorbeVex.AuthServer.Core.Models.LDAPException">Invalid or missing LDAP credentials</exception>
        public static NorbeVex.Model.UserManagement.UserDetails GetUserProfileInfoFromDirectory(String userId, String tenantId, out String[] roles)
        {
            // Set first so the out parameter has a value on every path, including those that
            // throw, and stays empty when no memberOf values are found.
            roles = new string[0];

            if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(tenantId))
            {
                throw new LDAPException("user identifier or tenant identifier is missing");
            }
            ClientSettings settings = _clientSettingService.Get(tenantId); ;
            String connectionString = settings.GetValue("LDAPConnectionString");
            String username = settings.GetValue("LDAPUserName");
            String password = settings.GetValue("LDAPUserPassword");
            // Decryption is skipped when the stored password is empty; that case then fails the
            // credentials check below.
            if (!string.IsNullOrEmpty(password))
            {
                password = _passwordEncrptionService.DecryptPassword(tenantId, password);
            }
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new LDAPException("Invalid or missing LDAP connection information");
            }
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
            {
                throw new LDAPException("Invalid or missing LDAP credentials");
            }
            NorbeVex.Model.UserManagement.UserDetails userDetail = new NorbeVex.Model.UserManagement.UserDetails()
            {
                MembershipDetails = new MembershipDetails() { TenantCode = tenantId },
                User = new NorbeVex.Model.UserManagement.User()
            };

            // The entry and the searcher are both disposed when their blocks end, including when
            // the not-found exception is thrown.
            using (DirectoryEntry directoryEntry = new DirectoryEntry(connectionString, username.TransformAsLDAPUserName(connectionString), password))
            {
                // The filter matches entries of the configured object category whose objectguid
                // equals the escaped bytes of userId.
                String criteria = string.Format(System.Globalization.CultureInfo.InvariantCulture, "(&(objectCategory={0})(objectguid={1}))", AppSettingHelpers.GetValue<string>("objectCategory"), GetBinaryStringFromGuid(userId));

                string[] propertiesToLoad = new String[] { "objectguid", "SAMAccountName", "memberOf", "cn", "mail", "givenname", "sn" };
                // A tenant attribute list, stored as a JSON string array, replaces the default
                // list entirely; only the names in it that match the cases below are copied onto
                // the result.
                if (settings.ContainsKey(SettingAttributeConstants.LdapAttributeCollection))
                {
                    propertiesToLoad = JsonSerializerFactory.DeserializeFromString<String[]>(settings[SettingAttributeConstants.LdapAttributeCollection]);
                }
                using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry, criteria, propertiesToLoad))
                {
                    // FindOne returns the first match or null; no match leads to the exception
                    // below.
                    SearchResult result = directorySearcher.FindOne();
                    if (result == null || result.Properties == null)
                    {
                         // The log write starts on a background task and is not awaited, so the
                         // exception is thrown without waiting for it.
                         Task.Run(()=>{
                            LogService.Write(("Could not get the user particulars from the active directory" + Environment.StackTrace), System.Diagnostics.TraceEventType.Information);
                            }).ConfigureAwait(false);
                        throw new LDAPException("Could not get the user particulars from the active directory");
                    }

                    foreach (string property in propertiesToLoad)
                    {
                        if (result.Properties.Contains(property))
                        {
                            if (property.EqualsIgnoreCase("objectguid"))
                            {
                                // The raw bytes are turned back into a Guid, so Identifier is the
                                // lower-case hyphenated form even if userId arrived in another
                                // case or format.
                                Guid guid = new Guid(result.Properties["objectguid"][0] as byte[]);
                                userDetail.User.Identifier = guid.ToString();
                            }
                            else if (property.EqualsIgnoreCase("SAMAccountName"))
                            {
                                userDetail.MembershipDetails.UserName = result.Properties[property][0] as String;
                            }
                            else if (property.EqualsIgnoreCase("memberOf"))
                            {
                                // Each group value is split on every comma, so
                                // "CN=Admins,OU=Groups" yields two entries, CN=Admins and
                                // OU=Groups; the parts from all groups are flattened into one
                                // array.
                                roles = result.Properties[property].OfType<String>().SelectMany(g => g.Split(',')).ToArray();
                            }
                            else if (property.EqualsIgnoreCase("mail"))
                            {
                                userDetail.MembershipDetails.EmailId = result.Properties[property][0] as String;
                            }
                            else if (property.EqualsIgnoreCase("givenname"))
                            {
                                userDetail.User.FirstName = result.Properties[property][0] as String;
                            }
                            else if (property.EqualsIgnoreCase("sn"))
                            {
                                userDetail.User.LastName = result.Properties[property][0] as String;
                            }
                        }
                    }
                }
            }
            // Mapping runs only when memberOf gave values; otherwise the empty array set at the
            // start is returned.
            if (roles.Length > 0)
            {
                var mappedRoles = ServiceLocator.Resolve<IRoleMapper>();
                roles = mappedRoles.MapRoles(roles.ToList()).ToArray();
            }
            return userDetail;
        }
    }
}
