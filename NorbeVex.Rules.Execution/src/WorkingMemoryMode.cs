using System;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Specifies the Working Memory mode for rule execution
    /// </summary>
    public enum WorkingMemoryMode
    {
        /// <summary>
        /// Working memory created will not be shared across
        /// rule execution.
        /// </summary>
        Isolated,

        /// <summary>
        /// Specifies that working memory shall be reused across
        /// rule execution sessions
        /// </summary>
        Shared,

        /// <summary>
        /// Specifies that the working memory must be clean and not
        /// pre-populated with any data.
        /// </summary>
        Empty
    }
}
