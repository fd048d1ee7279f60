/*
 * Manages per-tenant service endpoint metadata and calls the remote service an endpoint describes.
 * Every management operation resolves ICelloServiceEndpointDAL from DALImplementationFactory.
 * Lookups by id or name try EndpointCacheService first and fill it from the DAL on a miss, and
 * add, update and delete keep both cache keys in step with the store. Invocation finds an endpoint
 * by id or name and then takes one of two paths. The SOAP path builds client credentials, may
 * fetch an STS token and may pass the input through a message modifier; the REST path uses
 * RestWebServiceClient. Database failures are logged under one exception policy and rethrown as
 * CelloServiceEndpointException, and list, add, edit and delete first check a named privilege.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using NorbeVex.Integration.DAL;
using NorbeVex.Integration.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Security = System.Security.Cryptography;

#endregion

/// <summary>
/// NorbeVex.Integration.Services namespace.
/// </summary>
namespace NorbeVex.Integration.Services
{
    /// <summary>
    /// Manager class for service endpoint management
    /// </summary>    
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class CelloServiceEndpointManager : ICelloServiceEndpointManager
    {
        /// <summary>
        /// Exception policy name passed to ExceptionService.HandleException for each DbException
        /// caught below, before it is rethrown wrapped in CelloServiceEndpointException.
        /// </summary>
        private const string policyName = "GlobalExceptionLogger";

        #region Service related methods

        /// <summary>
        /// Invokes the service using the endpoint id.
        /// </summary>
        /// <param name="serviceEndpointId">The service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Output xml string.</returns>
        public string InvokeServiceById(string serviceEndpointId, string tenantId, string inputXml)
        {
            // Uses the cached lookup, which drops a cached entry whose TenantId differs from
            // tenantId and reads from the DAL instead.
            CelloServiceEndpoint endpointDetails = GetServiceEndpoint(serviceEndpointId, tenantId);

            // A missing endpoint and one with an empty address get the same error, so
            // InvokeService is only reached here with an address present.
            if (endpointDetails == null || string.IsNullOrEmpty(endpointDetails.EndpointAddress))
            {
                throw new CelloServiceEndpointException(string.Format(CultureInfo.InvariantCulture, "Service endpoint metadata not found for the given endpoint id - {0}!", serviceEndpointId));
            }

            return InvokeService(endpointDetails, inputXml);
        }

        /// <summary>
        /// Invokes the service using the endpoint name.
        /// </summary>
        /// <param name="serviceEndpointName">Name of the service endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>
        /// Output xml string.
        /// </returns>
        public string InvokeServiceByName(string serviceEndpointName, string tenantId, string inputXml)
        {
            // The name lookup is cached under name and tenant together, so it needs no separate
            // tenant check like the id lookup does.
            CelloServiceEndpoint endpointDetails = GetServiceEndpointByName(serviceEndpointName, tenantId);

            if (endpointDetails == null || string.IsNullOrEmpty(endpointDetails.EndpointAddress))
            {
                throw new CelloServiceEndpointException(string.Format(CultureInfo.InvariantCulture, "Service endpoint metadata not found for the given endpoint Name - {0}!", serviceEndpointName));
            }

            return InvokeService(endpointDetails, inputXml);
        }


        /// <summary>
        /// Invokes the service.
        /// </summary>
        /// <param name="endpointDetails">The endpoint details.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns>Output xml string.</returns>
        public string InvokeService(CelloServiceEndpoint endpointDetails, string inputXml)
        {
            // These guards also cover direct callers of InvokeService, who skip the lookups and
            // checks in InvokeServiceById and InvokeServiceByName.
            Guard.Null("endpointDetails", endpointDetails);
            Guard.Null("endpointDetails.EndpointAddress", endpointDetails.EndpointAddress, true);
            // SOAP takes precedence: when both SoapMetadata and RestMetadata are set, only the
            // SOAP service is called.
            if (endpointDetails.SoapMetadata != null)
            {
                return InvokeSoapService(endpointDetails.EndpointAddress, endpointDetails.TenantId,
                    endpointDetails.SoapMetadata, inputXml);
            }

            if (endpointDetails.RestMetadata != null)
            {
                return InvokeRestService(endpointDetails.EndpointAddress, endpointDetails.RestMetadata, inputXml);
            }

            // Reached only when both metadata objects are null, a case ValidateEndpointMetadata
            // rejects on add and update; the caller then gets an empty string rather than an
            // error.
            return string.Empty;
        }


        /// <summary>
        /// Invokes the REST service.
        /// </summary>
        private static string InvokeRestService(string endpointAddress, RestMetadata restMetadata, string inputXml)
        {
            // A new client is built for every call and holds only the address and metadata, so
            // nothing carries over between invocations.
            RestWebServiceClient webServiceClient = new RestWebServiceClient(endpointAddress, restMetadata);
            return webServiceClient.Invoke(inputXml);
        }


        /// <summary>
        /// Invoke soap service
        /// </summary>
        private static string InvokeSoapService(string endpointAddress, string tenantId, SoapMetadata soapDetails, string inputXml)
        {
            // The SOAP action is checked again because InvokeService can receive metadata that
            // never passed through ValidateEndpointMetadata.
            Guard.Null("endpointDetails.SoapAction", soapDetails.SoapAction, true);
            SecurityToken token = null;
            MessageHeaders responseHeaders = null;

            // Credentials are built once and reused for the token request, the modifier call and
            // the main call.
            ClientCredentials credentials = FormClientCredentials(tenantId, soapDetails);

            // Token choice: with both STS and realm addresses a federated token is requested, with
            // the STS address alone a plain STS token, and with no STS address the token stays
            // null when passed on.
            if (!string.IsNullOrEmpty(soapDetails.StsEndpointAddress) && !string.IsNullOrEmpty(soapDetails.RealmAddress))
            {
                token = TokenServiceHelper.GetFederatedSecurityToken
                    (endpointAddress,
                    soapDetails.RealmAddress,
                    soapDetails.StsEndpointAddress,
                    credentials,
                    soapDetails.SecurityKeyType,
                    soapDetails.EstablishSecurityContext,
                    soapDetails.NegotiateServiceCredential
                );
            }
            else if (!string.IsNullOrEmpty(soapDetails.StsEndpointAddress))
            {
                token = TokenServiceHelper.GetSecurityToken
                (endpointAddress,
                soapDetails.StsEndpointAddress, credentials,
                soapDetails.SecurityKeyType
                );
            }

            // With a message modifier address set, the input goes to that service first and its
            // output replaces inputXml, so the endpoint receives the modified message.
            if (!string.IsNullOrEmpty(soapDetails.MessageModifierAddress))
            {
                DynamicWebServiceClient inputClient
                    = new DynamicWebServiceClient(new Uri(soapDetails.MessageModifierAddress), "http://tempuri.org/Modify", inputXml);
                inputXml = inputClient.InvokeService(token, credentials, soapDetails.SecurityKeyType,
                    soapDetails.EstablishSecurityContext, soapDetails.NegotiateServiceCredential);

                // Headers returned by the modifier are handed to the main call; without a modifier
                // they stay null.
                responseHeaders = inputClient.ResponseHeaders;
            }

            // new Uri throws UriFormatException on a malformed address; the address format is
            // checked by ValidateEndpointMetadata only when the endpoint is saved.
            DynamicWebServiceClient webServiceClient
                    = new DynamicWebServiceClient(new Uri(endpointAddress), soapDetails.SoapAction, inputXml, responseHeaders);

            return webServiceClient.InvokeService(token, credentials, soapDetails.SecurityKeyType,
                soapDetails.EstablishSecurityContext, soapDetails.NegotiateServiceCredential);
        }

        /// <summary>
        /// Forms the client credentials.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="soapDetails">The soap details.</param>
        private static ClientCredentials FormClientCredentials(string tenantId, SoapMetadata soapDetails)
        {
            // Starts from empty credentials; for CredentialType.None and any unlisted value no
            // user name is set, and only the service certificate below may be added.
            ClientCredentials credentials = new ClientCredentials();

            switch (soapDetails.CredentialType)
            {
                case CredentialType.UserName:
                    // The stored user name and password are used only when both are present; if
                    // either is empty the current user's identity is used instead.
                    if (!string.IsNullOrEmpty(soapDetails.UserName) &&
                        !string.IsNullOrEmpty(soapDetails.Password))
                    {
                        credentials.UserName.UserName = soapDetails.UserName;
                        // ValidateEndpointMetadata stores the password encrypted, so it is
                        // decrypted here just before use.
                        credentials.UserName.Password = soapDetails.Password.Decrypt();
                    }
                    else
                    {
                        // The fallback user name is tenant code, slash, user name, e.g. tenant
                        // code T01 and user user1 give T01/user1, with the password taken from the
                        // user's membership details.
                        credentials.UserName.UserName = GetTenantCode(UserIdentity.TenantID) + "/" + UserIdentity.Name;
                        credentials.UserName.Password = GetUserPassword(UserIdentity.UserId);
                    }
                    break;
                // Unlike the UserName fallback, this builds the name from the raw tenant id rather
                // than the tenant code and uses the user's shared key as the password.
                case CredentialType.CelloSharedKey:
                    credentials.UserName.UserName = UserIdentity.TenantID + "/" + UserIdentity.Name;
                    credentials.UserName.Password = UserIdentity.WCFSharedKey;
                    break;
                default:
                    break;
            }

            // The certificate is stored as Base64 text; bad data throws FormatException or
            // CryptographicException here, and ValidateEndpointMetadata checks the certificate
            // only when CredentialType is not None.
            if (!string.IsNullOrEmpty(soapDetails.ServiceCertificate))
            {
                byte[] certificateValue = Convert.FromBase64String(soapDetails.ServiceCertificate);
                Security.X509Certificates.X509Certificate2 serviceCert = new Security.X509Certificates.X509Certificate2(certificateValue);

                credentials.ServiceCertificate.DefaultCertificate = serviceCert;
            }
            return credentials;
        }

        // Helper method to get the tenant name for the given tenant id.
        private static string GetTenantCode(string tenantId)
        {
            // The tenant service is resolved and queried on every call; nothing is cached here.
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();

            //We're fetching tenants details in Cello context.
            Tenant tenant = tenantService.GetTenantDetailsByTenantId(tenantId, null);

            return tenant.TenantDetails.TenantCodeString;
        }

        // Helper method to get the password for the user.
        private static string GetUserPassword(string userId)
        {
            //We're fetching user details in Cello context.
            IUserDetailsService userDetailsService = ServiceLocator.Resolve<IUserDetailsService>();
            // The membership password is returned as read and becomes the SOAP password unchanged.
            return userDetailsService.GetUserDetailsByUserId(userId).MembershipDetails.Password;
        }

        #endregion


        #region Service endpoint management

        /// <summary>
        /// Get service endpoint metadata for the given endpoint name and tenant id.
        /// </summary>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        public CelloServiceEndpoint GetServiceEndpointByName(string name, string tenantId)
        {
            Guard.Null("tenantId", tenantId);

            Guard.Null("name", name);

            try
            {
                // The cache key combines name and tenant and is upper-cased, so this lookup
                // ignores case on both.
                CelloServiceEndpoint endpoint = EndpointCacheService.Get(name, tenantId);

                if (endpoint == null)
                {
                    ICelloServiceEndpointDAL celloServiceEndpointDAL
                            = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                    endpoint = celloServiceEndpointDAL.GetServiceEndpointByName(name, tenantId);

                    // Add ignores a null result or one lacking Id, Name or TenantId, so a DAL miss
                    // is not cached and is looked up again on the next call.
                    EndpointCacheService.Add(endpoint);
                }

                return endpoint;
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while fetching service endpoint", dbException);
            }
        }

        /// <summary>
        /// Get service endpoint metadata for the given endpoint id and tenant id.
        /// </summary>
        /// <param name="endpointId">Id of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>NorbeVex.Integration.CelloServiceEndpoint.</returns>
        public CelloServiceEndpoint GetServiceEndpoint(string endpointId, string tenantId)
        {
            Guard.Null("tenantId", tenantId);

            Guard.Null("endpointId", endpointId);

            try
            {
                // The id key holds no tenant, so a cached entry found here may belong to another
                // tenant.
                CelloServiceEndpoint endpoint = EndpointCacheService.Get(endpointId);

                // A cached entry from another tenant, compared ignoring case, is discarded and the
                // DAL is asked with this tenant, so the id cache never returns another tenant's
                // endpoint.
                if (endpoint != null && !string.Equals(endpoint.TenantId, tenantId, StringComparison.OrdinalIgnoreCase))
                {
                    endpoint = null;
                }

                if (endpoint == null)
                {
                    ICelloServiceEndpointDAL celloServiceEndpointDAL
                            = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                    endpoint = celloServiceEndpointDAL.GetServiceEndpointById(endpointId, tenantId);

                    // Caching the DAL result refreshes both the id key and the name key.
                    EndpointCacheService.Add(endpoint);
                }

                return endpoint;
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while fetching service endpoint", dbException);
            }
        }


        /// <summary>
        /// Gets service endpoints for the given tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// Dictionary<String, NorbeVex.Integration.CelloServiceEndpoint>.
        /// </returns>
        public Dictionary<string, CelloServiceEndpoint> GetServiceEndpointByTenantId(string tenantId)
        {
            Guard.Null("tenantId", tenantId);

            // Unlike the single-endpoint lookups, listing requires the View_Endpoint privilege,
            // checked before any DAL call.
            CheckAccess("View_Endpoint", "You do not have permission to view endpoints.");

            try
            {
                ICelloServiceEndpointDAL celloServiceEndpointDAL
                        = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                // An empty name is passed to Search to get the tenant's endpoints; this result
                // never goes through the cache.
                return celloServiceEndpointDAL.Search(string.Empty, tenantId);
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while searching service endpoint", dbException);
            }
        }



        /// <summary>
        /// Add a new service endpoint
        /// </summary>
        /// <param name="endpoint">NorbeVex.Integration.CelloServiceEndpoint object.</param>
        /// <returns>id of endpoint created.</returns>
        public string AddServiceEndpoint(CelloServiceEndpoint endpoint)
        {
            // Validation runs first and may change the endpoint: it fills REST defaults and
            // encrypts a plaintext password before Create stores it.
            ValidateEndpointMetadata(endpoint);

            Guard.Null("endpoint.CreatedBy", endpoint.CreatedBy, true);

            // The privilege check runs after validation, so an unprivileged caller with invalid
            // data gets an argument error rather than UnauthorizedAccessException.
            CheckAccess("Add_Endpoint", "You do not have permission to add endpoints.");

            try
            {
                ICelloServiceEndpointDAL celloServiceEndpointDAL
                        = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                // A null id is passed because the new endpoint has none yet; UpdateServiceEndpoint
                // passes the endpoint's own id instead.
                if (celloServiceEndpointDAL.CheckDuplicateServiceEndpointName(null, endpoint.Name, endpoint.TenantId))
                {
                    throw new CelloServiceEndpointException("Duplicate Service Endpoint name found!");
                }

                // The id comes from the DAL and is written back onto the caller's object before it
                // is cached and returned.
                endpoint.Id = celloServiceEndpointDAL.Create(endpoint);

                // Caching happens only after Create succeeds, so a failed insert leaves the cache
                // unchanged.
                EndpointCacheService.Add(endpoint);

                return endpoint.Id;
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while creating service endpoint", dbException);
            }
        }


        /// <summary>
        /// Update the new service endpoint
        /// </summary>
        /// <param name="endpoint">NorbeVex.Integration.CelloServiceEndpoint object.</param>
        public void UpdateServiceEndpoint(CelloServiceEndpoint endpoint)
        {
            // Validation runs before the Id guard; for an endpoint with an id it reads the stored
            // copy to decide whether the password must be encrypted.
            ValidateEndpointMetadata(endpoint);

            Guard.Null("endpoint.Id", endpoint.Id, true);

            Guard.Null("endpoint.UpdatedBy", endpoint.UpdatedBy, true);

            CheckAccess("Edit_Endpoint", "You do not have permission to update the endpoint.");

            try
            {
                ICelloServiceEndpointDAL celloServiceEndpointDAL
                        = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                // The endpoint's own id goes to the duplicate check, unlike AddServiceEndpoint,
                // which passes null.
                if (celloServiceEndpointDAL.CheckDuplicateServiceEndpointName(endpoint.Id, endpoint.Name, endpoint.TenantId))
                {
                    throw new CelloServiceEndpointException("Duplicate Service Endpoint name found!");
                }

                celloServiceEndpointDAL.Update(endpoint);

                // Add overwrites both cache keys with the updated values.
                EndpointCacheService.Add(endpoint);
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while updating service endpoint", dbException);
            }
        }


        /// <summary>
        /// Deletes the service endpoint.
        /// </summary>
        /// <param name="endpointId">The endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteServiceEndpoint(string endpointId, string tenantId)
        {
            Guard.Null("tenantId", tenantId);
            Guard.Null("endpointId", endpointId);

            CheckAccess("Delete_Endpoint", "You do not have permission to delete the endpoints.");

            try
            {
                // The endpoint is loaded first so its Name is known when removing the name key
                // from the cache, and so a missing endpoint is reported before any delete runs.
                CelloServiceEndpoint endpoint = GetServiceEndpoint(endpointId, tenantId);

                if (endpoint == null)
                {
                    throw new CelloServiceEndpointException("Endpoint details not available for the given endpoint id.");
                }

                ICelloServiceEndpointDAL celloServiceEndpointDAL
                        = (ICelloServiceEndpointDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloServiceEndpointDAL));

                celloServiceEndpointDAL.Delete(endpointId, tenantId);

                // Both the id key and the name-and-tenant key are removed, only after the DAL
                // delete has returned.
                EndpointCacheService.Remove(endpoint.Id, endpoint.Name, endpoint.TenantId);
            }
            catch (DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new CelloServiceEndpointException("Error while deleting service endpoint", dbException);
            }
        }


        /// <summary>
        /// Validates the endpoint metadata.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <exception cref="System.ArgumentNullException">If endpoint object is null.</exception>        
        /// <exception cref="System.ArgumentException">If endpoint object is invalid.</exception>        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Security.Cryptography.X509Certificates.X509Certificate2")]
        private void ValidateEndpointMetadata(CelloServiceEndpoint endpoint)
        {
            // Called by Add and Update before their privilege checks; it throws
            // ArgumentNullException or ArgumentException on bad input and otherwise changes the
            // endpoint in place.
            Guard.Null("endpoint", endpoint);

            Guard.Null("endpoint.Name", endpoint.Name, true);

            Guard.Null("endpoint.EndpointAddress", endpoint.EndpointAddress, true);

            if (!Util.ValidateURL(endpoint.EndpointAddress))
            {
                throw new ArgumentException("Endpoint Address is not in valid url format!");
            }

            // At least one metadata object is required; both may be set, in which case
            // InvokeService uses SOAP.
            if (endpoint.SoapMetadata == null && endpoint.RestMetadata == null)
            {
                throw new ArgumentException("Either SoapMetadata or RestMetada must be specified.");
            }

            if (endpoint.RestMetadata != null)
            {
                // Defaults are filled on the caller's object, so the stored REST metadata carries
                // them.
                endpoint.RestMetadata.FillDefaults();
            }

            if (endpoint.SoapMetadata != null)
            {
                Guard.Null("endpoint.SoapAction", endpoint.SoapMetadata.SoapAction, true);

                // STS and realm addresses are optional, and each is checked only when non-empty.
                if (!string.IsNullOrEmpty(endpoint.SoapMetadata.StsEndpointAddress)
                    && !Util.ValidateURL(endpoint.SoapMetadata.StsEndpointAddress))
                {
                    throw new ArgumentException("STS Endpoint Address is not in valid url format!");
                }

                if (!string.IsNullOrEmpty(endpoint.SoapMetadata.RealmAddress)
                    && !Util.ValidateURL(endpoint.SoapMetadata.RealmAddress))
                {
                    throw new ArgumentException("Realm Address is not in valid url format!");
                }

                // Any credential type other than None requires a service certificate.
                if (endpoint.SoapMetadata.CredentialType != CredentialType.None)
                {
                    if (string.IsNullOrEmpty(endpoint.SoapMetadata.ServiceCertificate))
                    {
                        throw new ArgumentException("Encryption certificate is required!");
                    }

                    try
                    {
                        byte[] certificateValue = Convert.FromBase64String(endpoint.SoapMetadata.ServiceCertificate);
                        // The object is discarded; building it only proves that the Base64 text
                        // holds a loadable certificate.
                        new Security.X509Certificates.X509Certificate2(certificateValue);
                    }
                    catch (Security.CryptographicException cryptographicException)
                    {
                        throw new ArgumentException("Encryption certificate is not valid!", cryptographicException);
                    }
                    catch (FormatException formatException)
                    {
                        throw new ArgumentException("Encryption certificate is not valid!", formatException);
                    }
                }

                // encrypt the password.
                if (!string.IsNullOrEmpty(endpoint.SoapMetadata.Password))
                {
                    // An endpoint without an id is new, so its password is always plaintext and is
                    // encrypted.
                    if (string.IsNullOrEmpty(endpoint.Id))
                    {
                        endpoint.SoapMetadata.Password = endpoint.SoapMetadata.Password.Encrypt();
                    }
                    else
                    {
                        // The stored password is already encrypted: if the incoming value equals
                        // it, the caller sent the stored value back and it is kept; otherwise it
                        // is new plaintext and is encrypted. E.g. stored E1 and incoming E1 keep
                        // E1, while incoming secret is encrypted.
                        CelloServiceEndpoint endpointUpdate = GetServiceEndpoint(endpoint.Id, endpoint.TenantId);

                        if (endpointUpdate == null || endpointUpdate.SoapMetadata == null
                            || endpoint.SoapMetadata.Password != endpointUpdate.SoapMetadata.Password)
                        {
                            endpoint.SoapMetadata.Password = endpoint.SoapMetadata.Password.Encrypt();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the access.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <param name="message">The message.</param>
        /// <exception cref="System.UnauthorizedAccessException">If access denied.</exception>
        private static void CheckAccess(string privilege, string message)
        {
            // The privilege is checked for the current caller through IAccessControlService; a
            // refusal throws UnauthorizedAccessException with the given message, which no catch
            // here wraps.
            if (!ServiceLocator.Resolve<IAccessControlService>().CheckPrivilege(privilege))
            {
                throw new UnauthorizedAccessException(message);
            }
        }
        #endregion
    }
}
