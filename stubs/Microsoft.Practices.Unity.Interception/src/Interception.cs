// Stand-in for Unity 2 interception (Microsoft.Practices.Unity.InterceptionExtension): behaviors,
// the interface interceptor (a RealProxy over the interface) and the registration members that
// ask for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    /// <summary>
    /// This stub declares only Invoke, while Unity 2's contract also has GetRequiredInterfaces and
    /// WillExecute, and Unity 2 skips behaviors whose WillExecute is false.
    /// </summary>
    public interface IInterceptionBehavior
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);
    }

    public abstract class InterceptionBehaviorBase : InjectionMember
    {
        internal abstract IInterceptionBehavior Create(IUnityContainer container);
    }

    /// <summary>Asks for behavior T, built by the container, on the objects of a registration.</summary>
    public class InterceptionBehavior<T> : InterceptionBehaviorBase where T : IInterceptionBehavior
    {
        internal override IInterceptionBehavior Create(IUnityContainer container)
        {
            return (IInterceptionBehavior)container.Resolve(typeof(T), null);
        }
    }

    /// <summary>Wraps the objects of a registration in a proxy running the registration's behaviors.</summary>
    public class Interceptor<T> : InjectionMember where T : InterfaceInterceptor, new()
    {
        /// <summary>
        /// Only InterfaceInterceptor and classes derived from it can be named here, while Unity 2
        /// also takes other interceptors such as TransparentProxyInterceptor and
        /// VirtualMethodInterceptor.
        /// </summary>
        public override object OnResolved(IUnityContainer container, Type type, object instance, InjectionMember[] members)
        {
            var behaviors = members.OfType<InterceptionBehaviorBase>().Select(b => b.Create(container))
                .ToList();
            return new T().CreateProxy(type, instance, behaviors);
        }
    }

    public class InterfaceInterceptor
    {
        public object CreateProxy(Type interfaceType, object target, IEnumerable<IInterceptionBehavior> behaviors)
        {
            if (!interfaceType.IsInterface)
                throw new ArgumentException("Only interfaces can be intercepted: " + interfaceType.FullName, "interfaceType");

            return new InterceptingProxy(interfaceType, target, behaviors.ToList()).GetTransparentProxy();
        }

        private class InterceptingProxy : RealProxy
        {
            private readonly object target;

            private readonly IList<IInterceptionBehavior> behaviors;

            public InterceptingProxy(Type interfaceType, object target, IList<IInterceptionBehavior> behaviors)
                : base(interfaceType)
            {
                this.target = target;
                this.behaviors = behaviors;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var input = new MethodInvocation(target, call.MethodBase, call.Args);
                int index = 0;
                GetNextInterceptionBehaviorDelegate getNext = null;
                getNext = () => index < behaviors.Count ? behaviors[index++].Invoke : (InvokeInterceptionBehaviorDelegate)((i, n) => InvokeTarget(i));

                var result = getNext()(input, getNext);
                return result.Exception != null
                    ? new ReturnMessage(result.Exception, call)
                    : new ReturnMessage(result.ReturnValue, input.Arguments, input.Arguments.Length, call.LogicalCallContext, call);
            }

            private static IMethodReturn InvokeTarget(IMethodInvocation input)
            {
                try
                {
                    return input.CreateMethodReturn(input.MethodBase.Invoke(input.Target, input.Arguments), input.Arguments);
                }
                catch (TargetInvocationException ex)
                {
                    return input.CreateExceptionMethodReturn(ex.InnerException);
                }
            }
        }
    }
}
