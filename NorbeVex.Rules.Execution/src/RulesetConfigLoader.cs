/*
 * Gathers the ruleset configurations from every DefaultRulesetConfigFile that the injected config
 * store returns, and registers them in the injected ruleset registry.
 */
namespace NorbeVex.Rules.Execution
{
	using System.Collections.Generic;
    using Utils;
    using Config;
	
    public class RulesetConfigLoader
    {
        private IConfigStore configRepo;

        /// <summary>
        /// gets the Ruleset Config Registry
        /// </summary>
        private IRulesetConfigRegistry RulesetConfigs;

        public RulesetConfigLoader(IConfigStore cs, IRulesetConfigRegistry cr)
        {
            configRepo = cs;
            RulesetConfigs = cr;
        }

        public void LoadConfigs()
        {
            ConfigFileList configList = configRepo.GetConfigFiles<DefaultRulesetConfigFile>();
            RulesetConfigList rsConfigs = new RulesetConfigList();

            foreach (DefaultRulesetConfigFile rsConfigFile in configList)
            {
                rsConfigs.AddRange(rsConfigFile.GetConfigs());
            }

            // A single Add call registers the merged list, so the configs from all files reach the
            // registry in the order the files were listed.
            RulesetConfigs.Add(rsConfigs);
        }
    }
}
