using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthServer.Core
{
    /// <summary>
    /// Class that defines Validation Result for AuthorizeRequestValidate interface
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Constructor for a ValidationResult
        /// </summary>
        public ValidationResult()
        {
            // A result built this way always means success, and ErrorType keeps its enum default.
            IsError = false;
        }

        /// <summary>
        /// Constructor for a ValidationResult
        /// </summary>
        /// <param name="isError"> Indicates if the validation failed</param>
        /// <param name="errorType"> Identifies the type of error (see <seealso cref="ErrorTypes"/>)</param>
        /// <param name="error">Validation Failure reason if the request validation failed</param>
        public ValidationResult(bool isError, ErrorTypes errorType, string error = null)
        {
            // IsError is taken as given and not derived from error, so a result can be marked
            // failed with a null message or successful with one.
            IsError = isError;
            ErrorType = errorType;
            Error = error;
        }

        /// <summary>
        /// Constructor for a ValidationResult.
        /// </summary>
        /// <param name="errorType"> Identifies the type of error (see <seealso cref="ErrorTypes"/>)</param>
        /// <param name="error">Validation Failure reason if the request validation failed</param>
        public ValidationResult(ErrorTypes errorType, string error = null)
        {
            // ErrorType is stored even when error is empty, so a non-failure can still carry a
            // non-default type.
            ErrorType = errorType;
            Error = error;

            // An empty string counts like null here: new ValidationResult(type, "") leaves IsError
            // false, while new ValidationResult(type, "x") sets it true.
            if (!string.IsNullOrEmpty(error)) //A validation failure is indicated if and only if the error is not null.
            {
                IsError = true;
            }
        }
        
        /// <summary>
        /// Indicates if the validation failed. Should be always false when returning the validation result from the Token/AuthorizeRequestValidate methods.
        /// It would be set to true if a failure occurs.
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// If there is an error, this indicates the reason for the error. Should be null when validation succeeds.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Identifies the type of error. (see <seealso cref="ErrorTypes"/>).
        /// </summary>
        public ErrorTypes ErrorType { get; set; }
    }
}
