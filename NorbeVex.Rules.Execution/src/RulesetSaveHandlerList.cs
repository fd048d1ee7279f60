/*
 * A list of ruleset save handlers whose write-only Log property hands one log session to every
 * handler it holds.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetSaveHandlerList
    /// </summary>
    public class RulesetSaveHandlerList : List<IRulesetSaveHandler>
    {
        /// <summary>
        /// Sets the log.
        /// </summary>
        /// <value>The log.</value>
        public LogSession Log
        {
            set
            {
                // Only handlers already in the list get the log, so handlers added later need the
                // setter run again.
                foreach (IRulesetSaveHandler handler in this)
                {
                    handler.Log = value;
                }
            }
        }
    }
}
