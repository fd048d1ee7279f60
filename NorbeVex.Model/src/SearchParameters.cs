#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Model.UserManagement;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Parameters of a user details search.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SearchParameters
    {
        /// <summary>
        /// Gets or sets the search condition.
        /// </summary>
        [DataMember]
        public UserDetailsSearchCondition searchCondition { get; set; }
    }
}
