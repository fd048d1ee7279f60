namespace NorbeVex.Notification.Model.Content
{
    /// <summary>
    /// Template of file contents.
    /// </summary>
    public class FileNotificationTemplate : NotificationTemplateBase
    {
    }
}
