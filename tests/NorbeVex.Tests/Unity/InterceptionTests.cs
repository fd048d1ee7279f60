/*
 * Tests that a call handler named in a unity section's interception policy wraps calls made
 * through an interface-intercepted registration. Intercepted reads the section with
 * UnityConfigurationTests.ReadSection, configures a fresh container from it, registers IGreeter to
 * Greeter with policy injection and resolves the proxy. RecordingHandler.Seen is static and shared
 * by every test, so each test clears it before calling.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using Xunit;

namespace NorbeVex.Tests.Unity
{
    /// <summary>Records each call it sees; refuses calls whose first argument is "refused", as a licence check does.</summary>
    public class RecordingHandler : ICallHandler
    {
        /// <summary>
        /// Static so the tests can read what the handler instances recorded, since those instances
        /// are created by the container from the configured type name.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();

        public int Order { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            // The check comes before getNext, so a refused call never reaches Greeter and is never
            // recorded.
            if ("refused".Equals(input.Arguments[0]))
                return input.CreateExceptionMethodReturn(new InvalidOperationException("refused"));

            // A target exception comes back in result.Exception instead of being thrown here, so
            // it is recorded too; Greet(null) adds "IGreeter.Greet:ArgumentNullException".
            var result = getNext()(input, getNext);
            Seen.Add(input.MethodBase.DeclaringType.Name + "." + input.MethodBase.Name + ":" + (result.Exception != null ? result.Exception.GetType().Name : result.ReturnValue));
            return result;
        }
    }

    /// <summary>The service containers' registration with policy injection, the handlers configured in the unity section.</summary>
    public class InterceptionTests
    {
        private static IGreeter Intercepted()
        {
            var section = UnityConfigurationTests.ReadSection(
                "<unity><container name=\"Services\"><extension type=\"Interception\"/><interception><policy name=\"All\">"
                + "<callHandler name=\"recording\" type=\"NorbeVex.Tests.Unity.RecordingHandler, NorbeVex.Tests\"/></policy></interception></container></unity>");
            var container = new UnityContainer();
            section.Containers["Services"].Configure(container);
            // The name typeof(IGreeter).Name, "IGreeter", must match the name used to resolve.
            container.RegisterType(typeof(IGreeter), typeof(Greeter), typeof(IGreeter).Name,
                new InterceptionBehavior<PolicyInjectionBehavior>(), new Interceptor<InterfaceInterceptor>());
            return container.Resolve<IGreeter>(typeof(IGreeter).Name);
        }

        [Fact]
        public void HandlersRunAroundTheCallAndSeeItsResultOrFailure()
        {
            RecordingHandler.Seen.Clear();
            var greeter = Intercepted();

            Assert.Equal("Hello Bo", greeter.Greet("Bo"));
            Assert.Throws<ArgumentNullException>(() => greeter.Greet(null));
            // Entries appear in call order, one per call that reached the target.
            Assert.Equal(new[] { "IGreeter.Greet:Hello Bo", "IGreeter.Greet:ArgumentNullException" }, RecordingHandler.Seen);
        }

        [Fact]
        public void HandlerFailureReachesTheCallerWithoutRunningTheTarget()
        {
            RecordingHandler.Seen.Clear();

            var ex = Assert.Throws<InvalidOperationException>(() => Intercepted().Greet("refused"));

            Assert.Equal("refused", ex.Message);
            // Empty because the refusal returns before Seen.Add.
            Assert.Empty(RecordingHandler.Seen);
        }
    }
}
