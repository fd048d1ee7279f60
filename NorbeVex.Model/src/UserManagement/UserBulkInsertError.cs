#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Error of a user in a bulk insert or update.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserBulkInsertError
    {
        /// <summary>
        /// The user name of the user that could not be saved.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Why the user could not be saved.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
