using NorbeVex.Rules.Utils;




namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RuleFlowConfigFile
    /// </summary>
    public class RuleFlowConfigFile : ConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleFlowConfigFile"/> class.
        /// </summary>
        public RuleFlowConfigFile()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleFlowConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public RuleFlowConfigFile(string filename)
            :
            base(filename)
        {
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns></returns>
        public RuleFlowConfigList GetConfigs()
        {
            RuleFlowConfigList retVal = new RuleFlowConfigList();
            RuleFlowConfig config = null;

            // Each child of DataRoot becomes one flow config, in file order, with nothing filtered
            // out.
            foreach (IHierarchicalData root in DataRoot)
            {
                config = new RuleFlowConfig(root);
                retVal.Add(config);
            }

            return retVal;
        }
    }
}
