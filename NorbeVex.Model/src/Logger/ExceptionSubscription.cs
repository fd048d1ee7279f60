#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Logger
{
    /// <summary>
    /// Represents a subscription to the logged exceptions of some categories.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExceptionSubscription
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the categories.
        /// </summary>
        [DataMember]
        public string Categories { get; set; }

        /// <summary>
        /// Gets or sets the to.
        /// </summary>
        [DataMember]
        public string To { get; set; }

        /// <summary>
        /// Gets or sets the notification id.
        /// </summary>
        [DataMember]
        public Guid NotificationId { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public Guid UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }
    }
}
