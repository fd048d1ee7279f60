// Stand-in for Microsoft.WindowsAzure.ServiceRuntime (RoleEnvironment, RoleEnvironmentException):
// the code never runs inside an Azure cloud service role here, so the role environment is not
// available and its settings are not there to read.
using System;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    /// <summary>The role the code runs in; none here.</summary>
    public static class RoleEnvironment
    {
        public static bool IsAvailable
        {
            get { return false; }
        }

        /// <summary>A setting of the role's service configuration; there is no role to read it from.</summary>
        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            throw new RoleEnvironmentException("The role environment is not available; the setting " + configurationSettingName + " cannot be read.");
        }
    }

    /// <summary>Raised when the role environment can't answer.</summary>
    [Serializable]
    public class RoleEnvironmentException : Exception
    {
        public RoleEnvironmentException(string message)
            : base(message)
        {
        }
    }
}
