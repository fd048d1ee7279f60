using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthServer.Core.Results.Login
{
    /// <summary>
    /// The registration form for a user's registration details, with its message and state token.
    /// </summary>
    public class RegistrationResult : RegisterViewResult<UserRegistrationInfo>
    {
        public RegistrationResult(UserRegistrationInfo registrationInfo) : base(registrationInfo)
        {
        }
    }
}
