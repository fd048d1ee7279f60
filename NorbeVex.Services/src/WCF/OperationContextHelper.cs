/*
 * Loads a caller's user data into the per-operation context. It validates a user by name and
 * tenant or by e-mail, then stores names, ids and tenant, and adds tenant settings, culture, date
 * format, roles and privileges. It also writes the current user context into outgoing message
 * headers, recognises help-page URLs, and picks a response content type from the request's HTTP
 * headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Runtime.Serialization;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.Wcf;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using System.Globalization;

namespace NorbeVex.Services.WCF
{
    internal static class OperationContextHelper
    {
        /// <summary>
        /// Returns null for an empty name without calling the service. A name with a tenant is
        /// looked up within that tenant; without a tenant, the name is treated as an e-mail id.
        /// </summary>
        internal static UserDetails GetUserDetails(string username, string tenantId)
        {
            if (string.IsNullOrEmpty(username))
                return null;

            IUserDetailsService userDetailsService = ServiceLocator.Resolve<IUserDetailsService>();
            if (!string.IsNullOrEmpty(tenantId))
            {
                return userDetailsService.GetUserDetailsByName(username, tenantId);
            }
            else
            {
                return userDetailsService.GetUserDetailsByEmailId(username);
            }
        }

        /// <summary>
        /// Sets the caller and the logged-in user to the same stored user, with no on-behalf-of
        /// session. Throws a FaultException when the user is not found.
        /// </summary>
        internal static void ValidateAndAddToOperationContext(string username, string tenantId)
        {
            UserDetails details = GetUserDetails(username, tenantId);
            if (details == null)
                throw new FaultException("Invalid user.");
            CelloOperationContext.Current.Items.Add("Name", details.MembershipDetails.UserName);
            CelloOperationContext.Current.Items.Add("UserId", details.User.UserId);
            CelloOperationContext.Current.Items.Add("TenantID", details.MembershipDetails.TenantCode);
            // An empty session tenant and OnBehalfOfUser set to false mark a direct call by the
            // user themselves.
            CelloOperationContext.Current.Items.Add("SessionTenantID", string.Empty);
            CelloOperationContext.Current.Items.Add("OnBehalfOfUser", false);
            CelloOperationContext.Current.Items.Add("LoggedInUserId", details.User.UserId);
            CelloOperationContext.Current.Items.Add("LoggedInUserTenantId", details.MembershipDetails.TenantCode);
            CelloOperationContext.Current.Items.Add("LoggedInUserName", details.MembershipDetails.UserName);
            AddRolesAndPrivileges(details.User.UserId, details.MembershipDetails.TenantCode);
        }

        /// <summary>
        /// Copies the header values without any lookup; callers do any needed checks first. Roles
        /// are loaded for the header's UserId and TenantID.
        /// </summary>
        internal static void AddUserIdentityValuesToOperationContext(UserContext userContext)
        {
            CelloOperationContext.Current.Items.Add("Name", userContext.Name);
            CelloOperationContext.Current.Items.Add("UserId", userContext.UserId);
            CelloOperationContext.Current.Items.Add("TenantID", userContext.TenantID);
            CelloOperationContext.Current.Items.Add("SessionTenantID", userContext.SessionTenantID);
            CelloOperationContext.Current.Items.Add("OnBehalfOfUser", userContext.OnBehalfOfUser);
            CelloOperationContext.Current.Items.Add("LoggedInUserId", userContext.LoggedInUserId);
            CelloOperationContext.Current.Items.Add("LoggedInUserTenantId", userContext.LoggedInUserTenantId);
            CelloOperationContext.Current.Items.Add("LoggedInUserName", userContext.LoggedInUserName);
            AddRolesAndPrivileges(userContext.UserId, userContext.TenantID);
        }

        /// <summary>
        /// Null or empty dictionaries add nothing.
        /// </summary>
        internal static void AddAdditionalProperties(Dictionary<string, string> additionalProperties)
        {
            if (additionalProperties != null && additionalProperties.Count > 0)
            {
                CelloOperationContext.Current.Items.Add("AdditionalProperties", additionalProperties);
            }
        }

        /// <summary>
        /// Adds tenant settings, culture and date format when the tenant has settings. Then adds
        /// roles and privileges, but only when the user has at least one role in the tenant.
        /// </summary>
        internal static void AddRolesAndPrivileges(string userId, string tenantId)
        {
            // Getting the settings and attributes and adding it to the CelloOperationContext.Current
            var tenantSettings = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);

            if (tenantSettings != null)
            {
                // The shared key is stored encrypted and decrypted before it goes into the
                // context. A missing or empty value adds no "WCFSharedKey" item.
                if (tenantSettings.Setting.Attributes.ContainsKey("WCFSharedKey") && !string.IsNullOrEmpty(tenantSettings.Setting.Attributes["WCFSharedKey"]))
                {
                    var password = ServiceLocator.Resolve<Library.Encryption.IPasswordEncrptionService>().DecryptPassword(UserIdentity.TenantID, tenantSettings.Setting.Attributes["WCFSharedKey"]);
                    CelloOperationContext.Current.Items.Add("WCFSharedKey", password);

                }
                // The full attribute dictionary is exposed to the operation as "TenantSettings".
                CelloOperationContext.Current.Items.Add("TenantSettings", tenantSettings.Setting.Attributes);
               
                // The tenant's language sets both culture and UI culture for the thread running
                // the operation.
                if (tenantSettings.Setting.Attributes.ContainsKey("Language"))
                {
                    var Language = tenantSettings.Setting.Attributes["Language"];

                    Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Language);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Language);
                }

                //Adding date format to the operation context
                if (tenantSettings.Setting.Attributes.ContainsKey("DateFormat"))
                {
                    ContextHelper.SetDateFormat(tenantSettings.Setting.Attributes["DateFormat"]);
                }
            }

            var roleNames = ServiceLocator.Resolve<IRoleService>().GetUserRolesForTenant(userId, tenantId);

            // Without roles, neither "Roles" nor "Privileges" is added.
            if (roleNames == null || roleNames.Length == 0)
            {
                return;
            }

            // The product-admin role gets a separate flag in addition to appearing in "Roles".
            if (roleNames.Contains("GR$Product_Admin"))
            {
                CelloOperationContext.Current.Items.Add("ProductAdminPrivilege", true);
            }

            CelloOperationContext.Current.Items.Add("Roles", roleNames);
            // Privileges are looked up for all of the user's roles at once.
            var privileges = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegeNames(tenantId, roleNames);

            // A null result becomes an empty list, so "Privileges" is always an array once roles
            // exist.
            if (privileges == null)
                privileges = new List<string>();

            CelloOperationContext.Current.Items.Add("Privileges", privileges.ToArray());
        }

        /// <summary>
        /// Adds the user context to message header.
        /// </summary>
        /// <param name="request">The request.</param>
        internal static void AddUserContextToMessageHeader(Message request)
        {
            // Builds the outgoing header from the current context through
            // UserContext.GetUserContext.
            var user = new UserContext().GetUserContext();
            // The identity header is written only when UserId, Name and TenantID are all set. The
            // Scopes header below is added independently of it.
            if (!string.IsNullOrEmpty(user.UserId) &&
                !string.IsNullOrEmpty(user.Name) &&
                  !string.IsNullOrEmpty(user.TenantID))
            {
                Type dataContractType = typeof(UserContext);
                DataContractSerializer userSerializer = new DataContractSerializer(dataContractType, dataContractType.Name, dataContractType.Namespace, new List<Type> { dataContractType });
                MessageHeader userIdentity = MessageHeader.CreateHeader(dataContractType.Name, dataContractType.Namespace, user, userSerializer);
                request.Headers.Add(userIdentity);
            }

            // Uses the same name and namespace that AfterReceiveRequest looks for.
            if (user.AdditionalProperties != null && user.AdditionalProperties.Count > 0)
            {
                MessageHeader additionalProperties = MessageHeader.CreateHeader("Scopes", "https://tempuri.org/scopes", user.AdditionalProperties);
                request.Headers.Add(additionalProperties);
            }

        }

        /// <summary>
        /// Strips the listen path from the request path and checks for "/help". For example, listen
        /// "/svc/a.svc" and request "/svc/a.svc/Help/x" leave "/Help/x", which matches regardless
        /// of case.
        /// </summary>
        internal static bool CheckHelpUrl(string listenUrl, string requestUrl)
        {
            if (requestUrl.Replace(listenUrl, string.Empty).StartsWith("/help", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Picks the response type from Accept, then Content-Type, then "text/xml", always in lower
        /// case. For example, "Application/JSON" becomes "application/json".
        /// </summary>
        internal static string GetResponseTypeFromRequestMessage()
        {

            // Without an operation, a request context, or HTTP request properties, the default
            // "text/xml" is returned.
            if (OperationContext.Current == null || OperationContext.Current.RequestContext == null || !((OperationContext.Current.RequestContext.RequestMessage.Properties.ContainsKey(HttpRequestMessageProperty.Name))))
            {
                return "text/xml";
            }
            var requestProperty = OperationContext.Current.RequestContext.RequestMessage.Properties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            return (requestProperty.Headers[HttpRequestHeader.Accept] ?? requestProperty.Headers[HttpRequestHeader.ContentType] ?? "text/xml").ToLowerInvariant();
        }
    }
}
