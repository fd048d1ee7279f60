/*
 * Serializable holder for authorization, token and user info endpoint URIs, stored as strings.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Clients.Settings
{
    [Serializable()]
    public class AuthorizationSettings
    {
        public string AuthorizationEndpointUri { get; set; }
        public string TokenEndpointUri { get; set; }
        public string UserInfoEndpointUri { get; set; }
    }
}
