using System;
using NorbeVex.Model.UserManagement;
using System.Threading.Tasks;
namespace NorbeVex.DAL.UserManagement
{
	/// <summary>
	/// User Activity DAL
	/// </summary>    
	public interface IUserActivityDAL
	{
		/// <summary>
		/// Adds the user activity.
		/// </summary>
		/// <param name="userId">The user id.</param>
		DateTime AddUserActivity(string userId);

		/// <summary>
		/// Asynchronous form of AddUserActivity for the same user id. It yields the same DateTime
		/// result as the synchronous method, so callers awaiting it receive the identical value.
		/// </summary>
		Task<DateTime> AddUserActivityAsync(string userId);

		/// <summary>
		/// Updates the user activity.
		/// </summary>
		/// <param name="userId">The user id.</param>
		int UpdateUserActivity(string userId);

		/// <summary>
		/// Deletes the user activity.
		/// </summary>
		/// <param name="userId">The user id.</param>
		int DeleteUserActivity(string userId);

		/// <summary>
		/// Gets the user activity.
		/// </summary>
		/// <param name="userId">The user id.</param>
		UserActivity GetUserActivity(string userId);

		/// <summary>
		/// Gets the activity span.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		long GetActivitySpan(string userId);
	}
}
