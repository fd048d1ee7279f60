namespace NorbeVex.WorkFlow.Activities
{
    /// <summary>
    /// The property names used by the notification activity
    /// </summary>
    public static class NotificationActivityConstants
    {
        /// <summary>
        /// These strings are property keys, so they match saved activity properties by exact text,
        /// spaces included. Renaming one detaches existing definitions from their values.
        /// </summary>
        public const string NotificationName = "Notification Name";
        public const string ToXpath = "To xPath";
        public const string ToProperty = "To Property";
        public const string ToStatic = "To";
        public const string CcXpath = "Cc xPath";
        public const string CcProperty = "Cc Property";
        public const string CcStatic = "Cc";
        public const string Subject = "Subject";
        public const string HandleExceptionInNotificationActivity = "HandleExceptionInNotificationActivity";
    }

    /// <summary>
    /// The property names used by the service call activity
    /// </summary>
    public static class ServiceCallActivityConstants
    {
        /// <summary>
        /// The same rule holds here: these keys must match the stored property names character for
        /// character.
        /// </summary>
        public const string ServiceName = "Service Name";
        public const string ServiceInputTransform = "Service Input Transform";
        public const string WFInputTransform = "Workflow Input Transform";
    }
}
