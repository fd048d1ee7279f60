using NorbeVex.AuthServer.Core.Models.User;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// The registration page for a user an external provider signed in: the registration, the
    /// account built from the provider's claims and the password notification to send.
    /// </summary>
    public class CelloRegistrationInfoModel
    {
        public CelloRegistrationModel UserRegistrationModel { get; set; }
        public User UserAccount { get; set; }
        public AuthenticationPasswordInfo AuthPasswordInfo { get; set; }
    }
}
