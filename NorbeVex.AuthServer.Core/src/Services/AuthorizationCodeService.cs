/*
 * Persists authorization codes by serializing the whole AuthorizationCodeDetail into one string
 * through the DAL, and restores them by deserializing that string. On restore it checks the stored
 * row's id against the requested id and rejects codes older than the owning client's configured
 * lifetime. Database failures from all three operations are wrapped in AuthorizationCodeException,
 * so callers handle one exception type. A code is written by StoreAsync under an id, read back by
 * GetAsync with that id, and deleted by RemoveAsync with it.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Threading.Tasks;

using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.SearchConditions;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using Microsoft.Practices.Unity;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// The authorization code service
    /// </summary>
    public class AuthorizationCodeService : IAuthorizationCodeService
    {
        [InjectionConstructor]
        public AuthorizationCodeService(IAuthorizationCodeDAL authCodeDal, IClientService clientService)
        {
            this._authCodeDal = authCodeDal;
            this._clientService = clientService;
        }

        public async Task<string> StoreAsync(string id, AuthorizationCodeDetail code)
        {
            Guard.Null("code", code);
            Guard.NullOrEmpty("id", id);

            Guard.Null("code.Client", code.Client, true);

            // An empty ClientId is filled from the attached Client, so the NullGuid guard below
            // passes whenever the client itself carries an id.
            if (code.ClientId.IsEmpty())
            {
                code.ClientId = code.Client.Id;
            }

            Guard.NullGuid("code.ClientId", code.ClientId, true);
            Guard.Null("code.RedirectUri", code.RedirectUri, true);

            try
            {
                // The entire detail goes into CodeString and GetAsync deserializes it back;
                // ClientId on the row is taken from code.Client.Id rather than code.ClientId.
                var authCode = new AuthorizationCode
                {
                    CreatedBy = new Guid(ProductAdminConstants.ProductAdminUserId),
                    CreatedOn = DateTime.UtcNow,
                    CodeString = CelloXmlSerializer.SerializeUsingNetDataContractSerializer(code),
                    CompanyCode = code.CompanyCode,
                    SubjectId = code.SubjectId,
                    ClientId = code.Client.Id,
                    Status = true
                };

                return await _authCodeDal.StoreAsync(id, authCode);
            }
            catch (DbException exception)
            {
                throw new AuthorizationCodeException(AuthServerResourceManager.GetResourceString("Exception_AuthCodeFetchFromStore"), exception);
            }
        }

        public async Task<AuthorizationCodeDetail> GetAsync(string id)
        {
            Guard.NullOrEmpty("id", id);

            try
            {
                // new Guid(id) throws FormatException for a non-GUID id, and only DbException is
                // caught here, so that exception reaches the caller unwrapped.
                AuthorizationCode code = await _authCodeDal.GetAsync(new AuthorizationCodeSearchCondition { Id = new Guid(id) });

                // A missing row or an empty payload yields null rather than an exception.
                if (code == null || string.IsNullOrEmpty(code.CodeString))
                {
                    return null;
                }

                var authCode = CelloXmlSerializer.DeserializeUsingNetDataContractSerializer(code.CodeString) as AuthorizationCodeDetail;

                if (authCode == null || authCode.ClientId == Guid.Empty)
                {
                    return null;
                }

                // Id and CreatedOn come from the stored row and overwrite the serialized values,
                // so the expiry check below uses the persisted creation time.
                authCode.Id = code.Id;
                authCode.CreatedOn = code.CreatedOn;

                if (authCode.Id != new Guid(id))
                {
                    throw new UnauthorizedAccessException(AuthServerResourceManager.GetResourceString("Exception_InvalidAuthCode"));
                }

                var existingClient = await _clientService.GetAsync(authCode.ClientId.ToString());

                if (existingClient == null)
                {
                    return null;
                }

                // With a lifetime of 300 seconds and CreatedOn of 10:00:00 UTC, the code is
                // rejected from exactly 10:05:00 onward because the comparison uses <=.
                if (authCode.CreatedOn.AddSeconds((double)existingClient.AuthorizationCodeLifetime.Value) <= DateTime.UtcNow)
                {
                    throw new SecurityException(AuthServerResourceManager.GetResourceString("Exception_StaleAuthCode"));
                }

                return authCode;
            }
            catch (DbException exception)
            {
                throw new AuthorizationCodeException(AuthServerResourceManager.GetResourceString("Exception_AuthCodeFetchFromStore"), exception);
            }
        }

        public async Task RemoveAsync(string id)
        {
            try
            {
                // No guard is applied to id here; it is passed straight to the DAL.
                await _authCodeDal.RemoveAsync(id);
            }
            catch (DbException exception)
            {
                throw new AuthorizationCodeException(AuthServerResourceManager.GetResourceString("Exception_AuthCodeFetchFromStore"), exception);
            }
        }

        private IAuthorizationCodeDAL _authCodeDal;
        private IClientService _clientService;
    }
}
