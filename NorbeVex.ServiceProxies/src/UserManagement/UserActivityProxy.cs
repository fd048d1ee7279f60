using System;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceProxies.UserManagement
{
    /// <summary>
    /// Pass-through to IUserActivityService. Each call resolves the service again.
    /// </summary>
    public static class UserActivityProxy
    {
        /// <summary>
        /// To add user activity
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns>Activity Date and Time</returns>
        public static DateTime AddUserActivity(string userId)
        {
            // The activity time returned is the service's value, not one computed here.
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).AddUserActivity(userId);
        }

        /// <summary>
        /// To update user activity
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns>Rows Affected</returns>
        public static int UpdateUserActivity(string userId)
        {
            // Rows affected come from the service. A count of 0 is returned to the caller as is.
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).UpdateUserActivity(userId);
        }

        /// <summary>
        /// To delete user activity
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns>Rows Affected</returns>
        public static int DeleteUserActivity(string userId)
        {
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).DeleteUserActivity(userId);
        }

        /// <summary>
        /// To get user activity
        /// </summary>
        /// <param name="userId">user identifier</param>
        /// <returns>user activity</returns>
        public static UserActivity GetUserActivity(string userId)
        {
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).GetUserActivity(userId);
        }

        /// <summary>
        /// To get the time span between CurrentUTCTime and User's LastActivityTime
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <returns>TimeSpan in milliseconds</returns>
        public static long GetActivitySpan(string userId)
        {
            // According to the summary above, the result is a count of milliseconds held in a
            // long. A value of 60000 would mean one minute.
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).GetActivitySpan(userId);
        }

        /// <summary>
        /// To Check whether user session is active
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns>True or false</returns>
        public static bool IsSessionActive(string userId)
        {
            return ((IUserActivityService)ServiceLocator.GetServiceImplementation(typeof(IUserActivityService))).IsSessionActive(userId);
        }
    }
}
