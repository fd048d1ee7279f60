namespace NorbeVex.Model
{
    /// <summary>
    /// Interface to hold search conditions
    /// </summary>
    public interface ISearchCondition
    {
        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        string Condition { get; set; }
    }
}
