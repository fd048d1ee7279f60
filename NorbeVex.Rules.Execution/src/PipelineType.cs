using System;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Rule Pipeline Type
    /// </summary>
    public enum PipelineType
    {
        /// <summary>
        /// Specifies the native runtime engine as the rule engine
        /// </summary>
        Native,

        /// <summary>
        /// Specifies the WF runtime engine as the rule engine
        /// </summary>
        WF,
    }
}
