/*
 * Serializable holder for three endpoint URIs as strings: authorization, profile and token.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    [Serializable()]
    public class AuthorizationConfiguration
    {
        public string AuthorizationEndPointUri { get; set; }
        public string ProfileEndPointUri { get; set; }
        public string TokenEndPointUri { get; set; }
    }
}
