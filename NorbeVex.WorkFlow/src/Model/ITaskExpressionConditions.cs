namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// A task condition written as an expression text.
    /// </summary>
    public interface ITaskExpressionConditions
    {
        string ConditionExpression { get; set; }
    }
}
