#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Represents the last activity of a user.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserActivity
    {
        /// <summary>
        /// Gets or sets the activity id.
        /// </summary>
        [DataMember]
        public string ActivityId { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the activity time stamp.
        /// </summary>
        [DataMember]
        public DateTime ActivityTimeStamp { get; set; }
    }
}
