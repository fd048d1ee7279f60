/*
 * Names two signing key choices; Default is 0, the enum's default value.
 */
namespace NorbeVex.AuthServer.Extensions.Models
{
    public enum SigningKeyTypes
    {
        Default,
        ClientSecret
    }
}
