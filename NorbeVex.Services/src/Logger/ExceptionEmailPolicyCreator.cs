/*
 * Implements the Enterprise Library container policy creator contract with a CreatePolicies method
 * that leaves the given policy list unchanged and reads none of its instance name, configuration
 * element or configuration source arguments.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity;
using Microsoft.Practices.ObjectBuilder2;
using System.Configuration;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace NorbeVex.Services.Logger
{
    public class ExceptionEmailPolicyCreator : IContainerPolicyCreator
    {
        public void CreatePolicies(IPolicyList policyList, string instanceName, ConfigurationElement configurationObject, IConfigurationSource configurationSource)
        {
        }
    }
}
