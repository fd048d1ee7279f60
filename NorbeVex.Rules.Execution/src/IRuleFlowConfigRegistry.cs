using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Config;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface for RuleFlowConfigRegistry
    /// </summary>
    public interface IRuleFlowConfigRegistry : IRegistry<RuleFlowConfigIdentifier, RuleFlowConfig>
    {
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        void Add(RuleFlowConfigList configs);
    }
}
