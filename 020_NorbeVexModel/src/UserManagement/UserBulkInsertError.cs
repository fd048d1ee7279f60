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
    }
}
