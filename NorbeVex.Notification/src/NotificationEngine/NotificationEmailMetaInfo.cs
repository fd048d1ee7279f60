namespace NorbeVex.Notification.NotificationEngine
{
    /// <summary>
    /// The email details a registration's password notice carries (the authorization server's
    /// external registration creates one); it has no members, as nothing reads any.
    /// </summary>
    public class NotificationEmailMetaInfo
    {
    }
}
