using NorbeVex.Notification.NotificationEngine;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// The email that tells a newly registered user the password.
    /// </summary>
    public class AuthenticationPasswordInfo
    {
        public NotificationEmailMetaInfo NotificationEmailMetaInfo { get; set; }
    }
}
