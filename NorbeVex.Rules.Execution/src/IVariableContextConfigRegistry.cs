using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface for VariableContextConfigRegistry
    /// </summary>
    public interface IVariableContextConfigRegistry : IRegistry<StringIdentifier, VariableSourceContextConfig>
    {
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        void Add(VariableSourceContextConfigList configs);
        /// <summary>
        /// Decides whether variables from the given source may appear on the given screen.
        /// </summary>
        bool CanBeIncludedInScreen(string source, ScreenContext context);
    }
}
