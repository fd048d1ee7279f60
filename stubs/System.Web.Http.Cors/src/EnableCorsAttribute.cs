// Stand-in for System.Web.Http.Cors.EnableCorsAttribute: the cross-origin policy of a Web API
// controller, or the default one given to config.EnableCors. Lists are comma-separated, "*" allows all.
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.Http.Cors
{
    /// <summary>
    /// A null or empty origins string gives an empty Origins list in this stub, whereas Web API's
    /// attribute throws an argument exception for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
            : this(origins, headers, methods, null)
        {
        }

        public EnableCorsAttribute(string origins, string headers, string methods, string exposedHeaders)
        {
            Origins = Split(origins);
            Headers = Split(headers);
            Methods = Split(methods);
            ExposedHeaders = Split(exposedHeaders);
            PreflightMaxAge = -1;
        }

        public IList<string> Origins { get; private set; }

        public IList<string> Headers { get; private set; }

        public IList<string> Methods { get; private set; }

        public IList<string> ExposedHeaders { get; private set; }

        public bool SupportsCredentials { get; set; }

        public long PreflightMaxAge { get; set; }

        internal static bool Allows(IList<string> allowed, string value)
        {
            return allowed.Contains("*") || allowed.Contains(value, StringComparer.OrdinalIgnoreCase);
        }

        private static IList<string> Split(string list)
        {
            return (list ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }
    }
}
