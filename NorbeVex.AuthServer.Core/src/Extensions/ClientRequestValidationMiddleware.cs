/*
 * Authenticates OAuth clients with HTTP Basic credentials before any later OWIN middleware runs.
 * Invoke parses the Authorization header into a ClientCredentials, looks the client up through
 * IClientService, and compares secrets with FixedTimeEquals. Only a present, well-formed
 * credential whose secret matches lets the request reach Next. Every other outcome ends the
 * pipeline with status 401 and the text "Invalid credentials".
 */
namespace NorbeVex.AuthServer.Core.Extensions
{
    using NorbeVex.AuthServer.Core.Models.Clients;
    using NorbeVex.AuthServer.Core.ServiceContracts;
    using NorbeVex.Library;
    using Microsoft.Owin;
    using Owin;
    using System;
    using System.Text;
    using System.Threading.Tasks;

    public class ClientRequestValidationMiddleware : OwinMiddleware
    {
        public ClientRequestValidationMiddleware(OwinMiddleware next) : base(next)
        {
        }

        public override async Task Invoke(IOwinContext context)
        {
            // A missing header yields a result with IsPresent false, so requests without
            // credentials take the 401 branch below.
            var credential = this.ParseBasicAuthenticationScheme(context.Request.Headers.Get("Authorization"));

            // Invalid always sets IsPresent to false, so every failed parse lands here;
            // IsMalformed only separates "absent" from "bad" and both get the same response.
            if (!credential.IsPresent || (credential.IsPresent && credential.IsMalformed))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Invalid credentials");
            }
            else
            {
                var validatedClient = await this.ValidateClientCredentialsAsync(credential);

                if (validatedClient == null)
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsync("Invalid credentials");
                }
                else
                {
                    // The validated client is used only as a pass/fail signal; nothing about it is
                    // passed on to later middleware.
                    await this.Next.Invoke(context);
                }
            }
        }

        /// <summary>
        /// Returns the stored client when the id exists and the secret matches, otherwise null. It
        /// throws for a null credential or an empty id or secret, which Invoke never sends because
        /// the parser rejects those cases. A stored client whose Secret is null makes
        /// FixedTimeEquals throw.
        /// </summary>
        public async Task<ClientDetail> ValidateClientCredentialsAsync(ClientCredentials credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.ClientId) || string.IsNullOrEmpty(credential.Secret))
            {
                throw new InvalidOperationException("credential is null");
            }

            // The client service is resolved from the service locator on every call, not held by
            // the middleware.
            IClientService clientService = ServiceLocator.Resolve<IClientService>();
            var client = await clientService.GetAsync(credential.ClientId);

            if (client == null)
            {
                return null;
            }

            if (!FixedTimeEquals(client.Secret, credential.Secret))
            {
                return null;
            }

            return client;
        }

        /// <summary>
        /// The id is split from the secret at the first colon, so the secret may contain colons:
        /// "app:pa:ss" gives id "app" and secret "pa:ss".
        /// </summary>
        private ClientCredentials ParseBasicAuthenticationScheme(string headerParameter)
        {
            if (string.IsNullOrEmpty(headerParameter) || !headerParameter.StartsWith("Basic"))
            {
                return Invalid(false);
            }

            // After the "Basic " prefix is removed, an empty remainder counts as absent, not
            // malformed.
            headerParameter = headerParameter.Replace("Basic ", "");

            if (string.IsNullOrEmpty(headerParameter))
            {
                return Invalid(false);
            }

            string raw;

            // Bad Base64 input is reported as malformed instead of letting the exception escape
            // Invoke.
            try
            {
                raw = Encoding.UTF8.GetString(Convert.FromBase64String(headerParameter));
            }
            catch (FormatException)
            {
                return Invalid(true);
            }
            catch (ArgumentException)
            {
                return Invalid(true);
            }

            var index = raw.IndexOf(':');
            if (index == -1)
            {
                return Invalid(true);
            }

            var id = raw.Substring(0, index);
            var secret = raw.Substring(index + 1);

            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(secret))
            {
                return new ClientCredentials
                {
                    ClientId = id,
                    Secret = secret,
                    IsPresent = true,
                    IsMalformed = false,
                    Type = "Basic"
                };
            }

            return Invalid(true);
        }

        /// <summary>
        /// The length XOR makes diff nonzero when lengths differ, and every character of actual is
        /// still visited. For "abc" against "abd" the lengths cancel, and 'c' ^ 'd' at index 2
        /// makes the result false. The loop runs once per character of actual, not of expected.
        /// </summary>
        private static bool FixedTimeEquals(string expected, string actual)
        {
            if (expected == null)
            {
                throw new NullReferenceException();
            }

            if (actual == null)
            {
                return false;
            }

            var diff = expected.Length ^ actual.Length;
            for (var i = 0; i < actual.Length; i++)
            {
                // Indexing modulo the expected length stays inside expected when actual is longer.
                // For an empty expected, '\0' is used.
                var e = expected.Length == 0 ? '\0' : expected[i % expected.Length];
                diff |= e ^ actual[i];
            }

            return diff == 0;
        }

        private static ClientCredentials Invalid(bool isMalformed)
        {
            return new ClientCredentials
            {
                IsPresent = false,
                IsMalformed = isMalformed
            };
        }
    }
}
