using System;
using System.Collections.Generic;
using System.Transactions;

using NorbeVex.Model;
using NorbeVex.Rules.Core;

namespace NorbeVex.DAL
{
    /// <summary>
    /// This class contains generic CRUD methods for Entity DALs.
    /// </summary>
    /// <typeparam name="T">BaseEntity derived classes are accepted.</typeparam>
    public abstract class EntityDAL<T> : BaseDAL, IEntityDAL<T> where T : BaseEntity
    {
        /// <summary>
        /// Inserts an record(s) into the database.
        /// </summary>
        /// <param name="dataCreateRequest">DataCreateRequest value.</param>
        /// <returns>A DAL identifier value.</returns>
        protected abstract string DoCreate(DataCreateRequest dataCreateRequest);

        /// <summary>
        /// Fetches an record from the database.
        /// </summary>
        /// <param name="dataFetchRequest">DataFetchRequest value.</param>
        /// <returns>An E value.</returns>
        protected abstract T DoFetch(DataFetchRequest dataFetchRequest);

        /// <summary>
        /// Fetches the record(s) from the database.
        /// </summary>
        /// <param name="dataSearchRequest">DataSearchRequest value.</param>
        /// <returns>A dictionary of E values.</returns>
        protected abstract Dictionary<string, T> DoSearch(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Updates an record(s) in the database.
        /// </summary>
        /// <param name="dataUpdateRequest">DataUpdateRequest value.</param>
        protected abstract void DoUpdate(DataUpdateRequest dataUpdateRequest);

        /// <summary>
        /// Deletes an record(s) from the database.
        /// </summary>
        /// <param name="dataDeleteRequest">DataDeleteRequest value.</param>
        protected abstract void DoDelete(DataDeleteRequest dataDeleteRequest);

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected EntityDAL()
        { }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Inserts an record(s) into the database.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataCreateRequest">DataCreateRequest value.</param>
        /// <returns>A DAL identifier value.</returns>
        public string Create(DataCreateRequest dataCreateRequest)
        {
            // The creating args gather validation errors from the subscribers that run during
            // RaiseCreatingEvent.
            DataCreatingArgs dataCreatingArgs = new DataCreatingArgs(dataCreateRequest);

            // Handlers run before the transaction opens, so rule checks and any pre-processing of
            // the entity happen outside the transaction.
            RaiseCreatingEvent(dataCreatingArgs);

            // validate
            if (dataCreatingArgs.ValidationErrors.Count > 0)
            {
                // All validation errors are reported together in Data under "ValidationErrors",
                // and nothing is written when any error is present.
                BusinessRuleException ex = new BusinessRuleException("Error while validating entity! See Data for more details.");
                ex.Data.Add("ValidationErrors", dataCreatingArgs.ValidationErrors);
                throw ex;
            }

            string dalID;
            // Required joins an ambient transaction if one exists, so the insert and the created
            // handlers commit or roll back together with the outer work.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dalID = DoCreate(dataCreateRequest);

                DataCreateArgs dataCreateArgs = new DataCreateArgs(dalID, dataCreateRequest);
                // The created event runs inside the transaction, so an exception from a handler
                // undoes the insert.
                RaiseCreatedEvent(dataCreateArgs);

                // Without Complete, disposing the scope rolls everything back.
                ts.Complete();
            }

            return dalID;
        }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Fetches an entity based on the conditions specified in 'Fetch' class in data request.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataFetchRequest">DataFetchRequest value.</param>
        /// <returns>An E value.</returns>
        public T Fetch(DataFetchRequest dataFetchRequest)
        {
            // The fetching event gets a null entity because nothing has been read yet. The fetched
            // event gets new args that carry the result.
            DataFetchArgs dataFetchArgs = new DataFetchArgs(null, dataFetchRequest);
            RaiseFetchingEvent(dataFetchArgs);

            // Fetch opens no transaction scope, unlike the write methods, so it runs in whatever
            // ambient transaction exists.
            T fetchedEntity = DoFetch(dataFetchRequest);

            dataFetchArgs = new DataFetchArgs(fetchedEntity, dataFetchRequest);            
            RaiseFetchedEvent(dataFetchArgs);

            return fetchedEntity;
        }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Fetches an record(s) based on the conditions specified in 'Search' class in data request.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataSearchRequest">DataSearchRequest value.</param>
        /// <returns>A dictionary of E values.</returns>
        public Dictionary<string, T> Search(DataSearchRequest dataSearchRequest)
        {
            string entName;
            // An EntityIdentifier on the request overrides the name taken from the entity type. A
            // null request falls back to the name from the type.
            if (dataSearchRequest != null && !string.IsNullOrEmpty(dataSearchRequest.EntityIdentifier))
                entName = dataSearchRequest.EntityIdentifier;
            else
                entName = GetEntityIdentifier();
            
            DataSearchArgs dataSearchArgs = new DataSearchArgs(entName, null, dataSearchRequest);
            RaiseSearchingEvent(dataSearchArgs);

            // The request is passed on as is, so DoSearch must handle a null request itself.
            Dictionary<string, T> entities = DoSearch(dataSearchRequest);

            dataSearchArgs = new DataSearchArgs(entName, entities, dataSearchRequest);
            RaiseSearchedEvent(dataSearchArgs);
            
            return entities;
        }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Updates an record(s) in the database based on the conditions specified in 'DataUpdateRequest' class.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataUpdateRequest">DataUpdateRequest value.</param>
        public void Update(DataUpdateRequest dataUpdateRequest)
        {
            DataUpdatingArgs dataUpdatingArgs = new DataUpdatingArgs(dataUpdateRequest);

            // Update handlers validate the entity before the transaction opens, in the same way as
            // Create.
            RaiseUpdatingEvent(dataUpdatingArgs);

            // validate
            if (dataUpdatingArgs.ValidationErrors.Count > 0)
            {
                BusinessRuleException ex = new BusinessRuleException("Error while validating entity! See Data for more details.");
                ex.Data.Add("ValidationErrors", dataUpdatingArgs.ValidationErrors);
                throw ex;
            }

            using(TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DoUpdate(dataUpdateRequest);

                // The event carries the request's Identifier, and dataUpdateRequest is
                // dereferenced here without a null check.
                DataUpdateArgs dataUpdateArgs = new DataUpdateArgs(dataUpdateRequest.Identifier, dataUpdateRequest);
                RaiseUpdatedEvent(dataUpdateArgs);

                ts.Complete();
            }

        }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Deletes an record(s) from the database based on the conditions specified in 'DataDeleteRequest' class.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataDeleteRequest">DataDeleteRequest value.</param>
        public void Delete(DataDeleteRequest dataDeleteRequest)
        {
            // Delete runs no validation step. The deleting event runs inside the transaction, so a
            // handler that throws cancels the delete.
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DataDeleteArgs dataDeleteArgs = new DataDeleteArgs(dataDeleteRequest.Identifier,dataDeleteRequest);

                RaiseDeletingEvent(dataDeleteArgs);

                DoDelete(dataDeleteRequest);

                // The same args object goes to both the deleting and the deleted events, so any
                // state a handler puts on it reaches the later handlers.
                RaiseDeletedEvent(dataDeleteArgs);

                ts.Complete();
            }
        }

        /// <summary>
        /// An IEntityDAL interface method implementation.
        /// Deletes an record(s) from the database based on the conditions specified in 'DataDeleteRequest' class.
        /// Executes various business rules.
        /// Operation logging functionality is also implemented with this method.
        /// </summary>
        /// <param name="dataDeleteRequest">DataDeleteRequest value.</param>
        public void SoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DataDeleteArgs dataDeleteArgs = new DataDeleteArgs(dataDeleteRequest.Identifier, dataDeleteRequest);

                RaiseDeletingEvent(dataDeleteArgs);

                // The base DoSoftDelete does nothing, so unless a subclass overrides it, only the
                // events run and the transaction commits.
                DoSoftDelete(dataDeleteRequest);

                RaiseDeletedEvent(dataDeleteArgs);

                ts.Complete();
            }
        }

        /// <summary>
        /// This method should perform a soft delete,
        /// setting the IsDeleted property to true.
        /// </summary>
        /// <param name="dataDeleteRequest"></param>
        protected virtual void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
        }

        /// <summary>
        /// Gets the entity identifier name from entity type.
        /// The value is in ('NorbeVex.Model.EntityIdentifierAttribute', 'Name' property).
        /// </summary>
        /// <returns>A string value.</returns>
        private string GetEntityIdentifier()
        {
            // This reads the generic argument of the direct base type, so it works only when the
            // concrete DAL derives straight from EntityDAL<T>.
            if (this.GetType().BaseType != null)
            {
                Type entityType = this.GetType().BaseType.GetGenericArguments()[0];
                object[] attributes = entityType.GetCustomAttributes(true);
                if (attributes != null)
                {
                    foreach (object attrib in attributes)
                    {
                        EntityIdentifierAttribute eia = attrib as EntityIdentifierAttribute;
                        if (eia != null)
                        {
                            // An attribute with an empty Name falls back to the CLR type name.
                            // When no attribute is found, the method returns null.
                            if (!string.IsNullOrEmpty(eia.Name))
                                return eia.Name;
                            else
                                return entityType.Name;
                        }
                    }
                }
            }

            return null;
        }
    }
}
