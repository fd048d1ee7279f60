// Stand-in for Microsoft.Owin.Host.SystemWeb's request environment: the OWIN environment of one
// ASP.NET request (status code, reason phrase and user read and written through to HttpContext),
// its OnSendingHeaders callbacks, and the point where the pipeline hands the request to ASP.NET.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal sealed class OwinRequestState
    {
        private const string StateKey = "host.SystemWeb.RequestState";
        private readonly TaskCompletionSource<object> _exited = new TaskCompletionSource<object>();
        private readonly TaskCompletionSource<object> _resume = new TaskCompletionSource<object>();
        private readonly List<Tuple<Action<object>, object>> _sendingHeaders = new List<Tuple<Action<object>, object>>();
        private bool _headersSent;

        public OwinRequestState(HttpContextBase context)
        {
            var request = context.Request;
            var pathBase = (request.ApplicationPath ?? "/").TrimEnd('/');
            var path = request.Path ?? "/";
            var url = request.Url;
            Headers = new ResponseHeaders(context.Response);
            // Unlike Katana's System.Web host, this environment fixes owin.CallCancelled at
            // CancellationToken.None, so it is never cancelled when the client disconnects. It
            // also fixes owin.RequestProtocol at HTTP/1.1 instead of reading the server's
            // protocol, and sets no server.LocalIpAddress, server.LocalPort or server.RemotePort
            // entries.
            Environment = new OwinEnvironment(context)
            {
                { "owin.Version", "1.0" },
                { "owin.CallCancelled", CancellationToken.None },
                { "owin.RequestMethod", request.HttpMethod },
                { "owin.RequestScheme", url != null ? url.Scheme : "http" },
                { "owin.RequestProtocol", "HTTP/1.1" },
                { "owin.RequestPathBase", pathBase },
                { "owin.RequestPath", path.Length >= pathBase.Length ? path.Substring(pathBase.Length) : path },
                { "owin.RequestQueryString", url != null ? url.Query.TrimStart('?') : string.Empty },
                { "owin.RequestHeaders", RequestHeaders(request) },
                { "owin.RequestBody", request.InputStream },
                { "owin.ResponseHeaders", Headers },
                { "owin.ResponseBody", context.Response.OutputStream },
                { "server.RemoteIpAddress", request.UserHostAddress },
                { "server.IsLocal", request.IsLocal },
                { "server.OnSendingHeaders", new Action<Action<object>, object>((callback, state) => _sendingHeaders.Add(Tuple.Create(callback, state))) },
                { "System.Web.HttpContextBase", context },
                { StateKey, this }
            };
            context.Items["owin.Environment"] = Environment;
            context.Items[StateKey] = this;
        }

        public IDictionary<string, object> Environment { get; private set; }

        public ResponseHeaders Headers { get; private set; }

        public Task Pipeline { get; private set; }

        public Task Exited
        {
            get { return _exited.Task; }
        }

        public static OwinRequestState Of(HttpContextBase context)
        {
            return context.Items[StateKey] as OwinRequestState;
        }

        /// <summary>The pipeline's last component: hands the request to ASP.NET, then waits for its end.</summary>
        public static Task ExitToAspNet(IDictionary<string, object> environment)
        {
            var state = (OwinRequestState)environment[StateKey];
            state._exited.TrySetResult(null);
            return state._resume.Task;
        }

        public void Run(AppFunc pipeline)
        {
            try
            {
                Pipeline = pipeline(Environment);
            }
            catch (Exception e)
            {
                var failed = new TaskCompletionSource<object>();
                failed.SetException(e);
                Pipeline = failed.Task;
            }
        }

        public void Resume()
        {
            _resume.TrySetResult(null);
        }

        /// <summary>Runs the OnSendingHeaders callbacks once, last registered first, then writes the headers.</summary>
        public void SendingHeaders()
        {
            if (_headersSent)
            {
                return;
            }
            _headersSent = true;
            for (var i = _sendingHeaders.Count - 1; i >= 0; i--)
            {
                _sendingHeaders[i].Item1(_sendingHeaders[i].Item2);
            }
            Headers.Apply();
        }

        private static IDictionary<string, string[]> RequestHeaders(HttpRequestBase request)
        {
            var headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            // owin.RequestHeaders is a copy taken when the state is built, unlike Katana's, which
            // wraps the live request headers, so a header added or removed later on either side
            // does not show in the other.
            foreach (string key in request.Headers)
            {
                headers[key] = request.Headers.GetValues(key);
            }
            if (request.Url != null)
            {
                // Mono's FastCGI server drops the port from Host; the request URL keeps it
                headers["Host"] = new[] { request.Url.Authority };
            }
            return headers;
        }

        /// <summary>An environment whose status code, reason phrase and user are those of the HttpContext.</summary>
        private sealed class OwinEnvironment : Dictionary<string, object>, IDictionary<string, object>
        {
            private readonly HttpContextBase _context;

            public OwinEnvironment(HttpContextBase context)
                : base(StringComparer.Ordinal)
            {
                _context = context;
                Add("owin.ResponseStatusCode", null);
                Add("owin.ResponseReasonPhrase", null);
                Add("server.User", null);
            }

            object IDictionary<string, object>.this[string key]
            {
                get
                {
                    object value;
                    if (!((IDictionary<string, object>)this).TryGetValue(key, out value))
                    {
                        throw new KeyNotFoundException(key);
                    }
                    return value;
                }
                set
                {
                    switch (key)
                    {
                        case "owin.ResponseStatusCode":
                            _context.Response.StatusCode = (int)value;
                            break;
                        case "owin.ResponseReasonPhrase":
                            _context.Response.StatusDescription = (string)value;
                            break;
                        case "server.User":
                            _context.User = (IPrincipal)value;
                            Thread.CurrentPrincipal = (IPrincipal)value;
                            break;
                        default:
                            this[key] = value;
                            break;
                    }
                }
            }

            bool IDictionary<string, object>.TryGetValue(string key, out object value)
            {
                switch (key)
                {
                    case "owin.ResponseStatusCode":
                        value = _context.Response.StatusCode;
                        return true;
                    case "owin.ResponseReasonPhrase":
                        value = _context.Response.StatusDescription;
                        return true;
                    case "server.User":
                        value = _context.User;
                        return true;
                    default:
                        return TryGetValue(key, out value);
                }
            }
        }
    }
}
