using System;
using System.ServiceModel;
using NorbeVex.Model.UserManagement;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// User Activity Service
    /// </summary>
    [ServiceContract]
    public interface IUserActivityService
    {
        /// <summary>
        /// Add user activity
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddUserActivity/{userId}")]
        DateTime AddUserActivity(string userId);

        /// <summary>
        /// Adds the user activity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        Task<DateTime> AddUserActivityAsync(string userId);
        /// <summary>
        /// Updates the user activity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserActivity/{userId}")]
        int UpdateUserActivity(string userId);

        /// <summary>
        /// Deletes the user activity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteUserActivity/{userId}")]
        int DeleteUserActivity(string userId);

        /// <summary>
        /// Gets the user activity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserActivity/{userId}")]
        UserActivity GetUserActivity(string userId);

        /// <summary>
        /// Gets the activity span.
        /// </summary>
        /// <param name="userId">The identifier.</param>
        /// <returns>lastactivityTime in milliseconds</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetActivitySpan/{userId}")]
        long GetActivitySpan(string userId);

        /// <summary>
        /// Check user is active
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>IsActive</returns>

        [OperationContract]
        [WebGet(UriTemplate = "/IsSessionActive/{userId}")]
        bool IsSessionActive(string userId);
    }
}
