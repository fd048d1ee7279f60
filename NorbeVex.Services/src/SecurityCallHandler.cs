using System;
using System.Globalization;
using NorbeVex.Library;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Services
{
    /// <summary>
    /// Lets a call through when the current user satisfies the authorization rule that the
    /// "EntityPermission" section gives the service operation (BLSecurityManager); otherwise the
    /// call returns an UnauthorizedAccessException without reaching the target.
    /// </summary>
    public class SecurityCallHandler : ICallHandler
    {
        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            Type invocationType = input.MethodBase.DeclaringType;
            string invocationName = input.MethodBase.Name;
            string serviceName = invocationType.IsInterface ? invocationType.FullName : ReflectionHelper.GetInterfaceName(invocationType, invocationName, null);

            if (!BLSecurityManager.CheckPermission(serviceName, invocationName))
            {
                return input.CreateExceptionMethodReturn(new UnauthorizedAccessException(string.Format(CultureInfo.InvariantCulture, "You are not authorized to call the service operation {0}/{1}", serviceName, invocationName)));
            }
            return getNext()(input, getNext);
        }

        public int Order { get; set; }
    }
}
