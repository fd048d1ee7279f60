/*
 * Outcome of authenticating a user, in one of two forms: an error message, or a subject and name
 * with an optional provider. Subject, Name and ErrorMessage can be set only through the
 * constructors. The remaining members are settable afterwards.
 */
namespace NorbeVex.AuthServer.Core.Models
{
    using NorbeVex.AuthServer.Core.Models.Status;
    using System;
    using System.Collections.Generic;
    using System.Security.Claims;

    [Serializable()]
    public partial class CelloAuthenticationContext
    {
        /// <summary>
        /// Every other constructor chains here, so RedirectClaims starts as an empty list, not
        /// null.
        /// </summary>
        public CelloAuthenticationContext()
        {
            RedirectClaims = new List<Claim>();
        }

        public CelloAuthenticationContext(string errorMessage) : this()
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Null, empty or whitespace-only values are rejected with ArgumentNullException, not
        /// ArgumentException.
        /// </summary>
        public CelloAuthenticationContext(string subject, string name) : this()
        {
            if (string.IsNullOrWhiteSpace(subject))
            {
                throw new ArgumentNullException("subject");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }

            Subject = subject;
            Name = name;

            ErrorMessage = null;
        }

        /// <summary>
        /// The checks run subject, then name, then provider, so when several are blank the
        /// exception names the first of them in that order.
        /// </summary>
        public CelloAuthenticationContext(string provider, string subject, string name) : this()
        {
            if (string.IsNullOrWhiteSpace(subject))
            {
                throw new ArgumentNullException("subject");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrWhiteSpace(provider))
            {
                throw new ArgumentNullException("provider");
            }

            Provider = provider;
            Subject = subject;
            Name = name;

            ErrorMessage = null;
        }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// True only when ErrorMessage has a non-whitespace character. Null, "" and "  " all give
        /// false, so an error context built from a blank message does not count as an error.
        /// </summary>
        public bool IsError
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ErrorMessage) && !string.IsNullOrEmpty(ErrorMessage);
            }
        }

        public string Subject { get; private set; }

        public string Name { get; private set; }

        public string Provider { get; set; }

        public string ProviderId { get; set; }

        public string TenantId { get; set; }

        public List<Claim> RedirectClaims { get; set; }

        public UserStatus UserAuthenticationStatus { get; set; }
    }
}
