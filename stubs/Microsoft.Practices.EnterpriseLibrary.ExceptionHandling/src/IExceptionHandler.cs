// Stand-in for Enterprise Library's IExceptionHandler (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling):
// one step of a policy; it returns the exception the next step gets.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }
}
