using System;
using System.Collections.Generic;
using System.Transactions;
using System.Threading.Tasks;
using System.Reflection;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Tracking;
using NorbeVex.Model;
using NorbeVex.Rules.Core;
namespace NorbeVex.DAL
{
    /// <summary>
    /// Base class for entity DAL
    /// </summary>
    public abstract class EntityAsyncDAL<T> : BaseDAL, IEntityAsyncDAL<T>
        where T : BaseEntity
    {
        /// <summary>
        /// Creates the asynchronous.
        /// </summary>
        /// <param name="dataCreateRequest">The data create request.</param>
        /// <returns></returns>
        public async Task<string> CreateAsync(DataCreateRequest dataCreateRequest)
        {
            // Validation runs through the Creating event before any transaction is opened. A
            // rejected entity therefore never touches the database.
            DataCreatingArgs dataCreatingArgs = new DataCreatingArgs(dataCreateRequest);

            // Event
            this.RaiseCreatingEvent(dataCreatingArgs);

            // One or more validation errors
            if (dataCreatingArgs.ValidationErrors.Count > 0)
            {
                // The messages are carried in Data under "ValidationErrors" as the same list the
                // handlers filled.
                BusinessRuleException exception = new BusinessRuleException("Error while validating entity! See Data for more details.")
                {
                    Data = { { "ValidationErrors", dataCreatingArgs.ValidationErrors } }
                };

                throw exception;
            }

            // DoCreateAsync and the Created handlers, such as the extended-row and audit saves,
            // share one ReadCommitted scope, so an exception in either leaves nothing committed.
            // The scope is created with TransactionScopeAsyncFlowOption.Enabled, so the ambient
            // transaction flows across the await.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }, TransactionScopeAsyncFlowOption.Enabled))
            {
                // Do create
                string createdIdentifier = await this.DoCreateAsync(dataCreateRequest);

                // Raise Event Args.
                DataCreateArgs dataCreateArgs = new DataCreateArgs(createdIdentifier, dataCreateRequest);

                // Event
                this.RaiseCreatedEvent(dataCreateArgs);

                // Complete is called only after every Created handler has returned. A handler that
                // throws therefore rolls back the create itself.
                transactionScope.Complete();

                return createdIdentifier;
            }
        }

        /// <summary>
        /// Fetches the asynchronous.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns></returns>
        public async Task<T> FetchAsync(DataFetchRequest dataFetchRequest)
        {
            // Fetch runs without a transaction scope. Fetched handlers see the entity even when
            // DoFetchAsync returned null.
            DataFetchArgs dataFetchArgs = new DataFetchArgs(null, dataFetchRequest);

            // Event
            RaiseFetchingEvent(dataFetchArgs);

            T entity = await this.DoFetchAsync(dataFetchRequest);

            dataFetchArgs = new DataFetchArgs(entity, dataFetchRequest);

            // Event
            RaiseFetchedEvent(dataFetchArgs);

            return entity;
        }

        /// <summary>
        /// Searches the asynchronous.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <returns></returns>
        public async Task<Dictionary<string, T>> SearchAsync(DataSearchRequest dataSearchRequest)
        {
            string identifier;
            // An explicit EntityIdentifier on the request wins. Otherwise the identifier is read
            // from the entity type's EntityIdentifierAttribute, and it can end up null.
            if (dataSearchRequest != null && !string.IsNullOrEmpty(dataSearchRequest.EntityIdentifier))
            {
                identifier = dataSearchRequest.EntityIdentifier;
            }
            else
            {
                identifier = this.GetEntityIdentifier();
            }

            DataSearchArgs dataSearchArgs = new DataSearchArgs(identifier, null, dataSearchRequest);

            // Event
            RaiseSearchingEvent(dataSearchArgs);

            Dictionary<string, T> entities = await this.DoSearchAsync(dataSearchRequest);

            dataSearchArgs = new DataSearchArgs(identifier, entities, dataSearchRequest);

            // Event
            RaiseSearchedEvent(dataSearchArgs);

            return entities;
        }

        /// <summary>
        /// Updates the asynchronous.
        /// </summary>
        /// <param name="dataUpdateRequest">The data update request.</param>
        /// <returns></returns>
        public async Task UpdateAsync(DataUpdateRequest dataUpdateRequest)
        {
            // Event
            DataUpdatingArgs dataUpdatingArgs = new DataUpdatingArgs(dataUpdateRequest);

            // Event
            RaiseUpdatingEvent(dataUpdatingArgs);

            // One or more validation errors
            if (dataUpdatingArgs.ValidationErrors.Count > 0)
            {
                BusinessRuleException exception = new BusinessRuleException("Error while validating entity! See Data for more details.")
                {
                    Data = { { "ValidationErrors", dataUpdatingArgs.ValidationErrors } }
                };

                throw exception;
            }

            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }, TransactionScopeAsyncFlowOption.Enabled))
            {
                await this.DoUpdateAsync(dataUpdateRequest);

                DataUpdateArgs dataUpdateArgs = new DataUpdateArgs(dataUpdateRequest.Identifier, dataUpdateRequest);

                // Event
                RaiseUpdatedEvent(dataUpdateArgs);

                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Deletes the asynchronous.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        /// <returns></returns>
        public async Task DeleteAsync(DataDeleteRequest dataDeleteRequest)
        {
            // The Deleting event, the delete and the Deleted event all run inside one scope, so
            // work done by any handler rolls back with the delete.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }, TransactionScopeAsyncFlowOption.Enabled))
            {
                DataDeleteArgs dataDeleteArgs = new DataDeleteArgs(dataDeleteRequest.Identifier, dataDeleteRequest);

                // Event
                RaiseDeletingEvent(dataDeleteArgs);

                await this.DoDeleteAsync(dataDeleteRequest);

                // Event
                RaiseDeletedEvent(dataDeleteArgs);

                transactionScope.Complete();
            }
        }

        public async Task SoftDeleteAsync(DataDeleteRequest dataDeleteRequest)
        {
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }, TransactionScopeAsyncFlowOption.Enabled))
            {
                DataDeleteArgs dataDeleteArgs = new DataDeleteArgs(dataDeleteRequest.Identifier, dataDeleteRequest);

                // Event
                RaiseDeletingEvent(dataDeleteArgs);
               
                await this.DoSoftDeleteAsync(dataDeleteRequest);
                             
                // Event
                RaiseDeletedEvent(dataDeleteArgs);

                transactionScope.Complete();
            }
        }

        /// <summary>
        /// By default a soft delete does no data work but still raises the Deleting and Deleted
        /// events, so handlers remove extended rows and record audit changes.
        /// </summary>
        protected virtual Task DoSoftDeleteAsync(DataDeleteRequest dataDeleteRequest)
        {
            return Task.FromResult(0);
        }
     
        /// <summary>
        /// Creates the asynchronous.
        /// </summary>
        /// <param name="dataCreateRequest">The data create request.</param>
        /// <returns></returns>
        protected abstract Task<string> DoCreateAsync(DataCreateRequest dataCreateRequest);

        /// <summary>
        /// Fetches the asynchronous.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns></returns>
        protected abstract Task<T> DoFetchAsync(DataFetchRequest dataFetchRequest);

        /// <summary>
        /// Searches the asynchronous.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <returns></returns>
        protected abstract Task<Dictionary<string, T>> DoSearchAsync(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Updates the asynchronous.
        /// </summary>
        /// <param name="dataUpdateRequest">The data update request.</param>
        /// <returns></returns>
        protected abstract Task DoUpdateAsync(DataUpdateRequest dataUpdateRequest);

        /// <summary>
        /// Deletes the asynchronous.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        /// <returns></returns>
        protected abstract Task DoDeleteAsync(DataDeleteRequest dataDeleteRequest);

        private string GetEntityIdentifier()
        {
            if (this.GetType().BaseType == null)
            {
                return null;
            }

            // This reads the first generic argument of the direct base type. It throws when a
            // subclass derives from an intermediate non-generic class.
            Type type = this.GetType().BaseType.GetGenericArguments()[0];

            object[] Attribs = type.GetCustomAttributes(true);
            if (Attribs == null)
            {
                return null;
            }

            foreach (object attrib in Attribs)
            {
                EntityIdentifierAttribute att = attrib as EntityIdentifierAttribute;
                if (att != null)
                {
                    // An attribute with an empty Name falls back to the CLR type name.
                    if (!string.IsNullOrEmpty(att.Name))
                    {
                        return att.Name;
                    }
                    return type.Name;
                }
            }

            return null;
        }
    }
}
