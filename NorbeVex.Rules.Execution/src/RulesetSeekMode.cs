namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Specifies the method by which rule set needs to be seeked for
    /// execution
    /// </summary>
    public enum RulesetSeekMode
    {
        /// <summary>
        /// Specifies the exact ruleset must be executed
        /// </summary>
        Exact,

        /// <summary>
        /// Specifies the default ruleset needs to be executed
        /// </summary>
        DefaultRuleset,

        /// <summary>
        /// Specifies the exact ruleset to be executed; if exact ruleset
        /// is not found, the seek will be performed for a ruleset with
        /// matching category. Further seek will be performed at tenant level
        /// hierarchy
        /// </summary>
        CascadeUp
    }
}
