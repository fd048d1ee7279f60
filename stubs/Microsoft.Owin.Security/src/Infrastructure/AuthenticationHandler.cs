// Stand-in for Microsoft.Owin.Security.Infrastructure.AuthenticationHandler: the per-request work of
// an authentication middleware. It answers the authentication manager (AuthenticateAsync,
// GetAuthenticationTypes), puts an active ticket's identity on the request, and applies sign-in,
// sign-out and challenge to the response before its headers go out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security.DataHandler.Encoder;
using AuthenticateDelegate = System.Func<string[], System.Action<System.Security.Principal.IIdentity, System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.IDictionary<string, object>, object>, object, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Security.Infrastructure
{
    public abstract class AuthenticationHandler
    {
        private const string AuthenticateKey = "security.Authenticate";
        private const string CorrelationProperty = ".xsrf";
        private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

        private Task<AuthenticationTicket> _authenticate;
        private Task _applyResponse;
        private AuthenticateDelegate _chained;

        protected IOwinContext Context { get; private set; }

        protected IOwinRequest Request
        {
            get { return Context.Request; }
        }

        protected IOwinResponse Response
        {
            get { return Context.Response; }
        }

        protected PathString RequestPathBase { get; private set; }

        protected SecurityHelper Helper { get; private set; }

        internal AuthenticationOptions BaseOptions { get; private set; }

        protected bool Faulted { get; set; }

        protected async Task BaseInitializeAsync(AuthenticationOptions options, IOwinContext context)
        {
            BaseOptions = options;
            Context = context;
            Helper = new SecurityHelper(context);
            RequestPathBase = Request.PathBase;

            _chained = context.Get<AuthenticateDelegate>(AuthenticateKey);
            context.Set<AuthenticateDelegate>(AuthenticateKey, AuthenticateForManager);
            Response.OnSendingHeaders(state => ((AuthenticationHandler)state).ApplyResponseAsync().Wait(), this);

            await InitializeCoreAsync();

            if (BaseOptions.AuthenticationMode == AuthenticationMode.Active)
            {
                var ticket = await AuthenticateAsync();
                if (ticket != null && ticket.Identity != null)
                {
                    Helper.AddUserIdentity(ticket.Identity);
                }
            }
        }

        internal async Task TeardownAsync()
        {
            await ApplyResponseAsync();
            await TeardownCoreAsync();
            Context.Set<AuthenticateDelegate>(AuthenticateKey, _chained);
        }

        protected virtual Task InitializeCoreAsync()
        {
            return Task.FromResult(0);
        }

        protected virtual Task TeardownCoreAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>Returns true when this handler has answered the request itself.</summary>
        public virtual Task<bool> InvokeAsync()
        {
            return Task.FromResult(false);
        }

        public Task<AuthenticationTicket> AuthenticateAsync()
        {
            // Both this cached task and the one in ApplyResponseAsync are set by a plain null
            // check with no lock, so two threads coming in at once could each start the core call.
            // Katana sets them through LazyInitializer.EnsureInitialized with a lock, so its core
            // methods run at most once.
            return _authenticate ?? (_authenticate = AuthenticateCoreAsync());
        }

        protected abstract Task<AuthenticationTicket> AuthenticateCoreAsync();

        private Task ApplyResponseAsync()
        {
            return _applyResponse ?? (_applyResponse = ApplyResponseCoreAsync());
        }

        protected virtual async Task ApplyResponseCoreAsync()
        {
            await ApplyResponseGrantAsync();
            await ApplyResponseChallengeAsync();
        }

        protected virtual Task ApplyResponseGrantAsync()
        {
            return Task.FromResult(0);
        }

        protected virtual Task ApplyResponseChallengeAsync()
        {
            return Task.FromResult(0);
        }

        private async Task AuthenticateForManager(string[] authenticationTypes, Action<IIdentity, IDictionary<string, string>, IDictionary<string, object>, object> callback, object state)
        {
            if (authenticationTypes == null)
            {
                callback(null, null, BaseOptions.Description.Properties, state);
            }
            else if (authenticationTypes.Contains(BaseOptions.AuthenticationType, StringComparer.Ordinal))
            {
                var ticket = await AuthenticateAsync();
                if (ticket != null && ticket.Identity != null)
                {
                    callback(ticket.Identity, ticket.Properties.Dictionary, BaseOptions.Description.Properties, state);
                }
            }
            if (_chained != null)
            {
                await _chained(authenticationTypes, callback, state);
            }
        }

        /// <summary>Puts a one-time nonce in the properties and in a cookie, against forged callbacks.</summary>
        protected void GenerateCorrelationId(AuthenticationProperties properties)
        {
            var nonceBytes = new byte[32];
            Random.GetBytes(nonceBytes);
            var nonce = TextEncodings.Base64Url.Encode(nonceBytes);
            Response.Cookies.Append(CorrelationCookieName, nonce, new CookieOptions { HttpOnly = true, Secure = Request.IsSecure });
            properties.Dictionary[CorrelationProperty] = nonce;
        }

        protected bool ValidateCorrelationId(AuthenticationProperties properties, ILogger logger)
        {
            var cookie = Request.Cookies[CorrelationCookieName];
            if (string.IsNullOrWhiteSpace(cookie))
            {
                logger?.WriteWarning("Correlation cookie not found.");
                return false;
            }
            Response.Cookies.Delete(CorrelationCookieName, new CookieOptions { HttpOnly = true, Secure = Request.IsSecure });
            string nonce;
            if (!properties.Dictionary.TryGetValue(CorrelationProperty, out nonce) || !string.Equals(cookie, nonce, StringComparison.Ordinal))
            {
                logger?.WriteWarning("Correlation cookie does not match the state.");
                return false;
            }
            properties.Dictionary.Remove(CorrelationProperty);
            return true;
        }

        private string CorrelationCookieName
        {
            get { return ".AspNet.Correlation." + BaseOptions.AuthenticationType; }
        }
    }

    public abstract class AuthenticationHandler<TOptions> : AuthenticationHandler where TOptions : AuthenticationOptions
    {
        protected TOptions Options { get; private set; }

        internal Task Initialize(TOptions options, IOwinContext context)
        {
            Options = options;
            return BaseInitializeAsync(options, context);
        }
    }
}
