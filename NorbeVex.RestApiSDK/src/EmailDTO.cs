using System;
using System.Collections.Generic;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Body of SendEmail: the notification is found by notification_id, else by
    /// notification_name. to, cc and bcc may each hold several addresses separated by ';'.
    /// </summary>
    public class EmailDTO
    {
        public Nullable<Guid> tenant_id { get; set; }
        public Nullable<Guid> notification_id { get; set; }
        public string notification_name { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public string cc { get; set; }
        public string bcc { get; set; }
        public Dictionary<string, string> placeholders { get; set; }
        public string track_id { get; set; }
    }

    /// <summary>
    /// One audited email of a notification.
    /// </summary>
    public class EmailAuditDTO
    {
        public Guid id { get; set; }
        public Guid notification_id { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public string notification_status { get; set; }
        public DateTime created_on { get; set; }
    }
}
