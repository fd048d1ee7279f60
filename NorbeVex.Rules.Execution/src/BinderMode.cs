namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Indicates whether the binder runs before or after the control activity
    /// </summary>
    public enum BinderMode
    {
        /// <summary>
        /// Binder excutes before and after the control activity
        /// </summary>
        Control = 0,
        /// <summary>
        /// Binder excutes only before or after the control activity
        /// </summary>
        BeforeAfter = 1
    }
}
