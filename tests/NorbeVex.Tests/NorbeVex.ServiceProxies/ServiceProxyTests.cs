/*
 * RecordingService<T> is a RealProxy whose transparent proxy is registered in ServiceLocator for
 * T. Proxy classes that resolve T therefore reach Invoke, which records the call and answers from
 * Results by method name. The tests check how AccessControlProxy and TenantProxy handle their
 * arguments before calling, or not calling, the service.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using Xunit;

namespace NorbeVex.Tests.ServiceProxies
{
    /// <summary>A service registered in the ServiceLocator under its interface name: records each call and answers from Results.</summary>
    public class RecordingService<T> : RealProxy where T : class
    {
        public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
        public readonly Dictionary<string, object> Results = new Dictionary<string, object>();

        /// <summary>
        /// Constructing the object is enough to install it: the proxy is registered under T and the
        /// interface's name.
        /// </summary>
        public RecordingService() : base(typeof(T))
        {
            ServiceLocator.RegisterInstance(typeof(T), GetTransparentProxy(), typeof(T).Name);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call);
            object result;
            // A method without an entry returns null. Results is keyed by name only, so overloads
            // share one answer.
            Results.TryGetValue(call.MethodName, out result);
            // The return message carries no out arguments and reuses the call's context.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    public class ServiceProxyTests
    {
        [Fact]
        public void CheckPermissionGrantsAnEmptyPermissionAndAsksTheServiceOtherwise()
        {
            var service = new RecordingService<IAccessControlService>();
            service.Results["CheckPrivilege"] = false;

            // An empty or null permission returns true at once; service.Calls stays empty, so the
            // service is never asked.
            Assert.True(AccessControlProxy.CheckPermission(""));
            Assert.True(AccessControlProxy.CheckPermission(null));
            Assert.Empty(service.Calls);

            // Any other permission is passed to the service as-is, and the service's false is
            // returned.
            Assert.False(AccessControlProxy.CheckPermission("View_Tenant"));
            Assert.Equal("View_Tenant", Assert.Single(service.Calls).GetArg(0));
        }

        [Fact]
        public void ProvisionTenantWithConnStringTrimsTheConnectionStrings()
        {
            var service = new RecordingService<ITenantService>();
            service.Results["ProvisionTenantWithConnString"] = "T1";

            // Leading spaces and the trailing " \r\n" are trimmed before the connection string is
            // sent as the third argument.
            Assert.Equal("T1", TenantProxy.ProvisionTenantWithConnString(new Tenant(), new TenantLicense(), "  Application=Default;ConnectionString=Data Source=x \r\n"));
            Assert.Equal("Application=Default;ConnectionString=Data Source=x", service.Calls[0].GetArg(2));

            // A null connection string is passed through as null rather than causing an exception.
            TenantProxy.ProvisionTenantWithConnString(new Tenant(), new TenantLicense(), null);
            Assert.Null(service.Calls[1].GetArg(2));
        }
    }
}
