/*
 * Publishes a login or logout event to the event scheduler as a request passes through, then
 * always hands the request on to the next OWIN middleware. The event kind comes from the options
 * passed at registration, and publishing only happens while the "EventsLoggingEnabled" app setting
 * is true. Login events need an encrypted "message" query value holding a client id. Logout events
 * need a "client_id" query value.
 */
namespace NorbeVex.AuthServer.Core.Middlewares
{
    using NorbeVex.AuthServer.Core.Ancilliary;
    using NorbeVex.AuthServer.Core.Models.Authorization;
    using NorbeVex.EventScheduler.EventPublishingEngine;
    using NorbeVex.EventScheduler.ServiceProxies;
    using NorbeVex.Library;
    using global::Owin;
    using Microsoft.Owin;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class EventsMiddlewareOptions
    {
        public AuthServerEvents EventType { get; set; }
    }

    public class EventsMiddleware : OwinMiddleware
    {
        /// <summary>
        /// Event identifiers sent as EventId, one for each of the two event kinds this middleware
        /// publishes.
        /// </summary>
        private const string Login = "12cda0b9-4d87-e011-a964-6c626d6bbc12";
        private const string Logout = "13cda0b9-4d87-e011-a964-6c626d6bbc12";

        private AuthServerEvents _eventType;
        private string eventId;
        /// <summary>
        /// With this constructor _eventType keeps its default value, so which event is published
        /// depends on that value in the switch below.
        /// </summary>
        public EventsMiddleware(OwinMiddleware next) : base(next)
        {
            
        }
        public EventsMiddleware(OwinMiddleware next, EventsMiddlewareOptions options) : base(next)
        {
            _eventType = options.EventType;
        }
        public override async Task Invoke(IOwinContext context)
        {
            // The setting is read again on every request, so turning it off stops publishing
            // without re-registering the middleware.
            if (AppSettingHelpers.GetValue<bool>("EventsLoggingEnabled"))
            {
                // Event types other than Login and Logout publish nothing.
                switch (_eventType)
                {
                    case AuthServerEvents.Login:
                        LoginEvent(context);
                        break;
                    case AuthServerEvents.Logout:
                        LogoutEvent(context);
                        break;
                }
            }

            // Publishing happens before later middleware runs, so the event is registered whatever
            // the downstream outcome.
            await Next.Invoke(context);
        }
        private void LogoutEvent(IOwinContext context)
        {
            // The client_id query value is used both as the event's SubjectId and as its
            // SubjectValue.
            var returnUrl = context.Request.Query.Get("client_id");
            if(!string.IsNullOrEmpty(returnUrl))
            {
                var e = new NorbeVex.EventScheduler.EventPublishingEngine.Event
                {
                    EventId = Logout,
                    TenantId = UserIdentity.TenantID,
                    UserId = UserIdentity.UserId,
                    SubjectId = returnUrl,
                    SubjectType = "ClientId",
                    SubjectValue = returnUrl
                };

                EventRegisterProxy.RegisterEvent(e);
            }
        }

        private void LoginEvent(IOwinContext context)
        {
            var value = context.Request.Query.Get("message");

            if (!string.IsNullOrEmpty(value))
            {
                // The query value is decrypted into an authorization context with the named
                // serializer. The whole object becomes the event's SubjectValue, and its ClientId
                // becomes the SubjectId.
                CelloAuthorizationContext message = value.DecryptString<CelloAuthorizationContext>("JsonStringSerializer"); 

                if (message != null && !string.IsNullOrEmpty(message.ClientId))
                {
                    var e = new NorbeVex.EventScheduler.EventPublishingEngine.Event
                    {
                        EventId = Login,
                        TenantId = UserIdentity.TenantID,
                        UserId = UserIdentity.UserId,
                        SubjectId = message.ClientId,
                        SubjectType = "AuthorizationContext",
                        SubjectValue = message
                    };

                    EventRegisterProxy.RegisterEvent(e);
                }
            }
        }
    }
}
