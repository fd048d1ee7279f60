using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface for DTColumnContextConfigRegistry
    /// </summary>
    public interface IDTColumnContextConfigRegistry : IRegistry<StringIdentifier, DTColumnContextConfig>
    {
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        void Add(DTContextConfigList configs);
        /// <summary>
        /// Decides whether the given column code may appear on the given screen.
        /// </summary>
        bool CanBeIncludedInScreen(string columncode, ScreenContext context);
    }
}
