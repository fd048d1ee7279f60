/*
 * Issues and validates JWTs through one JwtSecurityTokenHandler held by the instance. IssueToken
 * passes the caller's token properties straight to the handler. The client-id overload of
 * ValidateToken builds the expected audience from the client record, the issuer from the
 * AuthIssuer setting and the signing key from the store's public signing certificate.
 * ValidateOpenIdConnectToken instead takes the issuer and signing tokens from federation metadata
 * matching the client id and company code, and the audience from the Audience setting. Both then
 * call the parameter-based overload, which turns a missing principal or token into a
 * SecurityException.
 */
using System;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security;
using System.Security.Claims;
using System.ServiceModel.Security;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Metadata;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthServer.Core.Services.Tokens
{
    /// <summary>
    /// Jwt Token manager
    /// </summary>
    public class JwtTokenManager : ITokenManager
    {
        /// <summary>
        /// Created in the constructor and reused by every issue and validate call, so configuration
        /// set on it applies to all of them.
        /// </summary>
        private readonly JwtSecurityTokenHandler _tokenHandler;
        private readonly IClientService _clientService;
        private readonly IClientCertificateStore _certStore;
        private readonly IFederationMetadataService _fedMetadataService;
        
        /// <summary>
        /// Intantiates new token manager
        /// </summary>
        public JwtTokenManager(IClientService clientService, IClientCertificateStore certStore, IFederationMetadataService fedMetadataService)
        {
            _tokenHandler = new JwtSecurityTokenHandler();

            if (AppSettingHelpers.GetValue<bool>("DisableSSLCertificateCheck"))
            {
                DisableCertificateCheck();
            }
            _clientService = clientService;
            _certStore = certStore;
            _fedMetadataService = fedMetadataService;
        }

        private void DisableCertificateCheck()
        {
            _tokenHandler.Configuration = new SecurityTokenHandlerConfiguration();
            _tokenHandler.Configuration.CertificateValidationMode = X509CertificateValidationMode.None;
            _tokenHandler.Configuration.CertificateValidator = X509CertificateValidator.None;

        }

        /// <summary>
        /// Sample Signature = key, SigningAlgorithms.HmacSha256
        /// Sample Encoding = key, SignAlgorithms.RsaSha256Signature, AlgorithmNames.GetEncodingAlgorithm(SignAlgorithms.RsaSha256Signature)
        /// </summary>
        /// <param name="properties">(Required) Token Properties</param>
        /// <returns>SecurityToken</returns>
        public SecurityToken IssueToken(TokenProperties properties)
        {
            // Nothing is checked here. The issuer, audience, subject, validity window, signing
            // credentials and signature provider reach the handler exactly as the properties hold
            // them.
            var token = _tokenHandler.CreateToken(properties.issuer, properties.audience, properties.subject, properties.notBefore,
                properties.expires, properties.signingCredentials, properties.signatureProvider);

            return token;
        }

        /// <summary>
        /// Decodes the signature using the default.
        /// </summary>
        /// <param name="token">Token to validate</param>
        /// <param name="validationParameters">Validation Parameters and Validation Algorithms</param>
        public ClaimsPrincipal ValidateToken(string token, TokenValidationParameters validationParameters)
        {
            SecurityToken securityToken = null;
            // Failures the handler raises during validation propagate unchanged. This null check
            // adds a guard that turns a missing principal or token into a SecurityException with a
            // localized message.
            var user = _tokenHandler.ValidateToken(token, validationParameters, out securityToken);
            if (securityToken == null || user == null)
            {
                throw new SecurityException(AuthServerResourceManager.GetResourceString("Exception_TokenValidationFailed"));
            }

            return user;
        }

        /// <summary>
        /// Decodes the signature using the default.
        /// </summary>
        /// <param name="token">Token to validate</param>
        /// <param name="clientId">Validates with respect to client id</param>
        public ClaimsPrincipal ValidateToken(string token, string clientId)
        {
            // Unlike the metadata path, missing input or an unknown client returns null instead of
            // throwing, so callers must check the result for null.
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(clientId))
                return null;

            // The asynchronous client lookup, and the certificate lookup below, are waited on
            // synchronously, so this method stays non-async.
            var client = _clientService.GetAsync(clientId).Result;
            if (client == null)
            {
                ReportingService.Report(AuthServerResourceManager.GetResourceString("Exception_ClientFetchFailed"));
                return null;
            }

            // audience=clientid~clienttype~applicationtypes
            var audienceString = string.Format(CultureInfo.InvariantCulture, "{0}~{1}~{2}", client.Id, client.ClientType, client.ApplicationTypes);
            
            // The token's audience must equal the client's Id, ClientType and ApplicationTypes
            // joined by tildes with invariant formatting. For example, a client "web1" whose type
            // formats as "Public" and whose application types format as "Spa" expects
            // "web1~Public~Spa", and a token issued for another client fails audience validation.
            var validationParameters = new TokenValidationParameters()
            {
                ValidIssuer = AppSettingHelpers.GetValue<string>("AuthIssuer"),
                ValidAudience = audienceString,
                IssuerSigningToken = new X509SecurityToken((_certStore.GetPublicSigningCertificate()).Result)
            };

            return ValidateToken(token, validationParameters);
        }

        /// <summary>
        /// Decodes the signature using the default.
        /// </summary>
        /// <param name="access_token">Token to validate</param>
        public ClaimsPrincipal ValidateOpenIdConnectToken(string access_token, string companyCode, string clientId)
        {
            NorbeVex.Library.Guard.NullOrEmpty("token", access_token, false);
            NorbeVex.Library.Guard.NullOrEmpty("companyCode", companyCode, false);
            NorbeVex.Library.Guard.NullOrEmpty("clientId", clientId, false);

            // The And conjunction means the metadata must match both the client id and the company
            // code.
            var criteria = new FedMetadataSearchCondition()
            {
                ClientId = clientId,
                CompanyCode = companyCode,
                Conjunction = SearchConditionConjunctions.And
            };

            
            FedMetaData fedMetaData = _fedMetadataService.Get(criteria);
            // Metadata with no signing tokens is treated like missing metadata: it is reported and
            // becomes a SecurityException. A missing client below instead returns null.
            if (fedMetaData == null || fedMetaData.Tokens == null || fedMetaData.Tokens.Count() < 1)
            {
                ReportingService.Report("Unable to get the federation metadata for the given search paramters");
                throw new SecurityException(AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMeta_Exception));
            }

            // This lookup runs only after metadata was found, so an unknown client with valid
            // metadata still gets a null result rather than an exception.
            var client = _clientService.GetAsync(clientId).Result;
            if (client == null)
            {
                ReportingService.Report(AuthServerResourceManager.GetResourceString("Exception_ClientFetchFailed"));
                return null;
            }

            // The issuer and the set of candidate signing tokens come from the matched metadata.
            // The audience is one application-wide setting, so on this path every client is
            // checked against the same expected audience.
            var validationParameters = new TokenValidationParameters()
            {
                ValidIssuer = fedMetaData.Issuer,
                ValidAudience = AppSettingHelpers.GetValue<string>("Audience"),
                IssuerSigningTokens = fedMetaData.Tokens
            };

            return ValidateToken(access_token, validationParameters);
        }
    }
}
