// Stand-in for Unity 2 interception (Microsoft.Practices.Unity.InterceptionExtension): the call
// handler contract and the call that runs through the handlers.
using System;
using System.Reflection;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    public interface ICallHandler
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

        int Order { get; set; }
    }

    public interface IMethodInvocation
    {
        MethodBase MethodBase { get; }

        object Target { get; }

        object[] Arguments { get; }

        IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs);

        IMethodReturn CreateExceptionMethodReturn(Exception ex);
    }

    public interface IMethodReturn
    {
        object ReturnValue { get; }

        Exception Exception { get; }
    }

    internal class MethodInvocation : IMethodInvocation
    {
        public MethodInvocation(object target, MethodBase method, object[] arguments)
        {
            Target = target;
            MethodBase = method;
            Arguments = arguments;
        }

        public MethodBase MethodBase { get; private set; }

        public object Target { get; private set; }

        public object[] Arguments { get; private set; }

        public IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs)
        {
            // This stub ignores the outputs argument, while in Unity 2 the outputs become the
            // Outputs of the returned IMethodReturn, a member that this stub's interface lacks.
            return new MethodReturn { ReturnValue = returnValue };
        }

        public IMethodReturn CreateExceptionMethodReturn(Exception ex)
        {
            return new MethodReturn { Exception = ex };
        }
    }

    internal class MethodReturn : IMethodReturn
    {
        public object ReturnValue { get; set; }

        public Exception Exception { get; set; }
    }
}
