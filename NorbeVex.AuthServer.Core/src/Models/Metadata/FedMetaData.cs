using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using NorbeVex.AuthServer.Core.Factories;

namespace NorbeVex.AuthServer.Core.Models
{
    /// <summary>
    /// The signing keys and issuer read from a federation metadata document.
    /// </summary>
    public class IssuerSigningKeys
    {
        public string Issuer { get; set; }

        public List<X509SecurityToken> Tokens { get; set; }
    }

    /// <summary>
    /// Federation metadata stored for a tenant and client (a row of FederationMetadata): the
    /// issuer, its signing certificates and where to refresh them from.
    /// </summary>
    public class FedMetaData
    {
        public string Id { get; set; }
        public string TenantId { get; set; }
        public string CompanyCode { get; set; }
        public string ClientId { get; set; }

        /// <summary>
        /// The stored form of the signing certificates: a JSON list of them. Unless set, it is
        /// built from Tokens.
        /// </summary>
        public string Value
        {
            get
            {
                if (_value == null && Tokens != null)
                    return JsonSerializerFactory.SerializeToString(Tokens.Select(t => t.Certificate).ToList());
                return _value;
            }
            set { _value = value; }
        }

        private string _value;
        public string Issuer { get; set; }
        public string MetadataUrl { get; set; }
        public bool RequiresRefresh { get; set; }
        public DateTime LastRefreshedOn { get; set; }
        public DateTime MinExpiryDate { get; set; }
        public bool Status { get; set; }
        public List<X509SecurityToken> Tokens { get; set; }
    }
}
