/*
 * Thin service over the user activity DAL. Each public method checks userId with
 * Guard.NullOrEmpty, passes it to the IUserActivityDAL resolved from DALImplementationFactory, and
 * returns the DAL's result unchanged. IsSessionActive combines two of these reads with the forms
 * sign-in timeout.
 */
using System;
using System.Threading.Tasks;
using System.Web.Security;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.UserManagement
{
    /// <summary>
    /// The last activity of users, kept through the user activity DAL.
    /// </summary>
    public class UserActivityService : IUserActivityService
    {
        public DateTime AddUserActivity(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.AddUserActivity(userId);
        }

        public Task<DateTime> AddUserActivityAsync(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.AddUserActivityAsync(userId);
        }

        public int UpdateUserActivity(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.UpdateUserActivity(userId);
        }

        public int DeleteUserActivity(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.DeleteUserActivity(userId);
        }

        public UserActivity GetUserActivity(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.GetUserActivity(userId);
        }

        public long GetActivitySpan(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return UserActivityDAL.GetActivitySpan(userId);
        }

        /// <summary>
        /// A user's session is active when the user has an activity and the time since it is
        /// shorter than the sign-in timeout.
        /// </summary>
        public bool IsSessionActive(string userId)
        {
            // Both reads go through the public methods, so userId is checked there. A user with no
            // activity record is treated as inactive, and the span is never read.
            if (GetUserActivity(userId) == null)
            {
                return false;
            }
            // The span is compared as milliseconds, and the test is strict. With a 30-minute
            // timeout (1,800,000 ms), a span of 1,799,999 is active and a span of 1,800,000 is
            // not.
            return GetActivitySpan(userId) < FormsAuthentication.Timeout.TotalMilliseconds;
        }

        private static IUserActivityDAL UserActivityDAL
        {
            // Resolved on every access rather than held in a field, so every call goes through the
            // factory.
            get { return DALImplementationFactory.Resolve<IUserActivityDAL>(); }
        }
    }
}
