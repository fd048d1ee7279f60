namespace NorbeVex.Library
{
    /// <summary>
    /// Implementers must supply all six hooks. Each command kind has an Executing hook returning
    /// bool and an Executed hook returning nothing, so only the Executing hook can report a result
    /// back.
    /// </summary>
    public interface IDbIntrospection : IIntrospection
    {
        /// <summary>
        /// Called when [non query executing].
        /// </summary>
        /// <param name="context">The context.</param>
        bool NonQueryExecuting(DbIntrospectionContext context);

        /// <summary>
        /// Called when [non query executed].
        /// </summary>
        /// <param name="context">The context.</param>
        void NonQueryExecuted(DbIntrospectionContext context);

        /// <summary>
        /// Called when [scalar executing].
        /// </summary>
        /// <param name="context">The context.</param>
        bool ScalarExecuting(DbIntrospectionContext context);

        /// <summary>
        /// Called when [scalar executed].
        /// </summary>
        /// <param name="context">The context.</param>
        void ScalarExecuted(DbIntrospectionContext context);

        /// <summary>
        /// Called when [reader executing].
        /// </summary>
        /// <param name="context">The context.</param>
        bool ReaderExecuting(DbIntrospectionContext context);

        /// <summary>
        /// Called when [reader executed].
        /// </summary>
        /// <param name="context">The context.</param>
        void ReaderExecuted(DbIntrospectionContext context);
    }
}
