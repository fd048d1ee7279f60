/*
 * Routes password checks to the IPasswordValidationService implementation from the ServiceLocator
 * and picks the service method by overload. The two-argument form calls ValidateUserPassword and
 * the one-argument form calls ValidatePassword.
 */
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceProxies.UserManagement
{
    public static class PasswordValidationProxy
    {
        public static PasswordValidationStatus IsPasswordValid(string oldPassword, string newPassword)
        {
            // The explicit cast throws InvalidCastException if the located object does not
            // implement the interface.
            return ((IPasswordValidationService)ServiceLocator.GetServiceImplementation(typeof(IPasswordValidationService))).ValidateUserPassword(oldPassword, newPassword);
        }

        public static PasswordValidationStatus IsPasswordValid(string password)
        {
            return ((IPasswordValidationService)ServiceLocator.GetServiceImplementation(typeof(IPasswordValidationService))).ValidatePassword(password);
        }
    }
}
