// Stand-in: the directory of requesting (SAML service) providers, of the identity providers they
// federate, of what each provider can do and of the sign-in contexts stored for them. These belong
// to an external sign-in federation that the application holds no store for (no table, no setting), so
// this directory knows none: a company whose RequestingProviderId setting names a provider gets
// no identity provider from it, and its login page is the company's own.
using System;
using System.Collections.Generic;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Identity;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// The identity providers a requesting provider federates (none known here).
    /// </summary>
    public class ExternalIdentityProviderService
    {
        public IEnumerable<ExternalIdentityProvider> GetIdpByRequestingProviderId(Guid requestingProviderId)
        {
            return new List<ExternalIdentityProvider>();
        }
    }

    /// <summary>
    /// What an identity provider can do (none known here).
    /// </summary>
    public class IdentityProviderCapabilityMapService
    {
        public IdProviderCapability GetIdentityCapability(Guid identityProviderId, Guid providerId)
        {
            return IdProviderCapability.None;
        }
    }

    /// <summary>
    /// The sign-in context stored for a requesting provider (none known here).
    /// </summary>
    public class MetadataService
    {
        public IEnumerable<MetaDataAttribute> GetMetaData(string id)
        {
            return null;
        }
    }
}
