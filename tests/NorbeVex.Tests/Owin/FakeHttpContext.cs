/*
 * Provides an in-memory ASP.NET context for driving the OWIN bridge without a web server. The
 * request is always a local, bodiless GET for the given path and carries at most one extra header.
 * The response keeps its status, headers and body in memory so tests can read what the pipeline
 * wrote. The Items table lasts for the life of one context, so data placed there at the start of a
 * request is still there at its end.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Security.Principal;
using System.Web;

namespace NorbeVex.Tests.Owin
{
    /// <summary>An ASP.NET request and response in memory, for running the OWIN bridge without a web server.</summary>
    internal sealed class FakeHttpContext : HttpContextBase
    {
        private readonly FakeRequest _request;
        private readonly FakeResponse _response = new FakeResponse();
        private readonly Hashtable _items = new Hashtable();

        /// <summary>
        /// The header is optional; when a name is given it is added once, with a value that may be
        /// null.
        /// </summary>
        public FakeHttpContext(string path, string header = null, string value = null)
        {
            _request = new FakeRequest(path);
            if (header != null)
            {
                _request.Headers.Add(header, value);
            }
        }

        public override HttpRequestBase Request => _request;

        public override HttpResponseBase Response => _response;

        public override IDictionary Items => _items;

        public override IPrincipal User { get; set; }

        /// <summary>
        /// There is no HttpApplication, so the code under test must run without one.
        /// </summary>
        public override HttpApplication ApplicationInstance => null;

        private sealed class FakeRequest : HttpRequestBase
        {
            private readonly string _path;
            private readonly NameValueCollection _headers = new NameValueCollection();

            public FakeRequest(string path)
            {
                _path = path;
            }

            public override string ApplicationPath => "/";
            public override string Path => _path;
            public override System.Uri Url => new System.Uri("http://localhost" + _path);
            public override string HttpMethod => "GET";
            public override NameValueCollection Headers => _headers;
            public override Stream InputStream => Stream.Null;
            public override string UserHostAddress => "127.0.0.1";
            public override bool IsLocal => true;
        }

        private sealed class FakeResponse : HttpResponseBase
        {
            private readonly NameValueCollection _headers = new NameValueCollection();
            private readonly MemoryStream _body = new MemoryStream();

            /// <summary>
            /// The status starts at 200; OwinPipelineTests.Send replaces it only when a test passes
            /// a different ASP.NET status.
            /// </summary>
            public override int StatusCode { get; set; } = 200;
            public override string StatusDescription { get; set; }
            public override string ContentType { get; set; }
            public override string RedirectLocation { get; set; }
            public override NameValueCollection Headers => _headers;
            public override Stream OutputStream => _body;

            /// <summary>
            /// Adds rather than replaces, so repeated header names such as several Set-Cookie
            /// values build up under one key.
            /// </summary>
            public override void AppendHeader(string name, string value)
            {
                _headers.Add(name, value);
            }
        }
    }
}
