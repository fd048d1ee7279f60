using System;
using System.ComponentModel;
using NorbeVex.Model;

namespace NorbeVex.DAL
{
    /// <summary>
    /// Base class for DAL's
    /// </summary>
    public abstract class BaseDAL
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDAL"/> class.
        /// </summary>
        public BaseDAL()
        {
            // Init runs before ValidateLicense, so the handlers are already subscribed when a
            // licence failure throws. The half-built instance is never handed back to the caller.
            Init();
            ValidateLicense();
        }

        /// <summary>
        /// Validates the license.
        /// </summary>
        private void ValidateLicense()
        {
            // The activation key from configuration is pushed into the licence manager only when
            // the state is neither trial, valid nor deactivated. An instance that is already
            // active or deactivated is left as it is.
            if (
                    !NorbeVex.License.CelloLicenseManager.IsTrial &&
                    !NorbeVex.License.CelloLicenseManager.IsValid &&
                    !NorbeVex.License.CelloLicenseManager.IsDeactivated)
            {
                NorbeVex.License.CelloLicenseManager.ActivationKey = NorbeVex.Library.Helpers.ConfigHelper.ActivationKey;
            }

            // This check is re-read after the key may have been set. An expired trial fails, and
            // so does any state that is still not valid.
            if (
                ((NorbeVex.License.CelloLicenseManager.IsTrial) && (!NorbeVex.License.CelloLicenseManager.IsTrialValid))
                || (!NorbeVex.License.CelloLicenseManager.IsValid)
                )
            {
                throw new LicenseException(typeof(BaseDAL), this, NorbeVex.License.CelloLicenseManager.ErrorMessage);
            }

        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Init()
        {
            // Subscribe for events.
            var handlers = NorbeVex.Configuration.DalExtensionsConfiguration.GetHandlers();

            // This loop subscribes every registered handler to this instance. Handlers are
            // therefore per-DAL-instance subscriptions and run in registration order.
            if (handlers != null)
            {
                foreach (var itm in handlers)
                {
                    itm.SubscribeForEvents(this);
                }
            }
        }
        /// <summary>
        /// Called when [fetched].
        /// </summary>
        protected virtual void RaiseFetchedEvent(DataFetchArgs args)
        {
            // Each Raise method does nothing when no handler is subscribed. Subclasses may
            // override these methods to intercept events before the handlers see them.
            if (Fetched != null)
            {
                Fetched(this, args);
            }
        }

        /// <summary>
        /// Called when [fetching].
        /// </summary>
        protected virtual void RaiseFetchingEvent(DataFetchArgs args)
        {
            if (Fetching != null)
            {
                Fetching(this, args);
            }
        }

        /// <summary>
        /// Called when [searching].
        /// </summary>
        protected virtual void RaiseSearchingEvent(DataSearchArgs args)
        {
            if (Searching != null)
            {
                Searching(this, args);
            }
        }

        /// <summary>
        /// Called when [searched].
        /// </summary>
        protected virtual void RaiseSearchedEvent(DataSearchArgs args)
        {
            if (Searched != null)
            {
                Searched(this, args);
            }
        }

        /// <summary>
        /// Called when [created].
        /// </summary>
        protected virtual void RaiseCreatedEvent(DataCreateArgs args)
        {
            if (Created != null)
            {
                Created(this, args);
            }
        }

        /// <summary>
        /// Called when [creating].
        /// </summary>
        protected virtual void RaiseCreatingEvent(DataCreatingArgs args)
        {
            // Creating and Updating handlers report problems by adding to ValidationErrors. The
            // caller checks that list after the event returns and throws if it is not empty.
            if (Creating != null)
            {
                Creating(this, args);
            }
        }

        /// <summary>
        /// Called when [deleting].
        /// </summary>
        protected virtual void RaiseDeletingEvent(DataDeleteArgs args)
        {
            // Deleting is raised inside the delete transaction, so work done here rolls back if
            // the delete fails.
            if (Deleting != null)
            {
                Deleting(this, args);
            }
        }

        /// <summary>
        /// Called when [deleted].
        /// </summary>
        protected virtual void RaiseDeletedEvent(DataDeleteArgs args)
        {
            if (Deleted != null)
            {
                Deleted(this, args);
            }
        }

        /// <summary>
        /// Called when [updated].
        /// </summary>
        protected virtual void RaiseUpdatedEvent(DataUpdateArgs args)
        {
            if (Updated != null)
            {
                Updated(this, args);
            }
        }

        /// <summary>
        /// Called when [updating].
        /// </summary>
        protected virtual void RaiseUpdatingEvent(DataUpdatingArgs args)
        {
            if (Updating != null)
            {
                Updating(this, args);
            }
        }

        /// <summary>
        /// Occurs when [fetched].
        /// </summary>
        public event EventHandler<DataFetchArgs> Fetched;

        /// <summary>
        /// Occurs when [fetching].
        /// </summary>
        public event EventHandler<DataFetchArgs> Fetching;

        /// <summary>
        /// Occurs when [searched].
        /// </summary>
        public event EventHandler<DataSearchArgs> Searched;

        /// <summary>
        /// Occurs when [searching].
        /// </summary>
        public event EventHandler<DataSearchArgs> Searching;

        /// <summary>
        /// Occurs when [created].
        /// </summary>
        public event EventHandler<DataCreateArgs> Created;

        /// <summary>
        /// Occurs when [creating].
        /// </summary>
        public event EventHandler<DataCreatingArgs> Creating;

        /// <summary>
        /// Occurs when [updated].
        /// </summary>
        public event EventHandler<DataUpdateArgs> Updated;

        /// <summary>
        /// Occurs when [updating].
        /// </summary>
        public event EventHandler<DataUpdatingArgs> Updating;

        /// <summary>
        /// Occurs when [deleted].
        /// </summary>
        public event EventHandler<DataDeleteArgs> Deleted;

        /// <summary>
        /// Occurs when [deleting].
        /// </summary>
        public event EventHandler<DataDeleteArgs> Deleting;
    }

    /// <summary>
    /// Event args for data repository fetch
    /// </summary>
    public class DataFetchArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFetchArgs"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        public DataFetchArgs(BaseEntity entity, DataFetchRequest dataFetchRequest)
        {
            CurrentContextModel = entity;
            DataFetchRequest = dataFetchRequest;
        }

        /// <summary>
        /// Gets or sets the current context model.
        /// </summary>
        public BaseEntity CurrentContextModel { get; set; }

        /// <summary>
        /// Gets or sets the data fetch request.
        /// </summary>
        public DataFetchRequest DataFetchRequest { get; set; }
    }

    /// <summary>
    /// Event args for data search
    /// </summary>
    public class DataSearchArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSearchArgs"/> class.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="currentContextModels">The current context models.</param>
        /// <param name="dataSearchRequest">The data search request.</param>
        public DataSearchArgs(string entityIdentifier, System.Collections.IDictionary currentContextModels, DataSearchRequest dataSearchRequest)
        {
            EntityIdentifier = entityIdentifier;
            CurrentContextModels = currentContextModels;
            DataSearchRequest = dataSearchRequest;
        }

        /// <summary>
        /// Gets or sets the current context models.
        /// </summary>
        public System.Collections.IDictionary CurrentContextModels { get; set; }

        /// <summary>
        /// Gets or sets the data search request.
        /// </summary>
        public DataSearchRequest DataSearchRequest { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public string EntityIdentifier { get; set; }
    }

    /// <summary>
    /// Event args for data update
    /// </summary>
    public class DataUpdateArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataUpdateArgs"/> class.
        /// </summary>
        /// <param name="updatedIdentifier">The updated identifier.</param>
        /// <param name="updateRequest">The update request.</param>
        public DataUpdateArgs(string updatedIdentifier, DataUpdateRequest updateRequest)
        {
            UpdatedIdentifier = updatedIdentifier;
            DataUpdateRequest = updateRequest;
        }

        /// <summary>
        /// Gets or sets the data update request.
        /// </summary>
        public DataUpdateRequest DataUpdateRequest { get; set; }

        /// <summary>
        /// Gets or sets the updated identifier.
        /// </summary>
        public string UpdatedIdentifier { get; set; }
    }

    /// <summary>
    /// Event args for data creation
    /// </summary>
    public class DataCreateArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataCreateArgs"/> class.
        /// </summary>
        /// <param name="createdIdentifier">The created identifier.</param>
        /// <param name="createRequest">The create request.</param>
        public DataCreateArgs(string createdIdentifier, DataCreateRequest createRequest)
        {
            CreatedIdentifier = createdIdentifier;
            DataCreateRequest = createRequest;
        }

        /// <summary>
        /// Gets or sets the created identifier.
        /// </summary>
        public string CreatedIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the data create request.
        /// </summary>
        public DataCreateRequest DataCreateRequest { get; set; }
    }

    /// <summary>
    /// Event args for data creating
    /// </summary>
    public class DataCreatingArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataCreatingArgs"/> class.
        /// </summary>
        /// <param name="createRequest">The create request.</param>
        public DataCreatingArgs(DataCreateRequest createRequest)
        {
            DataCreateRequest = createRequest;
            ValidationErrors = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Gets the validation errors.
        /// </summary>
        public System.Collections.Generic.List<string> ValidationErrors { get; private set; }

        /// <summary>
        /// Gets the data create request.
        /// </summary>
        public DataCreateRequest DataCreateRequest { get; private set; }
    }

    /// <summary>
    /// Event args for data updating
    /// </summary>
    public class DataUpdatingArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataUpdatingArgs"/> class.
        /// </summary>
        /// <param name="updateRequest">The update request.</param>
        public DataUpdatingArgs(DataUpdateRequest updateRequest)
        {
            DataUpdateRequest = updateRequest;
            ValidationErrors = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Gets the validation errors.
        /// </summary>
        public System.Collections.Generic.List<string> ValidationErrors { get; private set; }

        /// <summary>
        /// Gets the data update request.
        /// </summary>
        public DataUpdateRequest DataUpdateRequest { get; private set; }
    }

    /// <summary>
    /// Event Args for data delete
    /// </summary>
    public class DataDeleteArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataDeleteArgs"/> class.
        /// </summary>
        /// <param name="deleteIdentifier">The delete identifier.</param>
        /// <param name="deleteRequest">The delete request.</param>
        public DataDeleteArgs(string deleteIdentifier, DataDeleteRequest deleteRequest)
        {
            DeleteIdentifier = deleteIdentifier;
            DataDeleteRequest = deleteRequest;
        }

        /// <summary>
        /// Gets or sets the delete identifier.
        /// </summary>
        public string DeleteIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the data delete request.
        /// </summary>
        public DataDeleteRequest DataDeleteRequest { get; set; }
    }
}
