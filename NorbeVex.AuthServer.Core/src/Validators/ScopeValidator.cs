using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.Validators
{
    /// <summary>
    /// Checks requested scopes against the client's restrictions and the scopes the server knows,
    /// and keeps the scopes granted.
    /// </summary>
    [Serializable]
    public class ScopeValidator
    {
        public ScopeValidator()
        {
            GrantedScopes = new List<Scope>();
        }

        public List<Scope> GrantedScopes { get; set; }

        public bool ContainsOpenIdScopes { get; private set; }

        public bool ContainsResourceScopes { get; private set; }

        /// <summary>
        /// A client without scope restrictions may ask for any scope; otherwise every requested
        /// scope must be among its restrictions (a JSON array or a comma separated list).
        /// </summary>
        public bool AreScopesAllowed(ClientDetail client, IEnumerable<string> requestedScopes)
        {
            if (client == null)
                return false;

            if (string.IsNullOrWhiteSpace(client.ScopeRestrictions))
                return true;

            var restrictions = client.ScopeRestrictions.TrimStart().StartsWith("[")
                ? JsonSerializerFactory.DeserializeFromString<List<string>>(client.ScopeRestrictions)
                : client.ScopeRestrictions.Split(',').Select(s => s.Trim()).ToList();

            return (requestedScopes ?? Enumerable.Empty<string>()).All(s => restrictions.Contains(s));
        }

        /// <summary>
        /// Every requested scope must be one of the available scopes ("all" grants them all).
        /// The matching scopes become the granted ones.
        /// </summary>
        public bool AreScopesValid(IEnumerable<string> requestedScopes, IEnumerable<Scope> availableScopes)
        {
            var requested = (requestedScopes ?? Enumerable.Empty<string>()).ToList();
            var available = (availableScopes ?? Enumerable.Empty<Scope>()).ToList();

            if (requested.Count == 0)
                return false;

            var granted = new List<Scope>();
            foreach (var name in requested)
            {
                if (name == "all")
                {
                    granted.AddRange(available.Where(a => !granted.Contains(a)));
                    continue;
                }

                var scope = available.FirstOrDefault(a => a.Name == name);
                if (scope == null)
                    return false;

                if (!granted.Contains(scope))
                    granted.Add(scope);
            }

            GrantedScopes = granted;
            ContainsOpenIdScopes = granted.Any(s => s.IsOpenIdScope);
            ContainsResourceScopes = granted.Any(s => !s.IsOpenIdScope);
            return true;
        }
    }
}
