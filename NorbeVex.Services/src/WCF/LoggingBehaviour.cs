/*
 * Carries the caller's identity across WCF calls and authenticates REST requests. On the client
 * side, MessageInspector writes the current user context and the "Scopes" properties into SOAP
 * headers. On the service side, the same inspector reads those headers back, checks them against
 * the transport identity when there is one, and otherwise derives the user from the authenticated
 * name, filling the per-operation context through OperationContextHelper. LoggingEndpointBehavior
 * installs that inspector and an error handler, and LoggingBehaviorExtensionElement exposes it to
 * configuration. For REST, RestAuthentication validates credentials and sets a "tenant/user"
 * principal, RestAuthorizationPolicy copies that principal into the security evaluation, and
 * RestAuthorization splits it to load the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using NorbeVex.Library;
using NorbeVex.Library.Wcf;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace NorbeVex.Services.WCF
{
    #region MessageInspector
    /// <summary>
    /// Serves both sides of a call: BeforeSendRequest runs on clients and AfterReceiveRequest on
    /// services, and each header the client writes is read back under the same name and namespace.
    /// The class holds no fields, so one instance can serve every message on an endpoint.
    /// </summary>
    public class MessageInspector : IDispatchMessageInspector, IClientMessageInspector
    {

        public MessageInspector()
        {
        }

        /// <summary>
        /// Fills the operation context before the service operation runs. It handles the optional
        /// Scopes header first and then the identity, which comes from a complete UserContext
        /// header or else from the authenticated caller's name.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {

            Type dataContractType = typeof(UserContext);
            var additionalPropertyType = typeof(Dictionary<string, string>);

            //Bug #56552: Additional Properties added not been extracted from Soap header
            int scopes = request.Headers.FindHeader("Scopes", "https://tempuri.org/scopes");
            // FindHeader gives a negative index when the header is absent, so requests without
            // Scopes skip this block.
            if (scopes >= 0)
            {
                // The root name and namespace given to the serializer must match the header
                // element, or GetHeader cannot deserialize it.
                DataContractSerializer additionalPropertySerializer = new DataContractSerializer(additionalPropertyType, "Scopes", "https://tempuri.org/scopes");
                var additionalProperties = request.Headers.GetHeader<Dictionary<string, string>>(scopes, additionalPropertySerializer);
                // An empty dictionary adds nothing, so the "AdditionalProperties" item appears
                // only when there is at least one entry.
                if (additionalProperties != null && additionalProperties.Count > 0)
                {
                    OperationContextHelper.AddAdditionalProperties(additionalProperties);
                }
            }

            // The header is looked up by the UserContext type's own name and namespace, the same
            // pair AddUserContextToMessageHeader uses when it writes it.
            int index = request.Headers.FindHeader(dataContractType.Name, dataContractType.Namespace);

            if (index >= 0)
            {

                DataContractSerializer userSerializer = new DataContractSerializer(dataContractType, dataContractType.Name, dataContractType.Namespace);
                var userIdentity = request.Headers.GetHeader<UserContext>(index, userSerializer);

                // A header counts only when it carries both Name and TenantID. A header missing
                // either one is treated as if it were absent.
                if (userIdentity != null && !string.IsNullOrEmpty(userIdentity.Name) && !string.IsNullOrEmpty(userIdentity.TenantID))
                {
                    // When the transport also authenticated the caller, the header is
                    // cross-checked against stored user data. Without a transport identity, the
                    // header values are taken as they are.
                    if (OperationContext.Current.ServiceSecurityContext != null && OperationContext.Current.ServiceSecurityContext.PrimaryIdentity != null)
                    {
                        // The tenant used for the lookup depends on SessionTenantID. If
                        // SessionTenantID is empty, the lookup uses TenantID; if it is set, the
                        // lookup uses LoggedInUserTenantId instead.
                        var userDetails = OperationContextHelper.GetUserDetails(userIdentity.Name, string.IsNullOrEmpty(userIdentity.SessionTenantID) ? userIdentity.TenantID : userIdentity.LoggedInUserTenantId);
                        // The user id stored for that name and tenant must equal the header's
                        // UserId, ignoring case. For example, "ABC" matches "abc", but a different
                        // id or an unknown user rejects the call.
                        if (userDetails == null || !userDetails.User.UserId.Equals(userIdentity.UserId, StringComparison.OrdinalIgnoreCase))
                        {
                            // Throwing here aborts the request before the operation runs, and the
                            // operation context gets none of the header values.
                            throw new UnauthorizedAccessException("Invalid credentials passed in the UserContext Header!");
                        }
                    }
                    // Copies every header field into the context and then loads tenant settings,
                    // roles and privileges for the header's UserId and TenantID.
                    OperationContextHelper.AddUserIdentityValuesToOperationContext(userIdentity);

                }
                else
                {
                    // A header without Name or TenantID falls back to the caller's authenticated
                    // name, the same path as a request with no header.
                    AddUserDetailsToOperationContext();
                }
            }
            else
            {
                AddUserDetailsToOperationContext();
            }



            // No correlation state is needed because BeforeSendReply does nothing with it.
            return null;

        }

        /// <summary>
        /// Derives user and tenant from the authenticated name. It prefers the WCF security context
        /// and falls back to the ASP.NET user when one is available.
        /// </summary>
        private static void AddUserDetailsToOperationContext()
        {
            string username = string.Empty;
            if (OperationContext.Current.ServiceSecurityContext != null && OperationContext.Current.ServiceSecurityContext.PrimaryIdentity != null)
            {
                username = OperationContext.Current.ServiceSecurityContext.PrimaryIdentity.Name;
            }
            else if (System.Web.HttpContext.Current != null)
            {
                username = System.Web.HttpContext.Current.User.Identity.Name;
            }
            else
            {
                // With neither identity source, the operation context is left without user values.
                return;
            }

            string tenant = null;
            string user = username;

            string[] tenantDetails = username.Split('/', '\\');
            if (tenantDetails.Length == 2)
            {
                tenant = tenantDetails[0];
                user = tenantDetails[1];
            }

            if (!string.IsNullOrEmpty(tenant))
            {
                Guid tenantId;
                // A GUID is taken to be the tenant id already. Any other value is converted from a
                // tenant code, so "acme" becomes whatever id the tenant service maps it to.
                if (!Guid.TryParse(tenant, out tenantId))
                {
                    // By default the tenant key will be treated as the Tenant Code
                    ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
                    tenant = tenantService.GetTenantIdFromTenantCode(tenant);
                }
            }

            // With a null tenant, the user is looked up by e-mail id. A user who is not found
            // raises a FaultException.
            OperationContextHelper.ValidateAndAddToOperationContext(user, tenant);
        }


        /// <summary>
        /// Replies pass through unchanged, and the null correlation state from AfterReceiveRequest
        /// is ignored.
        /// </summary>
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {

        }
        /// <summary>
        /// Outgoing client calls carry the current user context so the service-side
        /// AfterReceiveRequest can rebuild it.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            OperationContextHelper.AddUserContextToMessageHeader(request);
            // It seems fine to return a null correlation state.
            return null;
        }
    }
    #endregion
    #region LoggingBehavior
    /// <summary>
    /// On clients, this behavior adds a MessageInspector to outgoing calls. On services, it adds
    /// one to incoming requests along with an error handler.
    /// </summary>
    public class LoggingEndpointBehavior :
   IEndpointBehavior
    {
        #region IEndpointBehavior Members
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Create a protocol extension message inspector.
            MessageInspector inspector = new MessageInspector();
            // Add the message inspector to the end point.
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint,
           EndpointDispatcher endpointDispatcher)
        {
            // Create a protocol extension message inspector.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageInspector());
            // The error handler is attached to the channel dispatcher, so it handles errors from
            // that channel rather than from one operation.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new CelloWCFErrorHandler());
        }
        public void Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion
    }

    /// <summary>
    /// Each of the three IServiceBehavior members has an empty body, so applying this behavior
    /// leaves the service description and host as they are.
    /// </summary>
    public class LoggingServiceBehavior : IServiceBehavior
    {
        public void AddBindingParameters(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {

        }

        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {

        }

        public void Validate(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {

        }
    }


    /// <summary>
    /// Lets configuration files attach LoggingEndpointBehavior. BehaviorType and CreateBehavior
    /// must name the same type.
    /// </summary>
    public class LoggingBehaviorExtensionElement :
   BehaviorExtensionElement
    {
        #region BehaviorExtensionElement Members
        public override Type BehaviorType
        {
            get
            {
                return typeof(LoggingEndpointBehavior);
            }
        }
        protected override object CreateBehavior()
        {
            return new LoggingEndpointBehavior();
        }
        #endregion
    }
    #endregion


    #region RestAuthorization

    /// <summary>
    /// Authorizes REST calls by splitting the current thread principal's name into tenant and user
    /// and loading that user into the operation context.
    /// </summary>
    public class RestAuthorization : ServiceAuthorizationManager
    {
        /// <summary>
        /// Keeps the default access check unchanged; the decision for REST calls is made in
        /// CheckAccess.
        /// </summary>
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            return base.CheckAccessCore(operationContext);
        }
        /// <summary>
        /// Help pages are allowed without a user. For any other request, the principal name must
        /// have exactly two "/"-separated parts, such as "tenantId/user1", which matches the form
        /// RestAuthentication sets.
        /// </summary>
        public override bool CheckAccess(OperationContext operationContext, ref System.ServiceModel.Channels.Message message)
        {
            // Publishes the thread principal in the authorization context's properties under
            // "Principal".
            operationContext.ServiceSecurityContext.AuthorizationContext.Properties["Principal"] =
                         Thread.CurrentPrincipal;

            // Only the host's first base address is used as the service root for the help-page
            // test.
            string listenUrl = operationContext.Host.BaseAddresses[0].AbsolutePath;
            string requestUrl = operationContext.IncomingMessageProperties.Via.AbsolutePath;

            // Requests for the service's help pages are authorized without loading any user.
            if (OperationContextHelper.CheckHelpUrl(listenUrl, requestUrl))
                return true;

            // Only "/" separates the parts here. A name using "\" gives a single part, so the
            // request is refused.
            string[] userNames = Thread.CurrentPrincipal.Identity.Name.Split('/');
            if (userNames.Length == 2)
            {
                string companyCode = userNames[0];
                // The first part is passed as the tenant id. An unknown user throws a
                // FaultException instead of returning false.
                OperationContextHelper.ValidateAndAddToOperationContext(userNames[1], companyCode);
                return true;
            }
            // Names without exactly one "/" are refused.
            return false;
        }

    }
    #endregion


    #region RestAuthentication

    /// <summary>
    /// Authenticates REST requests from HTTP values. The identity it creates has the form
    /// "tenant/user", which RestAuthorization later splits.
    /// </summary>
    public class RestAuthentication : ServiceAuthenticationManager
    {
        /// <summary>
        /// Two credential sets are accepted: username, password and companycode; or username,
        /// wcfsharedkey and tenantid. Help URLs skip both checks. On success, the incoming policies
        /// are returned unchanged; on failure, the method returns null.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<System.IdentityModel.Policy.IAuthorizationPolicy> Authenticate(System.Collections.ObjectModel.ReadOnlyCollection<System.IdentityModel.Policy.IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {
            if (OperationContextHelper.CheckHelpUrl(listenUri.AbsolutePath, System.Web.HttpContext.Current.Request.Url.AbsolutePath))
                return authPolicy;

            var userService = ServiceLocator.Resolve<IUserDetailsService>();

            string username = GetValueFromHttpContext("username");
            string password = GetValueFromHttpContext("password");
            string companycode = GetValueFromHttpContext("companycode");
            string tenantId = GetValueFromHttpContext("tenantid");
            string wcfsharedkey = GetValueFromHttpContext("wcfsharedkey");

            // If username, password and companycode are all present, only this set is tried. When
            // that validation fails, the shared-key set is not checked even if it was also
            // supplied.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(companycode))
            {
                if (userService.ValidateUser(username, password, companycode))
                {
                    // A supplied tenantid value is overwritten by the id resolved from the company
                    // code.
                    tenantId = GetTenantId(companycode);
                    SetOperationContext(message, username, tenantId);
                    return authPolicy;
                }
            }
            else if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(wcfsharedkey) && !string.IsNullOrEmpty(tenantId))
            {
                // The shared key and tenant id are checked together. The tenant id is used in the
                // principal as given, without resolving a code.
                if (userService.ValidateWCFUser(username, wcfsharedkey, tenantId))
                {
                    SetOperationContext(message, username, tenantId);
                    return authPolicy;
                }
            }
            // Neither credential set was complete and valid, so no policies are returned.
            return null;
        }

        /// <summary>
        /// Stores the principal on the message so that RestAuthorizationPolicy can read it back,
        /// and also on the current thread so that RestAuthorization.CheckAccess can read it. The
        /// name is the tenant id, a slash, then the user.
        /// </summary>
        private static void SetOperationContext(Message message, string username, string tenantId)
        {
            var principal = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(tenantId + "/" + username), null);
            message.Properties["Principal"] = principal;
            Thread.CurrentPrincipal = principal;
        }

        /// <summary>
        /// A request header wins over other request values. When there is no header, the
        /// HttpRequest indexer searches the query string, form, cookies and server variables.
        /// </summary>
        private static string GetValueFromHttpContext(string key)
        {
            return System.Web.HttpContext.Current.Request.Headers[key] ?? System.Web.HttpContext.Current.Request[key];
        }

        /// <summary>
        /// Converts a company code to a tenant id through the tenant service.
        /// </summary>
        private static string GetTenantId(string companycode)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            return tenantService.GetTenantIdFromTenantCode(companycode);
        }
    }

    #endregion


    #region RestauthorizationPolicy

    /// <summary>
    /// Moves the principal that RestAuthentication stored on the message into the WCF authorization
    /// evaluation, so the operation's security context reflects it.
    /// </summary>
    public class RestAuthorizationPolicy : System.IdentityModel.Policy.IAuthorizationPolicy
    {
        private Guid id;

        #region IAuthorizationPolicy Members

        public RestAuthorizationPolicy()
        {
            // Each instance gets its own random id, which Id returns as a string.
            this.id = Guid.NewGuid();
        }

        /// <summary>
        /// The "Principal" and "Identities" entries are what WCF reads to build the security
        /// context. Returning true marks evaluation as complete after one pass, whether or not a
        /// principal was found.
        /// </summary>
        public bool Evaluate(System.IdentityModel.Policy.EvaluationContext evaluationContext, ref object state)
        {
            // The principal is present only when RestAuthentication stored it in the message
            // properties; otherwise the evaluation context is left as it is.
            var principal = OperationContext.Current.IncomingMessageProperties["Principal"] as System.Security.Principal.IPrincipal;
            if (principal != null)
            {
                evaluationContext.Properties["Principal"] = principal;
                evaluationContext.Properties["PrimaryIdentity"] = principal.Identity;
                evaluationContext.Properties["Identities"] = new List<System.Security.Principal.IIdentity>() { principal.Identity };
            }
            return true;
        }

        /// <summary>
        /// The policy presents itself as issued by the built-in System claim set.
        /// </summary>
        public System.IdentityModel.Claims.ClaimSet Issuer
        {
            get
            {
                return System.IdentityModel.Claims.ClaimSet.System;
            }
        }


        #endregion

        #region IAuthorizationComponent Members

        public string Id
        {
            get
            {
                return this.id.ToString();
            }
        }

        #endregion
    }

    #endregion

    #region SecretKeyClientValidator

    public class SecretKeyClientValidator : UserNamePasswordValidator
    {
        /// <summary>
        /// Returning normally accepts the caller. Any failure, including license, deactivation and
        /// lock-out errors, surfaces as a SecurityTokenException.
        /// </summary>
        public override void Validate(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                throw new SecurityTokenException("username and passowrd are required!");

            string tenantId = null;
            string encodedUserName = username;

            // "t1/user1" gives tenant "t1" and user "user1". Without exactly one separator, the
            // whole name is the user and the tenant is null.
            string[] tenantDetails = username.Split('/', '\\');
            if (tenantDetails.Length == 2)
            {
                tenantId = tenantDetails[0];
                encodedUserName = tenantDetails[1];
            }

            IUserDetailsService userDetailsService = ServiceLocator.Resolve<IUserDetailsService>();
            try
            {
                // The password is passed to ValidateWCFUser as the shared key.
                if (userDetailsService.ValidateWCFUser(encodedUserName, password, tenantId))
                {
                    return;
                }
            }
            catch (LicenseException licEx)
            {
                // License, deactivation and lock-out failures keep their original message but
                // change to the exception type WCF expects from a validator.
                throw new SecurityTokenException(licEx.Message);
            }
            catch (UserDeactivateException userDeactEx)
            {
                throw new SecurityTokenException(userDeactEx.Message);
            }
            catch (UserLockedOutException usrLocked)
            {
                throw new SecurityTokenException(usrLocked.Message);
            }

            // Reached when ValidateWCFUser returns false.
            throw new SecurityTokenException("Invalid username and password");
        }
    }

    #endregion
}
