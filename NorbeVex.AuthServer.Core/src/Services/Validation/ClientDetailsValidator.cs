/*
 * Checks client credentials and looks up registered clients through an IClientService fetched once
 * in the constructor. Validate rejects blank input, unknown clients and clients with an empty
 * tenant. For admin requests it also requires the product-admin tenant, then compares the secrets
 * with SecretsMatch. Exists and TryGetValue both go through GetIfExists, which throws on a blank
 * identifier. Both throw ClientDetailException for a missing client instead of returning false or
 * null.
 */
using System;
using System.Runtime.Caching;
using System.Text;
using System.Threading.Tasks;
using System.Transactions;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.AuthServer.Core.Services.Validation
{
    /// <summary>
    /// Validates the requested client identity with the client application. 
    /// </summary>
    public class ClientDetailsValidator : IAuthenticationValidator, IEntityValidator<ClientDetail>
    {
        /// <summary>
        /// The _client service
        /// </summary>
        private IClientService _clientService;
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDetailsValidator"/> class.
        /// </summary>
        public ClientDetailsValidator()
        {
            // The service is taken from the locator at construction, so the locator must already
            // be configured when this validator is created.
            _clientService = ServiceLocator.Resolve<IClientService>();
        }
        /// <summary>
        /// Validates the client identifier and secret against the registered client details
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="secret"></param>
        /// <param name="isISVAdmin"></param>
        /// <returns></returns>
        public async Task<bool> Validate(string identifier, string secret, bool isISVAdmin)
        {
            if (string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(secret))
            {
                return false;
            }
            var value = await _clientService.GetAsync(identifier);
            // A client record with an empty tenant is treated the same as no record at all.
            if (value == null || value.TenantId.IsEmpty())
            {
                return false;
            }
            // Applies only to admin logins: the client's tenant, in its string form, must equal
            // the product admin tenant constant exactly, including case.
            if (isISVAdmin && !value.TenantId.ToString().Equals(ProductAdminConstants.ProductAdminTenantId))
            {
                return false;
            }
            return SecretsMatch(value.Secret, secret);
        }

        /// <summary>
        /// Compares the stored and supplied secrets as UTF-8 bytes and reads every byte of the
        /// expected value even after a mismatch, so the loop count depends only on the expected
        /// length. For example, with expected "abc" and provided "ab", diff starts at 3 ^ 2 = 1, so
        /// the result is false whatever the bytes are.
        /// </summary>
        private static bool SecretsMatch(string expected, string provided)
        {
            if (expected == null || provided == null)
            {
                return false;
            }
            byte[] a = Encoding.UTF8.GetBytes(expected);
            byte[] b = Encoding.UTF8.GetBytes(provided);
            // Stops the modulo below from dividing by zero; an empty provided secret matches only
            // an empty expected one.
            if (b.Length == 0)
            {
                return a.Length == 0;
            }
            int diff = a.Length ^ b.Length;
            for (int i = 0; i < a.Length; i++)
            {
                // The index wraps around the provided bytes when they are shorter; the length term
                // already in diff makes such a pair fail.
                diff |= a[i] ^ b[i % b.Length];
            }
            return diff == 0;
        }


        /// <summary>
        /// Indicates whether the specified identifier exits.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        public async Task<bool> Exists(string identifier)
        {
            // Exists never returns false: a missing client, or one with an empty tenant, raises
            // ClientDetailException instead.
            var value = await GetIfExists(identifier);
            if (value == null || value.TenantId.IsEmpty())
            {
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientNotFound"));
            }
            return true;
        }
        /// <summary>
        /// Tries the get value.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        public async Task<ClientDetail> TryGetValue(string identifier)
        {
            var value = await GetIfExists(identifier);
            if (value == null || value.TenantId.IsEmpty())
            {
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientNotFound"));
            }
            return value;
        }

        /// <summary>
        /// Shared lookup for Exists and TryGetValue; callers do their own null and empty-tenant
        /// checks on the result.
        /// </summary>
        private async Task<ClientDetail> GetIfExists(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(AuthServerResourceManager
                    .GetResourceString("Exception_ClientIdentifierInvalid"));
            }

            return await _clientService.GetAsync(identifier);
        }
    }
}
