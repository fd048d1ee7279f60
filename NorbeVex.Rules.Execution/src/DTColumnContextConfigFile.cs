using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DTColumnContextConfigFile
    /// </summary>
    public class DTColumnContextConfigFile : ConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DTColumnContextConfigFile"/> class.
        /// </summary>
        public DTColumnContextConfigFile()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DTColumnContextConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public DTColumnContextConfigFile(string filename)
            :
            base(filename)
        {
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns></returns>
        public DTContextConfigList GetConfigs()
        {
            DTContextConfigList retVal = new DTContextConfigList();

            // This iterates DataRoot, so each child of the root node becomes one column context
            // config.
            foreach (IHierarchicalData child in DataRoot)
            {
                // Every child is converted; the config constructor logs problems instead of
                // skipping the node.
                retVal.Add(new DTColumnContextConfig(child));
            }

            return retVal;
        }
    }


}
