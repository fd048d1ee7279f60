/*
 * Serializable data holder for an authorization failure, carrying a numeric code, a type and a
 * message.
 */
namespace NorbeVex.AuthServer.Core.Authorization
{
    using System;

    [Serializable()]
    public class AuthorizationError
    {
        public int ErrorCode { get; set; }

        public string ErrorType { get; set; }

        public string Message { get; set; }
    }
}
