/*
 * Declares a WCF service contract for handling exceptions, alone or under a named policy, with
 * settable hook and formatter delegates and two query operations.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.Library.Exceptions
{
    [ServiceContract]
    public interface ICelloExceptionService
    {
        Action<Exception> PreHandleException { get; set; }
        Action<Exception> PostHandleException { get; set; }
        Func<Exception, string> ExceptionFormatter { get; set; }

        [OperationContract()]
        bool HandleException(Exception exception);

        /// <summary>
        /// WCF needs a distinct operation name for each overload, so the policy overloads carry
        /// explicit Names, and these names are the wire contract.
        /// </summary>
        [OperationContract(Name="HandleExcpetionWithPolicy")]
        bool HandleException(Exception exception, string policyName);

        [OperationContract(Name = "HandleCelloBaseExcpetionWithPolicy")]
        bool HandleException(BaseException exception, string policyName);

        [OperationContract()]
        Dictionary<Type,ExceptionDetails[]> GetExceptions(string policyName);

        [OperationContract()]
        List<string> GetTraceEventType();
    }
}
