/*
 * Names two access token kinds; JWT is 0, the enum's default value.
 */
namespace NorbeVex.AuthServer.Extensions.Models
{
    public enum AccessTokenType
    {
        JWT,
        Reference
    }
}
