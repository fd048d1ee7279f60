/*
 * Runs, for one tenant, every post-process step listed in the TenantProvisionSetting configuration
 * section, in configuration order. Each entry's type is created by reflection, and its Execute
 * runs before the next entry is created.
 */
using System;
using System.Configuration;
using NorbeVex.Library.Configuration;


namespace NorbeVex.Library
{
    /// <summary>
    /// Factory class to get the post process dynamically.
    /// </summary>
    public class PostProcessProvider
    {
        /// <summary>
        /// Holds only the most recent step, because it is overwritten on each loop pass.
        /// </summary>
        private static IPostProcessProvider postProcessProvider;

        private static TenantProvisionSettingConfiguration tenantProvisionSettingConfiguration;

        public static void Execute(string tenantId)
        {
            tenantProvisionSettingConfiguration = (TenantProvisionSettingConfiguration)ConfigurationManager.GetSection("TenantProvisionSetting");
            foreach (PostProcessor processor in tenantProvisionSettingConfiguration.PostProcessProvider)
            {
                string assemblyName = processor.Assembly;
                string typeName = processor.Type;

                object objLogger = Activator.CreateInstance(assemblyName, typeName).Unwrap();

                if (null == objLogger)
                {
                    throw new ArgumentException("PostProcess provider should derive from IPostProcess");
                }
                
                // A type that does not implement IPostProcessProvider makes this cast throw
                // InvalidCastException, which ends the loop so later entries never run.
                postProcessProvider = (IPostProcessProvider)objLogger;

                // An exception from one step's Execute likewise stops the remaining steps.
                postProcessProvider.Execute(tenantId);
            }
        }
    }
}
