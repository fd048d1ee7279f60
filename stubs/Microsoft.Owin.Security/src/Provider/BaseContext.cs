// Stand-in for Microsoft.Owin.Security.Provider: the contexts that authentication providers hand to
// their callbacks.
using System.Collections.Generic;
using System.Security.Claims;

namespace Microsoft.Owin.Security.Provider
{
    public abstract class BaseContext
    {
        protected BaseContext(IOwinContext context)
        {
            OwinContext = context;
        }

        public IOwinContext OwinContext { get; private set; }

        public IOwinRequest Request
        {
            get { return OwinContext.Request; }
        }

        public IOwinResponse Response
        {
            get { return OwinContext.Response; }
        }

        public IDictionary<string, object> Environment
        {
            get { return OwinContext.Environment; }
        }
    }

    public abstract class BaseContext<TOptions> : BaseContext
    {
        protected BaseContext(IOwinContext context, TOptions options)
            : base(context)
        {
            Options = options;
        }

        public TOptions Options { get; private set; }
    }

    public abstract class EndpointContext : BaseContext
    {
        protected EndpointContext(IOwinContext context)
            : base(context)
        {
        }

        public bool IsRequestCompleted { get; private set; }

        public void RequestCompleted()
        {
            IsRequestCompleted = true;
        }
    }

    public abstract class ReturnEndpointContext : EndpointContext
    {
        protected ReturnEndpointContext(IOwinContext context, AuthenticationTicket ticket)
            : base(context)
        {
            if (ticket != null)
            {
                Identity = ticket.Identity;
                Properties = ticket.Properties;
            }
        }

        public ClaimsIdentity Identity { get; set; }

        public AuthenticationProperties Properties { get; set; }

        public string SignInAsAuthenticationType { get; set; }

        public string RedirectUri { get; set; }
    }
}
