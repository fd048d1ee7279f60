/*
 * Describes a token to be issued: its issuer, type, creation time, lifetime, client, claims,
 * subject and nonce. The audience is built from the client, and the whole object can be turned
 * into XML text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    using System;
    using System.Runtime.Serialization;
    using NorbeVex.Library;

    [Serializable]
    [DataContract()]
    public class Token
    {
        private string _aud;

        [DataMember()]
        public string Audience  {
            get
            {
                if (Client != null)
                {
                    _aud = string.Format(CultureInfo.InvariantCulture, "{0}~{1}~{2}", 
                        Client.Id, Client.ClientType, Client.ApplicationTypes);
                    return _aud;
                }
                return null;
            }
            // Assigned values are discarded, so a deserialized Audience is always rebuilt from
            // Client.
            set { }
        }

        [DataMember()]
        public string Issuer { get; set; }
        [DataMember()]
        public DateTime CreationTime { get; set; }
        [DataMember()]
        public long Lifetime { get; set; }
        [DataMember()]
        public string Type { get; set; }
        [DataMember()]
        public ClientDetail Client { get; set; }

        [DataMember()]
        public List<Claim> Claims { get; set; }
        [DataMember()]        
        public ClaimsIdentity Subject { get; set; }
        [DataMember()]
        public string Nonce { get; set; }

        public Token(string tokenType)
        {
            Type = tokenType;
            // CreationTime is stamped in UTC when the token is constructed, not when it is issued.
            CreationTime = DateTime.UtcNow;
        }

        public override string ToString()
        {
            // Returns the NetDataContractSerializer XML of the whole token rather than a readable
            // summary.
            return CelloXmlSerializer.SerializeUsingNetDataContractSerializer(this);
        }
    }
}
