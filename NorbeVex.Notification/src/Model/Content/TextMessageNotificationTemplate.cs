namespace NorbeVex.Notification.Model.Content
{
    /// <summary>
    /// Template of text (email and system notification) contents.
    /// </summary>
    public class TextMessageNotificationTemplate : NotificationTemplateBase
    {
    }
}
