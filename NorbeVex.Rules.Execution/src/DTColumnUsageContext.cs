namespace NorbeVex.Rules.Execution
{
    public enum DTColumnUsageContext
    {
        /// <summary>
        /// To be decided. Either This or all others
        /// </summary>
        TBD = 0

    }
}
