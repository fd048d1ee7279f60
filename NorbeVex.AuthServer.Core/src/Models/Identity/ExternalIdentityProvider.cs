using System;

namespace NorbeVex.AuthServer.Core.Models.Identity
{
    /// <summary>
    /// An identity provider a company's requesting provider signs its users in with, and the
    /// client it requests sign-ins for.
    /// </summary>
    public class ExternalIdentityProvider
    {
        public Guid Id { get; set; }
        public Guid ProviderId { get; set; }
        public bool IsRequestingProvider { get; set; }
        public string RequestingClientId { get; set; }
    }
}
