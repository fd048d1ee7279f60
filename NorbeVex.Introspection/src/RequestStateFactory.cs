/*
 * Picks a per-request state store. The ASP.NET HTTP context is tried first, then the WCF operation
 * context, and otherwise a plain in-memory dictionary is used.
 */
using System.ServiceModel;
using System.Web;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// State storage factory.
    /// </summary>
    static class RequestStateFactory
    {
        internal static IRequestState GetRequestState()
        {
            if (HttpContext.Current != null)
                return new HttpRequestState();

            if (OperationContext.Current != null)
                return new WCFRequestState();

            return new TempRequestState();
        }
    }
}
