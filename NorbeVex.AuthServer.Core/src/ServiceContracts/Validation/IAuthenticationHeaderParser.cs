/*
 * Parses an Authorization header for a given scheme into named parameters and reports success
 * through the bool result.
 */
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validation
{
    public interface IAuthenticationHeaderParser
    {
        bool TryParse(string authorizationHeader, string scheme, out Dictionary<string, string> headerParameters);
    }
}
