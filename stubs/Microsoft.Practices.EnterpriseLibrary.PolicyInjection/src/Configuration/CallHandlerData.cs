// Stand-in for Enterprise Library's CallHandlerData (Microsoft.Practices.EnterpriseLibrary.PolicyInjection.Configuration):
// the configuration element of a call handler; the project's handler data classes derive from it.
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.PolicyInjection.Configuration
{
    public class CallHandlerData : NameTypeConfigurationElement
    {
    }
}
