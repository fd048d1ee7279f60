// Stand-in for Microsoft.Owin.Host.SystemWeb's response headers: the OWIN response header
// dictionary, written to the ASP.NET response before its headers go out (each value once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal sealed class ResponseHeaders : Dictionary<string, string[]>
    {
        private readonly HttpResponseBase _response;
        private readonly Dictionary<string, string[]> _applied = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public ResponseHeaders(HttpResponseBase response)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            _response = response;
        }

        public void Apply()
        {
            foreach (var header in this)
            {
                string[] applied;
                _applied.TryGetValue(header.Key, out applied);
                var values = header.Value ?? new string[0];
                if (applied != null && applied.SequenceEqual(values))
                {
                    continue;
                }
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    _response.ContentType = values.LastOrDefault();
                }
                else if (string.Equals(header.Key, "Location", StringComparison.OrdinalIgnoreCase))
                {
                    _response.RedirectLocation = values.LastOrDefault();
                }
                else if (string.Equals(header.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
                {
                    // cookies are only ever added: write the ones not written yet
                    foreach (var value in values.Except(applied ?? new string[0]))
                    {
                        _response.AppendHeader(header.Key, value);
                    }
                }
                else if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    _response.Headers[header.Key] = string.Join(",", values);
                }
                _applied[header.Key] = values.ToArray();
            }
        }
    }
}
