// Stand-in for Unity 2 policy injection (Microsoft.Practices.Unity.InterceptionExtension): the
// behavior runs, around each call, the call handlers of the injection policies registered in the
// container (the unity configuration section registers them from its interception element).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public abstract class InjectionPolicy
    {
        /// <summary>The handlers this policy applies to the member; none when it does not match.</summary>
        public abstract IEnumerable<ICallHandler> GetHandlersFor(MethodBase member, IUnityContainer container);
    }

    public class PolicyInjectionBehavior : IInterceptionBehavior
    {
        private readonly IUnityContainer container;

        public PolicyInjectionBehavior(IUnityContainer container)
        {
            this.container = container;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var handlers = container.ResolveAll(typeof(InjectionPolicy)).Cast<InjectionPolicy>()
                .SelectMany(p => p.GetHandlersFor(input.MethodBase, container))
                .ToList();
            // Handlers with an order run first, lowest first; the unordered (0) follow in policy order.
            handlers = handlers.Where(h => h.Order > 0).OrderBy(h => h.Order).Concat(handlers.Where(h => h.Order <= 0)).ToList();

            int index = 0;
            GetNextHandlerDelegate next = null;
            next = () => index < handlers.Count
                ? handlers[index++].Invoke
                : (InvokeHandlerDelegate)((i, n) => getNext()(i, getNext));
            return next()(input, next);
        }
    }
}
