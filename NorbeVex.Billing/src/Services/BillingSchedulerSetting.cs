using NorbeVex.Configuration;
using NorbeVex.Library;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// To access the billing scheduler setting defined in configuration
    /// </summary>
    internal class BillingSchedulerSetting
    {
        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        /// <value>
        /// The interval.
        /// </value>
        public double Interval { get; set; }
        /// <summary>
        /// Gets or sets the size of the batch.
        /// </summary>
        /// <value>
        /// The size of the batch.
        /// </value>
        public int BatchSize { get; set; }
        /// <summary>
        /// Gets or sets the maximum parallel thread.
        /// </summary>
        /// <value>
        /// The maximum parallel thread.
        /// </value>
        public int MaxParallelThread { get; set; }
        /// <summary>
        /// Gets or sets the maximum payment retry.
        /// </summary>
        /// <value>
        /// The maximum payment retry.
        /// </value>
        public int MaxPaymentRetry { get; set; }
        /// <summary>
        /// Gets or sets the retry interval in days.
        /// </summary>
        /// <value>
        /// The retry interval in days.
        /// </value>
        public int RetryIntervalInDays { get; set; }
        /// <summary>
        /// Gets or sets the pre trial end notification days.
        /// </summary>
        /// <value>
        /// The pre trial end notification days.
        /// </value>
        public int PreTrialEndNotificationDays { get; set; }
        /// <summary>
        /// Gets or sets the pre subscription end notification days.
        /// </summary>
        /// <value>
        /// The pre subscription end notification days.
        /// </value>
        public int PreSubscriptionEndNotificationDays { get; set; }
        /// <summary>
        /// Gets or sets the name of the pre trial end notification.
        /// </summary>
        /// <value>
        /// The name of the pre trial end notification.
        /// </value>
        public string PreTrialEndNotificationName { get; set; }
        /// <summary>
        /// Gets or sets the name of the trial end notification.
        /// </summary>
        /// <value>
        /// The name of the trial end notification.
        /// </value>
        public string TrialEndNotificationName { get; set; }
        /// <summary>
        /// Gets or sets the name of the pre subscription end notification.
        /// </summary>
        /// <value>
        /// The name of the pre subscription end notification.
        /// </value>
        public string PreSubscriptionEndNotificationName { get; set; }
        /// <summary>
        /// Gets or sets the name of the subscription end notification.
        /// </summary>
        /// <value>
        /// The name of the subscription end notification.
        /// </value>
        public string SubscriptionEndNotificationName { get; set; }
    }
}
