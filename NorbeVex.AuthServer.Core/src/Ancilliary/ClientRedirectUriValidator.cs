/*
 * Checks a requested redirect URI against a client's registered list, which is kept as a JSON
 * string array in RedirectUris. Each registered entry is parsed into a Uri. The request matches
 * when scheme, host and port agree case-insensitively and the path agrees case-sensitively. Query
 * and fragment are ignored. A null client, an empty RedirectUris, a null request URI or an empty
 * list gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    public static class ClientRedirectUriValidator
    {
        public static bool Validate(ClientDetail client, Uri redirectUri)
        {
            if (client == null || string.IsNullOrEmpty(client.RedirectUris) || redirectUri == null)
                return false;
            var redirectUriList = JsonSerializerFactory.DeserializeFromString<List<string>>(client.RedirectUris);
            if (redirectUriList == null || redirectUriList.Count == 0)
                return false;
            // new Uri throws UriFormatException on any registered entry that is not an absolute
            // URI, and that exception escapes Validate.
            var validationUriList = redirectUriList.Select(x => new Uri(x)).ToList();
            if (validationUriList == null || validationUriList.Count < 1)
            {
                ReportingService.Report("client redirect uri's not found when validating the authorize request for client : " + client.Id);
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientRedirectUriEmptyOrInvalid"));
            }
            foreach (var uri in validationUriList)
            {
                if (IsRedirectUriMatch(redirectUri, uri))
                    return true;
            }
            return false;
        }

        public static bool IsUriMatch(Uri sourceUri, Uri targetUri)
        {
            return sourceUri.GetLeftPart(UriPartial.Authority).EqualsIgnoreCase(targetUri.GetLeftPart(UriPartial.Authority));
        }

        private static bool IsRedirectUriMatch(Uri sourceUri, Uri targetUri)
        {
            return IsUriMatch(sourceUri, targetUri)
                && string.Equals(sourceUri.AbsolutePath, targetUri.AbsolutePath, StringComparison.Ordinal);
        }
    }
}
