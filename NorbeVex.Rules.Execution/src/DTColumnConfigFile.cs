using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DTColumnConfigFile
    /// </summary>
    public class DTColumnConfigFile : ConfigFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DTColumnConfigFile"/> class.
        /// </summary>
        public DTColumnConfigFile()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DTColumnConfigFile"/> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public DTColumnConfigFile(string filename)
            :
            base(filename)
        {
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns></returns>
        public DTColumnConfigList GetConfigs()
        {
            // Reads from DataRoot; the internal overload recurses for groupings.
            return GetConfigs(DataRoot);
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns></returns>
        internal DTColumnConfigList GetConfigs(IHierarchicalData root)
        {
            DTColumnConfigList retVal = new DTColumnConfigList();
            DTColumnConfigBase config = null;

            // Results keep the order of the child nodes.
            foreach (IHierarchicalData child in root)
            {
                switch (child.Name.ToLower())
                {
                    case "conditioncolumn":
                        config = new ConditionColumnConfig(child);
                        break;
                    case "actioncolumn":
                        config = new ActionColumnConfig(child);
                        break;
                    case "flexiactioncolumn":
                        config = new FlexiActionColumnConfig(child);
                        break;
                    case "formulaactioncolumn":
                        config = new FormulaActionColumnConfig(child);
                        break;
                    case "columngrouping":
                        config = new ColumnGroupingConfig(child);
                        ((ColumnGroupingConfig)config).ColumnConfigs = this.GetConfigs(child);
                        break;
                    case "dynamiccolumngrouping":
                        config = new DynamicColumnGroupingConfig(child);
                        ((DynamicColumnGroupingConfig)config).ColumnConfigs = this.GetConfigs(child);
                        break;
                    case "extendedcolumn":
                        config = new ExtendedColumnConfig(child);
                        break;
                    default:
                        continue;
                }

                // Each recognised child adds its config; an unrecognised name is skipped.
                retVal.Add(config);
            }

            return retVal;
        }
    }
}
