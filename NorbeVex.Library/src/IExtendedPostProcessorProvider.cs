namespace NorbeVex.Library
{
    /// <summary>
    /// Extended post processing provider - e.g. calucalting stock -> sending E-mail
    /// </summary>
    public interface IExtendedPostProcessorProvider
    {
        /// <summary>
        /// Executes the post processor
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entity">Entity for which to execute</param>
        /// <param name="args">Additional context e.g. previous state of Order, Invoice</param>
        /// <returns>True if successful else false</returns>
        bool Execute(string tenantId, object entity, params object[] args);
    }
}
