/*
 * Authenticates a user against a tenant's directory server and turns the user's directory entry
 * into claims. ValidateUserDetails resolves the tenant from the company code when no tenant ID is
 * given, then reads the LDAP connection string and an optional service account from client
 * settings. It checks the user's password through a PrincipalContext, then searches for the user
 * by sAMAccountName through a DirectoryEntry bound with the service account. Found attributes
 * become claims named through a configured attribute-to-claim map, and DoRoleMapping rewrites a
 * role claim through the role mapper. Detected failures, and exceptions raised inside the main try
 * block, come back as a context carrying a message.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.AuthServer.Core.Contracts.Claims;
using NorbeVex.Library.Encryption;
using NorbeVex.AuthServer.Core.Factories;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.Library.Exceptions;
using System.DirectoryServices.ActiveDirectory;

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    public class LDAPUserValidator :BaseValidator, IUserValidator
    {
        private NorbeVex.ServiceContracts.UserManagement.IUserDetailsService _userService;
        private NorbeVex.ServiceContracts.TenantManagement.ITenantService _tenantService;
        private IRoleMapper _roleMapper;
        private NorbeVex.AuthServer.Core.SettingsManagement.Contracts.IClientSettingsService _settingsService;
        /// <summary>
        /// Decrypts the stored service account password, keyed by tenant ID.
        /// </summary>
        private IPasswordEncrptionService _passwordEncryptionService;

        /// <summary>
        /// Every dependency is resolved from the service locator when the object is constructed.
        /// </summary>
        public LDAPUserValidator()
        {
            this._settingsService = NorbeVex.Library.ServiceLocator.Resolve<IClientSettingsService>();
            this._userService = NorbeVex.Library.ServiceLocator.Resolve<NorbeVex.ServiceContracts.UserManagement.IUserDetailsService>();
            this._tenantService = NorbeVex.Library.ServiceLocator.Resolve<NorbeVex.ServiceContracts.TenantManagement.ITenantService>();
            this._roleMapper = NorbeVex.Library.ServiceLocator.Resolve<IRoleMapper>();
            this._passwordEncryptionService = NorbeVex.Library.ServiceLocator.Resolve<IPasswordEncrptionService>();
        }

        public async Task<CelloAuthenticationContext> ValidateUserDetails(string userName, string password, string companyCode, string tenantId)
        {


            // A company code is required even when a tenant ID is supplied.
            if (string.IsNullOrEmpty(companyCode))
            {
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));
            }

            // With no tenant ID, the company code is looked up and its TenantCode becomes the ID
            // used for settings and password decryption.
            if (string.IsNullOrEmpty(tenantId))
            {
                var tenant = _tenantService.GetTenantDetailsByTenantCodeString(companyCode);
                if (tenant == null || string.IsNullOrEmpty(tenant.TenantCode))
                {
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidTenantId"));
                }

                tenantId = tenant.TenantCode;
            }

            try
            {
                if (string.IsNullOrEmpty(tenantId))
                {
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidTenantId"));
                }


                ClientSettings clientSettings = this._settingsService.Get(tenantId);

                // A missing key is rejected here. An empty value gives the same message, but only
                // after the credential fallbacks below.
                if (!clientSettings.ContainsKey("LDAPConnectionString"))
                {
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidLDAPConnectionInfo"));
                }

                string connectionString = clientSettings.GetValue("LDAPConnectionString");
                string ldapUserName = clientSettings.GetValue("LDAPUserName");
                string ldapUserPassword = clientSettings.GetValue("LDAPUserPassword");


                // Without a configured service account name, the directory bind uses the user's
                // own name. Example: settings with a name but no password bind as that name using
                // the user's password.
                if (string.IsNullOrEmpty(ldapUserName))
                {
                    ldapUserName = userName;
                }

                // Decryption runs only on a non-empty stored value. If the value is absent or
                // decrypts to empty, the fallback below supplies the user's own password.
                if (!string.IsNullOrEmpty(ldapUserPassword))
                {
                    ldapUserPassword = this._passwordEncryptionService.DecryptPassword(tenantId, ldapUserPassword);
                }

                if (string.IsNullOrEmpty(ldapUserPassword))
                {
                    ldapUserPassword = password;

                }
                if (string.IsNullOrEmpty(connectionString))
                {
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidLDAPConnectionInfo"));
                }

                // The user's own password must be non-empty even when service account credentials
                // are configured, since it is what gets validated.
                if (string.IsNullOrEmpty(ldapUserName) || string.IsNullOrEmpty(ldapUserPassword) || string.IsNullOrEmpty(password))
                {
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidLDAPCredentials"));
                }

                List<Claim> redirectClaims = new List<Claim>();
                string uniqueIdentifier = null;
                string displayName = null;

                // The root entry binds with the service account or fallback credentials.
                // TransformAsLDAPUserName reshapes the name against the connection string, both
                // for this bind and for the principal context below.
                using (DirectoryEntry rootDirectory = new DirectoryEntry(connectionString,
                    ldapUserName.TransformAsLDAPUserName(connectionString), ldapUserPassword))
                {
                    // The password check runs first, in its own domain context, so the attribute
                    // search below runs only for users whose credentials validated.
                    using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain,
                        connectionString.LDAPDomainName(), ldapUserName.TransformAsLDAPUserName(connectionString), ldapUserPassword))
                    {
                        bool isUserAutenticated = principalContext.ValidateCredentials(userName, password);

                        if (!isUserAutenticated)
                        {
                            return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_LDAPLoginFailure"));
                        }
                    }

                    // The objectCategory value comes from application settings. The user name is
                    // escaped so that filter metacharacters in it match literally.
                    string searchFilter = string.Format(CultureInfo.InvariantCulture,
                        "(&(objectCategory={0})(sAMAccountName={1}))",
                        AppSettingHelpers.GetValue<string>("objectCategory"), EscapeLdapFilterValue(userName));

                    string[] attributes = new string[]
                    {
                        "objectguid",
                        "SAMAccountName",
                        "memberOf",
                        "cn",
                        "mail"
                    };

                    // A tenant setting replaces the default attribute list entirely. If that list
                    // lacks objectguid or SAMAccountName, the identifier check after the search
                    // rejects the login.
                    if (clientSettings.ContainsKey(SettingAttributeConstants.LdapAttributeCollection))
                    {
                        attributes = JsonSerializerFactory.DeserializeFromString<string[]>(clientSettings[SettingAttributeConstants.LdapAttributeCollection]);
                    }

                    // An attribute with no mapping, or mapped to an empty name, gets the claim
                    // type misc. Several such attributes therefore produce several misc claims.
                    var claimNameMap = AppSettingHelpers.LDAPAttributeClaimMap ?? new Dictionary<string, string>();

                    using (DirectorySearcher searchObject = new DirectorySearcher(rootDirectory,
                        searchFilter,
                        attributes))
                    {
                        // FindOne returns only the first match. With no match, both identifiers
                        // stay unset and the later check rejects the login.
                        SearchResult result = searchObject.FindOne();

                        bool isUserFound = result != null && result.Properties != null;

                        if (isUserFound)
                        {
                            // Only the first value of each attribute is used, except memberOf: a
                            // user in several groups gets one memberOf claim naming them all.
                            foreach (string attribute in attributes)
                            {
                                if (result.Properties.Contains(attribute))
                                {
                                    string claimType = claimNameMap.ContainsKey(attribute) ? claimNameMap[attribute] : string.Empty;

                                    if (string.IsNullOrEmpty(claimType))
                                    {
                                        claimType = "misc";
                                    }

                                    if (attribute.EqualsIgnoreCase("SAMAccountName"))
                                    {
                                        // The display name is the first SAMAccountName value; the
                                        // same value is also added as a claim by the final else
                                        // branch.
                                        displayName = result.Properties[attribute][0] as string;
                                    }

                                    if (attribute.EqualsIgnoreCase("objectguid"))
                                    {
                                        // The raw bytes go to the Guid constructor, which throws
                                        // on a length other than 16; that error lands in the
                                        // general catch. The Guid's text becomes both a claim
                                        // value and the unique identifier.
                                        Guid identifierGuid = new Guid(result.Properties["objectguid"][0] as byte[]);
                                        redirectClaims.Add(new Claim(claimType, identifierGuid.ToString()));
                                        uniqueIdentifier = identifierGuid.ToString();
                                    }
                                    else if (attribute.EqualsIgnoreCase("memberOf"))
                                    {
                                        // All group values are joined with commas into one claim
                                        // value.
                                        redirectClaims.Add(new Claim(claimType, string.Join(",", result.Properties[attribute].OfType<string>())));
                                    }
                                    else
                                    {
                                        redirectClaims.Add(new Claim(claimType, result.Properties[attribute][0] as string));
                                    }
                                }
                            }
                        }
                    }
                }

                // Covers a user who was not found, missing attribute values, and attribute lists
                // lacking either key attribute.
                if (string.IsNullOrEmpty(uniqueIdentifier) || string.IsNullOrEmpty(displayName))
                {
                    return new CelloAuthenticationContext("Invalid User Credentials");
                }

                // The standard name-identifier and name claims are appended after the attribute
                // claims, so they are present whatever the claim map says.
                redirectClaims.Add(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", uniqueIdentifier));
                redirectClaims.Add(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", displayName));


                var authContext = new CelloAuthenticationContext(uniqueIdentifier, displayName);

                authContext.RedirectClaims = redirectClaims;

                // Runs after RedirectClaims is assigned, since DoRoleMapping reads and edits that
                // list in place.
                DoRoleMapping(authContext);

                return authContext;
            }
            catch (UserDetailException ue)
            {
                // Each handler starts logging on a background task that is not awaited, so the
                // reply does not wait for logging. Each specific exception type maps to its own
                // resource message, and the final Exception catch covers every other error,
                // directory errors included.
                Task.Run(() => ExceptionService.HandleException(ue, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserException"));
            }
            catch (LicenseException le)
            {
                Task.Run(() => ExceptionService.HandleException(le, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_LicenseException"));
            }
            catch (UserPasswordExpirationException pe)
            {
                Task.Run(() => ExceptionService.HandleException(pe, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserPasswordExpired"));
            }
            catch (UserDeactivateException de)
            {
                Task.Run(() => ExceptionService.HandleException(de, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserDeactivated"));
            }
            catch (UserLockedOutException ule)
            {
                Task.Run(() => ExceptionService.HandleException(ule, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserAccountLocked"));
            }
            catch (UserPasswordPenultimateFailureAttempt upe)
            {
                Task.Run(() => ExceptionService.HandleException(upe, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserPasswordPenultimateAttempt"));
            }
            catch (Exception ex)
            {
                Task.Run(() => ExceptionService.HandleException(ex, "GlobalExceptionLogger"));
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_LDAPAuthenticationFailed"));
            }
        }

        /// <summary>
        /// Backslash, asterisk, parentheses and NUL become a backslash plus two hex digits, the
        /// escape form of LDAP filter strings; every other character is copied unchanged. Example:
        /// a*(b) becomes a\2a\28b\29. Null or empty input is returned as it is.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(ch); break;
                }
            }
            return builder.ToString();
        }


        /// <summary>
        /// Only the first claim whose type equals the role claim type, ignoring case, is removed,
        /// and the mapper's result is added in its place. Any further role claims are left
        /// unchanged. A role claim can arise here only when the attribute claim map names that
        /// claim type.
        /// </summary>
        private void DoRoleMapping(CelloAuthenticationContext ldapContext)
        {
            if (ldapContext.RedirectClaims != null &&
                            ldapContext.RedirectClaims.Count > 0)
            {
               
                if (ldapContext.RedirectClaims.Any(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", StringComparison.OrdinalIgnoreCase)))
                {
                    var remappedClaim = _roleMapper.MapClaim(ldapContext.RedirectClaims.FirstOrDefault(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", StringComparison.OrdinalIgnoreCase)));
                    ldapContext.RedirectClaims.Remove(ldapContext.RedirectClaims.FirstOrDefault(rc => rc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", StringComparison.OrdinalIgnoreCase)));
                    ldapContext.RedirectClaims.Add(remappedClaim);
                }
            }
        }

        public async Task<CelloAuthenticationContext> ValidateExternalUser(string userId, string companyCode, string tenantId)
        {
            throw new NotImplementedException(String.Format(CultureInfo.InvariantCulture,
                AuthServerResourceManager.GetResourceString("Exception_NotImplemented"), "LDAP", "External User Validation"));
        }

       
    }
}
