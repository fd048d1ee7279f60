/*
 * Reads federation metadata XML from the given endpoint and takes the first security token service
 * role descriptor in it. It turns that descriptor's signing and unspecified-use keys into X.509
 * tokens, and returns them together with the entity ID as the issuer.
 */
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.Models;
using System;
using System.Collections.Generic;
using System.IdentityModel.Metadata;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.ServiceModel.Security;
using System.Xml;
using NorbeVex.AuthServer.Core.Ancilliary;
using System.Security.Cryptography.X509Certificates;

namespace NorbeVex.AuthServer.Core.Services.Metadata
{
    public class WsFedMetadataRetriever : IFedMetadataRetreiver
    {
        public IssuerSigningKeys GetSigningKeys(string metadataEndpoint)
        {
            // Issuer stays empty when the entity ID is blank or whitespace, so callers can receive
            // tokens with no issuer.
            var issuer = string.Empty;
            var tokens = new List<X509SecurityToken>();
            // XmlTextReader accepts a URL or a file path. Prohibiting DTD processing makes the
            // reader reject any document that declares a DTD.
            using (XmlReader metaDataReader = new XmlTextReader(metadataEndpoint) { DtdProcessing = DtdProcessing.Prohibit })
            {
                var serializer = new MetadataSerializer
                {
                    CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust
                };
                var metadata = serializer.ReadMetadata(metaDataReader);
                // The cast throws InvalidCastException when the metadata root is not a single
                // entity descriptor, for example an entities group.
                var entityDescriptor = (EntityDescriptor)metadata;
                if (!string.IsNullOrWhiteSpace(entityDescriptor.EntityId.Id))
                {
                    issuer = entityDescriptor.EntityId.Id;
                }
                // Only the first STS descriptor is used; any later ones are ignored, and having
                // none is an error.
                var stsd = entityDescriptor.RoleDescriptors.OfType<SecurityTokenServiceDescriptor>().FirstOrDefault();
                if (stsd == null)
                {
                    throw new InvalidOperationException("Exception MissingDescriptor");
                }
                // Keys with null KeyInfo or encryption use are skipped. First() throws if a kept
                // key has no raw-data X509 clause.
                foreach (var key in stsd.Keys)
                    if (key.KeyInfo != null && (key.Use == KeyType.Signing || key.Use == KeyType.Unspecified))
                        tokens.Add(new X509SecurityToken(new X509Certificate2(key.KeyInfo.OfType<X509RawDataKeyIdentifierClause>().First().GetX509RawData())));
            }
            return new IssuerSigningKeys
            {
                Issuer = issuer,
                Tokens = tokens
            };
        }
    }
}
