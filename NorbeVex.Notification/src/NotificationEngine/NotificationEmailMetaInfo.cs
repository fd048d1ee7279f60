namespace NorbeVex.Notification.NotificationEngine
{
    /// <summary>
    /// The email details a registration's password notice carries (the authorization server's
    /// external registration creates one); no member of it is read yet.
    /// </summary>
    public class NotificationEmailMetaInfo
    {
    }
}
