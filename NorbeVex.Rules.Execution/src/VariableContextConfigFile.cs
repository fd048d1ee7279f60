using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// VariableContextConfigFile
    /// </summary>
    public class VariableContextConfigFile : ConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableContextConfigFile"/> class.
        /// </summary>
        public VariableContextConfigFile()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableContextConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public VariableContextConfigFile(string filename)
            :
            base(filename)
        {
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns></returns>
        public VariableSourceContextConfigList GetConfigs()
        {
            VariableSourceContextConfigList retVal = new VariableSourceContextConfigList();

            // Each child of DataRoot becomes one variable source config, and the result keeps file
            // order.
            foreach (IHierarchicalData child in DataRoot)
            {
                retVal.Add(new VariableSourceContextConfig(child));
            }

            return retVal;
        }
    }
}
