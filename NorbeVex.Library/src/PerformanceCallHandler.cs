/*
 * Unity interception handler that reports each intercepted call to the shared
 * PerformanceDispatcher. StartIntercept runs before the rest of the pipeline and StopIntercept
 * after it, and the call is named by interface and method.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Library
{
    public class PerformanceCallHandler : ICallHandler
    {
        static PerformanceDispatcher _dispatcher = NorbeVex.Library.Introspection.Dispatchers.PerformanceDispatcher;

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var type = input.MethodBase.DeclaringType;
            var method = input.MethodBase.Name;
            var typeName = type.IsInterface ? type.FullName : GetInterfaceName(type, method);

            if(type.Name == "IExpressionParserProvider")
            {
                // Calls on this interface pass straight through without any performance reporting.
                return getNext()(input, getNext);
            }

            
            var context = new PerformanceIntrospectionContext {
                TypeName = typeName,
                MethodName = method
            };
            _dispatcher.StartIntercept(context);
            var next = getNext()(input, getNext);
            // The pipeline returns exceptions inside IMethodReturn rather than throwing them, so
            // they are copied onto the context before StopIntercept.
            context.Exception = next != null ? next.Exception : null;
            _dispatcher.StopIntercept(context);
            return next;
        }

        static string GetInterfaceName(Type baseType, string methodName, Type[] paramTypes = null)
        {
            if (baseType.IsInterface)
            {
                return baseType.FullName;
            }

            var types = baseType.GetInterfaces();
            if (types == null) return baseType.FullName;

            // With no paramTypes, any interface that has a public instance method of that name
            // matches, whatever its overloads. The first match wins; otherwise the class's own
            // name is used.
            var matches = (paramTypes == null ?
                types.Where(x => x.GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == methodName)) :
                types.Where(x => x.GetMethod(methodName, paramTypes) != null));

            return matches != null && matches.Count() > 0 ? matches.First().FullName : baseType.FullName;
        }

        public int Order
        {
            get;
            set;
        }
    }
}
