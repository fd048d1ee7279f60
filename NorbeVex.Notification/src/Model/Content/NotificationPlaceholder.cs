namespace NorbeVex.Notification.Model.Content
{
    using System.Collections.Generic;

    /// <summary>
    /// The values a template's {{...}} placeholders are filled from: named keys, named objects and
    /// the objects whose properties the placeholders read.
    /// </summary>
    public class NotificationPlaceholder
    {
        public Dictionary<string, string> Keys { get; set; }

        public Dictionary<string, object> ObjectValues { get; set; }

        public object[] ObjectPlaceholders { get; set; }
    }
}
