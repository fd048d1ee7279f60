using System;
using System.Collections.Generic;
using NorbeVex.Model.Logger;


namespace NorbeVex.DAL.Logger
{
    /// <summary>
    /// Logger CURD Implementation
    /// </summary>
    public interface ILoggerDAL
    {
        /// <summary>
        /// Search the log entries
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        CelloLogEntrySearchResult SearchLog(CelloLogEntrySearchCondition searchCondition);

        /// <summary>
        /// Saves a given exception subscription
        /// </summary>
        /// <param name="entity">The exception subscription to save</param>
        /// <returns>The GUID of the exception subscription</returns>
        Guid SaveExceptionSubscription(ExceptionSubscription entity);

        /// <summary>
        /// Gets all exception subscriptions.
        /// </summary>
        /// <returns>List of exception subscription</returns>
        List<ExceptionSubscription> GetExceptionSubscriptions();

        /// <summary>
        /// Gets an exception subscription
        /// </summary>
        /// <param name="id">The GUID of the exception subscription</param>
        /// <returns>The exception subscription</returns>
        ExceptionSubscription GetExceptionSubscription(Guid id);

        /// <summary>
        /// Deletes an exception subscription
        /// </summary>
        /// <param name="id">The GUID of the exception subscription</param>
        void DeleteExceptionSubscription(Guid id);
    }
}
