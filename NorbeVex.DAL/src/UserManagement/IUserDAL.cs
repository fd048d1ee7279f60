using NorbeVex.Model.UserManagement;

namespace NorbeVex.DAL.UserManagement
{
    /// <summary>
    /// IUser Interface
    /// </summary>
    public interface IUserDAL : IEntityDAL<User>
    {
        /// <summary>
        /// Permanently Delete Child object of user.
        /// </summary>
        /// <param name="userId"></param>
        void DeleteUserChild(string userId);

        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <param name="dataSearchRequest">Search condition.</param>
        /// <returns></returns>
        User GetUserDetails(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Activates the user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        void ActivateUser(string userId);
    }
}
