using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// Contract for checking passwords against the password rules. Both operations use POST with a
    /// wrapped body, so passwords travel in the request body rather than the URL. Wrapped is
    /// required because ValidateUserPassword binds two body parameters.
    /// </summary>
    [ServiceContract]
    public interface IPasswordValidationService
    {
        /// <summary>
        /// Validates the password
        /// </summary>
        /// <param name="newPassword">new password</param>
        /// <param name="confirmPassword">confirm password</param>
        /// <returns>password Validation status</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ValidateUserPassword", BodyStyle = WebMessageBodyStyle.Wrapped)]
        PasswordValidationStatus ValidateUserPassword(string newPassword, string confirmPassword);

        /// <summary>
        /// Validates the rules against the provided password.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>Password validation status</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ValidatePassword", BodyStyle = WebMessageBodyStyle.Wrapped)]
        PasswordValidationStatus ValidatePassword(string password);

    }
}
