/*
 * Gathers the column configs from every DTColumnConfigFile the config store returns into one list,
 * then hands that list to the registry in a single Add call.
 */
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class DecisionTableColumnConfigLoader
    {
        IConfigStore configRepo;
        IDecisionTableColumnConfigRegistry RulesetConfigs;
        public DecisionTableColumnConfigLoader(IConfigStore cs, IDecisionTableColumnConfigRegistry cr)
        {
            configRepo = cs;
            RulesetConfigs = cr;
        }

        public void LoadConfigs()
        {
            ConfigFileList configFileList = configRepo.GetConfigFiles<DTColumnConfigFile>();
            DTColumnConfigList configs = new DTColumnConfigList();

            foreach (DTColumnConfigFile configFile in configFileList)
            {
                configs.AddRange(configFile.GetConfigs());
            }

            // This runs even when no files were found, in which case the registry receives an
            // empty list.
            RulesetConfigs.Add(configs);
        }
    }
}
