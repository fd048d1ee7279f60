using System.Linq;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.UserManagement
{
    /// <summary>
    /// Checks a new password against the password rules: at least eight characters with an
    /// upper case letter, a lower case letter and a digit; a new password must match its
    /// confirmation.
    /// </summary>
    public class PasswordValidationService : IPasswordValidationService
    {
        private const int MinimumLength = 8;

        public PasswordValidationStatus ValidateUserPassword(string newPassword, string confirmPassword)
        {
            if (newPassword != confirmPassword)
            {
                return new PasswordValidationStatus { IsPasswordValid = false, Message = "The password and its confirmation do not match." };
            }

            return ValidatePassword(newPassword);
        }

        public PasswordValidationStatus ValidatePassword(string password)
        {
            var valid = !string.IsNullOrEmpty(password) && password.Length >= MinimumLength
                && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit);

            return new PasswordValidationStatus
            {
                IsPasswordValid = valid,
                Message = valid ? null : "The password needs at least 8 characters with an upper case letter, a lower case letter and a digit."
            };
        }
    }
}
