/*
 * Accepts any WCF username and password pair where both are non-empty, and rejects the pair if
 * either value is null or empty.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace NorbeVex.WcfLibrary
{
    [Obsolete("Don't use this. Only for testing purpose")]
    public class RouterClientValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                // Throwing SecurityTokenException rejects the credentials, and returning normally
                // accepts them.
                throw new SecurityTokenException("Username and password required");
            }
        }
    }
}
