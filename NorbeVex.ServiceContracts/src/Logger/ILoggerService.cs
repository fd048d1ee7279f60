using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.Logger;

namespace NorbeVex.ServiceContracts.Logger
{
    /// <summary>
    /// Provide service contract to Logger Services
    /// </summary>
    [ServiceContract]
    public interface ILoggerService
    {

        /// <summary>
        /// Searches the log entries.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Log")]
        CelloLogEntrySearchResult SearchLog(CelloLogEntrySearchCondition searchCondition);

        /// <summary>
        /// Saves the exception subscription.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        [OperationContract]
        Guid SaveExceptionSubscription(ExceptionSubscription entity);

        /// <summary>
        /// Gets the exception subscription.
        /// </summary>
        /// <param name="category">The application.</param>
        /// <param name="severity">The severity.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetExceptionSubscriptionBySeverity")]
        List<ExceptionSubscription> GetExceptionSubscription(string category, string severity);

        /// <summary>
        /// Gets all exception subscriptions.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<ExceptionSubscription> GetAllExceptionSubscriptions();



        /// <summary>
        /// Gets the exception subscription.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        [OperationContract]
        ExceptionSubscription GetExceptionSubscription(Guid id);

        /// <summary>
        /// Deletes the exception subscription.
        /// </summary>
        /// <param name="id">The id.</param>
        [OperationContract]
        void DeleteExceptionSubscription(Guid id);
    }
}
