using NorbeVex.Model.SettingsManagement;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Encapsulates access to Local and Remote User Settings Manager
    /// </summary>
    [ServiceContract]
    public interface IUserSettingsService
    {
        /// <summary>
        /// Fetches All Settings For Given User.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <returns>Returns User Setting The given User</returns>
        [OperationContract(Name="GetUserSettings")]
        [WebGet(UriTemplate = "/GetUserSettings/{userId}")]
        UserSettings GetUserSettings(string userId);

        /// <summary>
        /// Gets all user settings by user id and attribute set id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUserSettingsByUserIdAndAttributeSetId")]
        [WebGet(UriTemplate = "/GetUserSettingsByUserIdAndAttributeSetId/{userId}/{attributeSetId}")]
        UserSettings GetUserSettings(string userId, string attributeSetId);

        /// <summary>
        /// Updates User Settings
        /// </summary>
        /// <param name="userSettings">UserSettings</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserSettings")]
        void UpdateUserSettings(UserSettings userSettings);

        /// <summary>
        /// Permanently Delete User Settings for the User
        /// </summary>
        /// <param name="userId">User Id</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/PermananentDeleteUserSetting/{userId}")]
        void PermananentDeleteUserSetting(string userId);
    }
}
