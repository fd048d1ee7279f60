/*
 * Builds the shared setup the auth server tests run against. Fake<T> turns a dictionary of
 * name-keyed lambdas into an implementation of an interface, and AuthServerFixture uses it to stub
 * password decryption, scopes, tenants and users, and to back the client data layer with the
 * in-memory Clients dictionary. Init registers these fakes and the real services in ServiceLocator
 * under each interface's type name. A lock and a ready flag make repeated calls from test
 * constructors do nothing. Tests call AddClient to put a client into Clients before asking
 * ClientService or CodeService for it, and each lookup hands back a shallow copy of the stored
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Contracts.Settings;
using NorbeVex.AuthServer.Core.Services.Serializers;
using NorbeVex.AuthServer.Core.Services.Settings;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.AuthServer.Core.SqlDAL;
using NorbeVex.Tests.SqlServer;
using Xunit;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library.Encryption;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// An interface implementation whose methods are the given functions (by method name); any
    /// other method returns its type's default (a completed task for async methods).
    /// </summary>
    public class Fake<T> : RealProxy where T : class
    {
        /// <summary>
        /// Bodies are keyed by method name only, so overloads with the same name share one body.
        /// Each body receives the call's arguments as an object array in parameter order.
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> _methods;

        /// <summary>
        /// base(typeof(T)) sets the type the transparent proxy poses as. RealProxy can only do this
        /// for an interface or a MarshalByRefObject type.
        /// </summary>
        private Fake(Dictionary<string, Func<object[], object>> methods) : base(typeof(T))
        {
            _methods = methods;
        }

        public static T With(Dictionary<string, Func<object[], object>> methods = null)
        {
            // A null dictionary becomes an empty one, so With() with no argument gives an object
            // whose every method returns its default.
            return (T)new Fake<T>(methods ?? new Dictionary<string, Func<object[], object>>()).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            Func<object[], object> body;
            // For example, a fake holding only "DecryptPassword" answers DecryptPassword(x, y)
            // with y, while every other method of the interface falls through to Default of its
            // return type.
            object result = _methods.TryGetValue(method.Name, out body) ? body(call.Args) : Default(method.ReturnType);
            // The ReturnMessage carries no out arguments (null, count 0), so a body cannot set out
            // or ref parameters.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private static object Default(Type type)
        {
            // A plain Task gets an already completed Task<int>, which awaits at once.
            if (type == typeof(Task)) return Task.FromResult(0);
            // For Task<X>, the default of X is computed recursively and wrapped by
            // Task.FromResult<X>, which is built through reflection. For example, Task<bool>
            // yields a completed task holding false, and Task<string> a completed task holding
            // null.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new object[] { Default(type.GetGenericArguments()[0]) });
            // Value types other than void get a zeroed instance (0 for int, false for bool).
            // Reference types and void give null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// The authorization server's services as the container hands them out, over clients kept
    /// in memory (secrets stored as given) and the authorization code store in the SQL Server stand-in: one tenant ("acme") with one web client that uses
    /// the code flow and may redirect to https://app.example/callback only.
    /// </summary>
    public static class AuthServerFixture
    {
        /// <summary>
        /// A new Guid in each process, so every run has a fresh tenant. The fakes below compare
        /// against its string form.
        /// </summary>
        public static readonly Guid TenantId = Guid.NewGuid();
        public const string CompanyCode = "acme";
        /// <summary>
        /// Keyed by client Id. The faked GetAsync reads from this dictionary.
        /// </summary>
        public static readonly Dictionary<Guid, ClientDetail> Clients = new Dictionary<Guid, ClientDetail>();
        public static IClientService ClientService;
        public static IAuthorizationCodeService CodeService;

        /// <summary>
        /// Serializes Init. _ready is set only after every registration, so an Init that fails
        /// partway, for example at the connection string assert, leaves it false and the next call
        /// starts over.
        /// </summary>
        private static readonly object Gate = new object();
        private static bool _ready;

        public static void Init()
        {
            lock (Gate)
            {
                if (_ready) return;
                // Stops Init before anything is registered when no SQL Server connection string is
                // set.
                Assert.NotNull(SqlServerStandIn.ConnectionString);

                // Decryption returns its second argument unchanged, so a secret comes back exactly
                // as AddClient stored it.
                var plain = Fake<IPasswordEncrptionService>.With(new Dictionary<string, Func<object[], object>>
                {
                    { "DecryptPassword", a => a[1] }
                });
                // Guid.Parse throws FormatException for a client id that is not a Guid. An unknown
                // Guid gives a completed task holding null, and a known one gives a task holding a
                // copy of the entry.
                var clientDal = Fake<IClientDetailsDAL>.With(new Dictionary<string, Func<object[], object>>
                {
                    { "GetAsync", a => { ClientDetail c; Clients.TryGetValue(Guid.Parse((string)a[0]), out c); return Task.FromResult(c == null ? null : Copy(c)); } }
                });
                ClientService = new ClientService(clientDal, plain);

                // The code service shares ClientService, so codes resolve against the same
                // in-memory clients.
                CodeService = new AuthorizationCodeService(new AuthorizationCodeDAL(), ClientService);

                // The only tenant the fakes below recognize: company code "acme", identified by
                // TenantId's string.
                var tenant = new TenantDetails { TenantCodeString = CompanyCode, Identifier = TenantId.ToString() };
                Register<IAuthServerResourceProvider>(new EmbeddedResourceProvider());
                Register<IAppSettingsProvider>(new FileSettingsProvider());
                Register<ISerializer>(new JsonStringSerializer());
                // A second registration of the serializer under the name "JsonStringSerializer",
                // alongside the one Register made under the interface's name.
                ServiceLocator.RegisterInstance(typeof(ISerializer), new JsonStringSerializer(), "JsonStringSerializer");
                Register<ICustomRequestValidator>(new CustomRequestValidator());
                Register<IClientService>(ClientService);
                // Every tenant gets the same two scopes: "openid", marked as the OpenID scope, and
                // "api". Any other scope name is unknown to the scope service.
                Register<IScopeService>(new ScopeService(Fake<IScopeProvider>.With(new Dictionary<string, Func<object[], object>>
                {
                    { "GetTenantSpecificScopes", a => Task.FromResult<IEnumerable<Scope>>(new[]
                        {
                            new Scope { Name = "openid", IsOpenIdScope = true, Claims = new List<ScopeClaim>() },
                            new Scope { Name = "api", Claims = new List<ScopeClaim>() }
                        }) }
                })));
                // Only "acme" and TenantId's string are recognized. Any other code or id gives a
                // completed task holding null.
                Register(Fake<ITenantValidator>.With(new Dictionary<string, Func<object[], object>>
                {
                    { "ValidateTenantFromCode", a => Task.FromResult((string)a[0] == CompanyCode ? tenant : null) },
                    { "ValidateTenantId", a => Task.FromResult((string)a[0] == TenantId.ToString() ? new Tenant { TenantDetails = tenant } : null) }
                }));
                // The validators resolve the tenant service without calling it here; one registered by
                // other tests is kept.
                try
                {
                    ServiceLocator.Resolve<ITenantService>();
                }
                catch (Exception)
                {
                    Register(Fake<ITenantService>.With());
                }
                // Every method of this user service returns its type's default.
                Register(Fake<IUserService>.With());
                _ready = true;
            }
        }

        /// <summary>A web client of the tenant using the code flow, stored with a plain secret.</summary>
        public static ClientDetail AddClient(Action<ClientDetail> change = null)
        {
            // The redirect list is a JSON array string holding the one address the tests send as
            // redirect_uri. The token tests override the 300 code lifetime with -1 to get codes
            // that have already expired.
            var client = new ClientDetail
            {
                Id = Guid.NewGuid(),
                TenantId = TenantId,
                Name = "App",
                Secret = "secret",
                ApplicationTypes = "ExternalTenant",
                ClientType = "Web",
                Flows = "Code",
                RedirectUris = "[\"https://app.example/callback\"]",
                AuthorizationCodeLifetime = 300,
                Status = true
            };
            // The change runs before the client is stored, so the stored entry and the returned
            // object both carry it, for example c => c.Flows = "Implicit".
            if (change != null) change(client);
            // The indexer replaces any entry with the same Id instead of throwing.
            Clients[client.Id] = client;
            return client;
        }

        private static ClientDetail Copy(ClientDetail c)
        {
            // MemberwiseClone is protected, so it is called through reflection. The copy is
            // shallow: top-level properties can be set on it without touching the stored entry.
            return (ClientDetail)c.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
        }

        internal static void Register<T>(T instance) where T : class
        {
            // The registration name is the interface's simple type name. Tests call this again
            // with new fakes for the same interface just before the code that resolves them.
            ServiceLocator.RegisterInstance(typeof(T), instance, typeof(T).Name);
        }
    }
}
