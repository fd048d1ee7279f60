/*
 * Declares creating, storing, validating and invalidating string state tokens.
 */
namespace NorbeVex.AuthServer.Core.Contracts
{
    public interface IStateTokenGenerator
    {
        string GenerateToken();
        bool IsValid(string token);
        void Store(string token);
        bool InvalidateToken(string token);
    }
}
