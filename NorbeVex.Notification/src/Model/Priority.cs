namespace NorbeVex.Notification.Model
{
    /// <summary>
    /// Defines the Priority.
    /// </summary>		
    public enum Priority
    {
        /// <summary>
        /// High
        /// </summary>
        High,

        /// <summary>
        /// Immediate
        /// </summary>
        Immediate,

        /// <summary>
        /// Medium
        /// </summary>
        Medium,

        /// <summary>
        /// Low
        /// </summary>
        Low
    }
}
