/*
 * Gathers every rule flow configuration file from the config store, joins the RuleFlowConfig
 * entries they yield into one list, and hands that list to the registry in a single Add call.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    public class RuleFlowConfigLoader
    {
        #region Privates

        IConfigStore configRepo;
        IRuleFlowConfigRegistry FlowConfigs;

        #endregion

        #region Constructor

        public RuleFlowConfigLoader(IConfigStore cs, IRuleFlowConfigRegistry cr)
        {
            configRepo = cs;
            FlowConfigs = cr;
        }

        #endregion

        #region Methods

        /// <summary>
        /// With no configuration files, Add is still called, with an empty list.
        /// </summary>
        public void LoadConfigs()
        {
            ConfigFileList configFileHashes = configRepo.GetConfigFiles<RuleFlowConfigFile>();
            RuleFlowConfigList configList = new RuleFlowConfigList();

            foreach (RuleFlowConfigFile c in configFileHashes)
            {
                configList.AddRange(c.GetConfigs());
            }

            FlowConfigs.Add(configList);
        }

        #endregion
    }

}
