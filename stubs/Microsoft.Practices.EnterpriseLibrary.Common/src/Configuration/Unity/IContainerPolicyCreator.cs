// Stand-in for Enterprise Library's IContainerPolicyCreator (Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity):
// turns a configuration element into the build policies of a container. The project implements it.
using System.Configuration;
using Microsoft.Practices.ObjectBuilder2;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity
{
    public interface IContainerPolicyCreator
    {
        void CreatePolicies(IPolicyList policyList, string instanceName, ConfigurationElement configurationObject, IConfigurationSource configurationSource);
    }
}
