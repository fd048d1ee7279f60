namespace NorbeVex.Notification.DispatchService
{
    using NorbeVex.Notification.Model.Email;
    using NorbeVex.Notification.Services;

    /// <summary>
    /// Sends one email through the SMTP server its details name.
    /// </summary>
    public static class EmailUtil
    {
        /// <summary>
        /// Sends the email and returns its details with the status (and failure message) it reached.
        /// </summary>
        public static EmailDetails DispatchEmailDetails(EmailDetails emailDetails)
        {
            return new EmailDispatchService().Dispatch(emailDetails);
        }
    }
}
