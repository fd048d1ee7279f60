using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetSaveHandlerBase
    /// </summary>
    public abstract class RulesetSaveHandlerBase : IRulesetSaveHandler
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // Name and Log are plain settable properties; the handler logic lives in subclasses
            // through Handle.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        /// <value>The log.</value>
        public LogSession Log
        {
            get;
            set;
        }

        /// <summary>
        /// Handles the specified rs.
        /// </summary>
        /// <param name="rs">The rs.</param>
        /// <param name="sandbox">The sandbox.</param>
        /// <returns></returns>
        public abstract bool Handle(Ruleset rs, RuleSandbox sandbox);

    }
}
