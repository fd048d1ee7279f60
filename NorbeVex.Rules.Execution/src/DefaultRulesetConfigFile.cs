/*
 * Builds default ruleset configs from a config file. Each top-level data node becomes a
 * DefaultRulesetConfig, and each of its children becomes a rule config chosen by element name.
 * Names are matched without regard to case and accept short aliases. Named and linked rules wrap
 * one inner rule built by the same dispatch, so rules can nest to any depth.
 */
using NorbeVex.Rules.Utils;




namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DefaultRulesetConfigFile
    /// </summary>
    public class DefaultRulesetConfigFile : ConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRulesetConfigFile"/> class.
        /// </summary>
        public DefaultRulesetConfigFile()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRulesetConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public DefaultRulesetConfigFile(string filename)
            :
            base(filename)
        {
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns></returns>
        public RulesetConfigList GetConfigs()
        {
            RulesetConfigList retVal = new RulesetConfigList();
            DefaultRulesetConfig config = null;

            foreach (IHierarchicalData root in Data)
            {
                config = new DefaultRulesetConfig(root);
                // The constructor sees the node first, and its Rules list is filled afterwards
                // from the node's children.
                PopulateRules(config, root);
                retVal.Add(config);
            }

            return retVal;
        }

        private static void PopulateRules(DefaultRulesetConfig config, IHierarchicalData root)
        {
            foreach (IHierarchicalData child in root)
            {
                // A child whose name matches no case makes PopulateRule return null, and that null
                // is still added to Rules.
                config.Rules.Add(PopulateRule(child));
            }
        }

        private static DefaultRuleConfigBase PopulateRule(IHierarchicalData child)
        {
            // Lowering the name makes matching ignore case, so "DT", "dt" and "DecisionTable" all
            // produce a DTDefaultRuleConfig.
            switch (child.Name.ToLower())
            {
                case "decisiontable":
                case "dt":
                    return new DTDefaultRuleConfig(child);

                case "conditionrule":
                case "cr":
                    return new ConditionDefaultRuleConfig(child);

                case "conditiondefaultactionrule":
                case "cdar":
                case "cda":
                    return new CDADefaultRuleConfig(child);

                case "conditionactionrule":
                case "car":
                case "ca":
                    return new CADefaultRuleConfig(child);

                case "eligibilitygroup":
                case "eg":
                    return new EligibilityGroupConfig(child);
                case "namerule":
                case "nr":
                    {
                        NamedRuleConfig namedRule = new NamedRuleConfig(child);

                        // Only the first child is used because the break ends the loop after one
                        // pass. With no child, ContainedRule keeps its default.
                        foreach (IHierarchicalData item in child)
                        {
                            namedRule.ContainedRule = PopulateRule(item);
                            break;
                        }

                        return namedRule;
                    }

                case "linkedrule":
                case "lr":
                    {
                        LinkedRuleConfig linkedRule = new LinkedRuleConfig(child);

                        // The same single-child rule applies as for named rules: only the first
                        // child is built, recursively through PopulateRule.
                        foreach (IHierarchicalData item in child)
                        {
                            linkedRule.ContainedRule = PopulateRule(item);
                            break;
                        }

                        return linkedRule;
                    }
            }

            // Any name that no case matches ends up here, so the caller receives null.
            return null;
        }
    }
}
