/*
 * Reads context configs that limit where a variable source or decision-table column may appear,
 * and answers whether it may be included in a given screen. Each VariableSourceContextConfig is
 * built from one hierarchical data node, turning comma-separated attributes into lists of used and
 * excluded screen types and ruleset codes. The two loaders collect every config of their file type
 * from the config store and register them in one batch, keyed by name or column code. The
 * registries' CanBeIncludedInScreen then tests those lists against the context's screen type and
 * ruleset code.
 */
using System;
using System.Collections.Generic;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// This Class is used to Define Variable Context (used/Excluded) by User in the ScreenTypes/RulesettCodes
    /// </summary>
    public class VariableSourceContextConfig
    {
        /// <summary>
        /// Registry key for this config; stays null when the node has no valid Name, which is only
        /// logged.
        /// </summary>
        public string Name;
        // List of screens this variables can be used
        public List<ScreenType> UsedScreenTypes = new List<ScreenType>();
        // List of screens this variables cannot be used
        public List<ScreenType> ExcludedScreenTypes = new List<ScreenType>();
        // List of Rulesets with which this variables can be used
        public List<string> UsedRulesetCodes = new List<string>();
        // List of Rulesets with which this variables cannot be used
        public List<string> ExcludedRulesetCodes = new List<string>();

        /// <summary>
        /// All four lists are filled even when Name is missing. A missing attribute leaves its list
        /// empty: an empty excluded list excludes nothing, while empty used lists allow everything
        /// only when both are empty.
        /// </summary>
        public VariableSourceContextConfig(IHierarchicalData node)
        {
            if (node["Name"].IsValid())
            {
                this.Name = node["Name"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("Name is empty in the Context Config '{0}'", node.Name);
            }
            this.PopulateScreenTypeList(UsedScreenTypes, node, "UsedScreenTypes");
            this.PopulateScreenTypeList(ExcludedScreenTypes, node, "ExcludedScreenTypes");
            this.PopulateScreenNameList(UsedRulesetCodes, node, "UsedRulesetCodes");
            this.PopulateScreenNameList(ExcludedRulesetCodes, node, "ExcludedRulesetCodes");

       }

       /// <summary>
       /// Parses each entry StringSet yields from the attribute as a ScreenType name, ignoring
       /// case. An empty entry logs a warning and an unknown name makes Enum.Parse throw, which is
       /// logged; either way only that entry is dropped, so a list with one valid and one unknown
       /// name adds just the valid one.
       /// </summary>
       private void PopulateScreenTypeList(List<ScreenType> lstContext, IHierarchicalData node, string attribute)
       {
           StringSet stringList = new StringSet(",");

           if (node[attribute].IsValid())
           {
               stringList.StringValue = node[attribute];
               foreach (string str in stringList)
               {
                   try
                   {
                       if (str.IsValid())
                       {
                           lstContext.Add((ScreenType)Enum.Parse(typeof(ScreenType), str, true));
                       }
                       else
                       {
                           RuleAudit.GlobalLog.Warning("Invalid ScreenType in '{0}'", node.Name);
                       }
                   }
                   catch
                   {
                       RuleAudit.GlobalLog.Exception("Invalid ScreenType in '{0}'", node.Name);
                   }
               }
           }
           else
           {
               RuleAudit.GlobalLog.Warning(attribute + " is empty in the Context Config '{0}'", node.Name);
           }
       }

       /// <summary>
       /// Same as PopulateScreenTypeList but keeps ruleset codes as trimmed strings. The registries
       /// match them with List.Contains, which compares strings ordinally, so a configured "r1"
       /// does not match ruleset code "R1".
       /// </summary>
       private void PopulateScreenNameList(List<string> lstContext, IHierarchicalData node, string attribute)
       {
           StringSet stringList = new StringSet(",");

           if (node[attribute].IsValid())
           {
               stringList.StringValue = node[attribute];
               foreach (string str in stringList)
               {
                   try
                   {
                       if (str.IsValid())
                       {
                           lstContext.Add(str.Trim());
                       }
                       else
                       {
                           RuleAudit.GlobalLog.Warning("Invalid string in '{0}'", node.Name);
                       }
                   }
                   catch (Exception error)
                   {
                       RuleAudit.GlobalLog.Exception("Invalid string in '{0}'", node.Name + error.Message);
                   }
               }
           }
           else
           {
               RuleAudit.GlobalLog.Warning(attribute + " is empty in the Context Config '{0}'", node.Name);
           }
       }
    }

    public class VariableSourceContextConfigList : List<VariableSourceContextConfig> { }

    public class DTColumnContextConfigLoader
    {
        private IConfigStore configRepo;
        private IDTColumnContextConfigRegistry ContextConfigs;

        public DTColumnContextConfigLoader(IConfigStore cs, IDTColumnContextConfigRegistry cr)
        {
            this.configRepo = cs;
            this.ContextConfigs = cr;
        }

        /// <summary>
        /// Merges the configs from every file first, so the registry receives the whole set in one
        /// Add call.
        /// </summary>
        public void LoadConfigs()
        {
            ConfigFileList contextConfigFiles = configRepo.GetConfigFiles<DTColumnContextConfigFile>();
            DTContextConfigList configList = new DTContextConfigList();
            foreach (DTColumnContextConfigFile contextConfigFile in contextConfigFiles)
            {
                configList.AddRange(contextConfigFile.GetConfigs());
            }
            ContextConfigs.Add(configList);
        }
    }

    public class DTColumnContextConfigRegistry : RegistryBase<StringIdentifier, DTColumnContextConfig>, IDTColumnContextConfigRegistry
    {
        /// <summary>
        /// Each column config is keyed by its Code, the value CanBeIncludedInScreen looks up.
        /// </summary>
        public void Add(DTContextConfigList configs)
        {
            foreach (DTColumnContextConfig config in configs)
            {
                Add(config.Code, config);
            }
        }

        /// <summary>
        /// Exclusion by ruleset code wins. A column with no config, or with no used ruleset codes, is
        /// allowed; otherwise the ruleset code must be listed.
        /// </summary>
        public bool CanBeIncludedInScreen(string columncode, ScreenContext context)
        {
            DTColumnContextConfig variableContextConfig = this[columncode];
            if (variableContextConfig != null)
            {
                if (variableContextConfig.ExcludedRulesetCodes.Contains(context.RuleContext.RulesetCode))
                    return false;

                // Example: Used empty and Excluded [R1] allows ruleset R2 and rejects R1; Used
                // [R2] rejects R3.
                if (variableContextConfig.UsedRulesetCodes.Count == 0)
                    return true;

                if (variableContextConfig.UsedRulesetCodes.Contains(context.RuleContext.RulesetCode))
                    return true;

                return false;
            }

            return true;
        }
    }

    public class VariableContextConfigLoader
    {
        private IConfigStore configRepo;
        private IVariableContextConfigRegistry ContextConfigs;

        public VariableContextConfigLoader(IConfigStore cs, IVariableContextConfigRegistry cr)
        {
            this.configRepo = cs;
            this.ContextConfigs = cr;
        }

        /// <summary>
        /// Same pattern as the column loader: all variable context configs are merged, then
        /// registered by Name.
        /// </summary>
        public void LoadConfigs()
        {
            ConfigFileList contextConfigFiles = configRepo.GetConfigFiles<VariableContextConfigFile>();
            VariableSourceContextConfigList configList = new VariableSourceContextConfigList();
            foreach (VariableContextConfigFile contextConfigFile in contextConfigFiles)
            {
                configList.AddRange(contextConfigFile.GetConfigs());
            }
            ContextConfigs.Add(configList);
        }
    }

    public class VariableContextConfigRegistry : RegistryBase<StringIdentifier, VariableSourceContextConfig>, IVariableContextConfigRegistry
    {
        public void Add(VariableSourceContextConfigList configs)
        {
            foreach (VariableSourceContextConfig config in configs)
            {
                Add(config.Name, config);
            }
        }

        /// <summary>
        /// Exclusions are checked first, so a listed screen type or ruleset code rejects even when
        /// the other one is in a used list. Then empty used lists on both sides allow everything;
        /// otherwise a match on either screen type or ruleset code is enough.
        /// </summary>
        public bool CanBeIncludedInScreen(string source, ScreenContext context)
        {
            VariableSourceContextConfig variableContextConfig = this[source];
            if (variableContextConfig != null)
            {
                if (variableContextConfig.ExcludedScreenTypes.Contains(context.ScreenType))
                    return false;

                if (variableContextConfig.ExcludedRulesetCodes.Contains(context.RuleContext.RulesetCode))
                    return false;

                // Example: UsedScreenTypes [A] with no used ruleset codes rejects a context on
                // screen B whatever its ruleset. With UsedRulesetCodes [R1] added, screen B with
                // ruleset R1 is allowed.
                if ((variableContextConfig.UsedScreenTypes.Count == 0) && (variableContextConfig.UsedRulesetCodes.Count == 0))
                    return true;

                if (variableContextConfig.UsedScreenTypes.Contains(context.ScreenType))
                    return true;

                if (variableContextConfig.UsedRulesetCodes.Contains(context.RuleContext.RulesetCode))
                    return true;

                return false;
            }

            // A source whose lookup yields no config is allowed everywhere.
            return true;
        }
    }
}
