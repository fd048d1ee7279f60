/*
 * Two options with fixed integer values: Email is 0 and UserName is 1.
 */
namespace NorbeVex.AuthServer.Core.Services
{
    public enum UserIdentificationClaimMapping
    {
        Email = 0,
        UserName = 1
    }
}
