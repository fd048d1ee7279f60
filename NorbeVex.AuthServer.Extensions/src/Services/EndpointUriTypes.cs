/*
 * Names three endpoint URI kinds: authorize, token and user info, numbered from 0.
 */
namespace NorbeVex.AuthServer.Extensions.Services
{
    public enum EndpointUriTypes
    {
        AuthorizeEndpointUri,

        TokenEndpointUri,

        UserInfoEndpointUri
    }
}
