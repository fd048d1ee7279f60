using System;
using System.Collections.Generic;
using System.Resources;
using System.Web;
using NorbeVex.Model;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library.Containers;
using NorbeVex.License;
using System.ComponentModel;

namespace NorbeVex.Services
{
    /// <summary>
    /// Every service built on this class checks the licence in its constructor, so constructing any
    /// service can throw.
    /// </summary>
    public class BaseService
    {

        private IDALContainer _dalContainer = null;

        /// <summary>
        /// Gets or sets the DAL container.
        /// </summary>
        /// <value>The DAL container.</value>
        public IDALContainer DalContainer
        {
            get
            {
                // Without an assigned container a new SingletonDALContainer is returned on each
                // read and never stored, so nothing set on it survives.
                if(_dalContainer==null)
                {
                    return new SingletonDALContainer();
                }
                return this._dalContainer;
            }
            set
            {
                this._dalContainer = value;
            }
        }

        public BaseService()
        {
            // Init runs before the licence check, so event handlers are already attached when a
            // LicenseException aborts construction.
            Init();
            ValidateLicense();
        }

        /// <summary>
        /// Validates if the product has a valid license.
        /// </summary>
        private void ValidateLicense()
        {
            // The activation key from configuration is applied only when the licence is neither
            // trial, valid nor deactivated, so a deactivated licence is not reactivated here.
            if (!CelloLicenseManager.IsTrial && !CelloLicenseManager.IsValid && !CelloLicenseManager.IsDeactivated)
                CelloLicenseManager.ActivationKey = ConfigHelper.ActivationKey;

            // A trial whose trial period is no longer valid fails, and so does any licence that is
            // not valid after the key was applied.
            if ((CelloLicenseManager.IsTrial && !CelloLicenseManager.IsTrialValid) ||
                (!CelloLicenseManager.IsValid))
            {
                throw new LicenseException(typeof(BaseService), this, CelloLicenseManager.ErrorMessage);
            }
        }

        /// <summary>
        /// Occurs when [creating].
        /// </summary>
        public event EventHandler<CreateEventArgs> Creating;
        /// <summary>
        /// Occurs when [created].
        /// </summary>
        public event EventHandler<CreateEventArgs> Created;
        /// <summary>
        /// Occurs when [fetched].
        /// </summary>
        public event EventHandler<FetchEventArgs> Fetched;
        /// <summary>
        /// Occurs when [fetching].
        /// </summary>
        public event EventHandler<FetchEventArgs> Fetching;
        /// <summary>
        /// Occurs when [deleted].
        /// </summary>
        public event EventHandler<DeleteEventArgs> Deleted;
        /// <summary>
        /// Occurs when [deleting].
        /// </summary>
        public event EventHandler<DeleteEventArgs> Deleting;
        /// <summary>
        /// Occurs when [updated].
        /// </summary>
        public event EventHandler<UpdateEventArgs> Updated;
        /// <summary>
        /// Occurs when [updating].
        /// </summary>
        public event EventHandler<UpdateEventArgs> Updating;

        /// <summary>
        /// Gets the data scopes for the specified privileges.
        /// </summary>
        public void SetDataScopes(string entityIdentifier, string[] permissionList, out Dictionary<string, DataScope> dicDataScope, out Dictionary<string, EntityBasedDataScope> dicEntityDataScope)
        {
            ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).SetDataScopes(entityIdentifier, permissionList, out dicDataScope, out dicEntityDataScope);
        }

        /// <summary>
        /// The operational tenant is the parent tenant that holds configuration settings for the
        /// fixed identifier passed below.
        /// </summary>
        public void SetOperationalTenantIdForExtnFields(string tenantId, out string operationalTenantId)
        {
            var tenantservice = (ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)));
            operationalTenantId = tenantservice.GetParentTenantForConfigurationSettings(tenantId, "047c28f6-aba3-e111-98c8-000000000000");
        }
        #region Event Raisers

        /// <summary>
        /// Raises the fetched event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.FetchEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseFetchedEvent(FetchEventArgs args)
        {
            // The null check skips raising when no handler is attached; the same pattern is used
            // by every raiser below.
            if (this.Fetched != null)
            {
                this.Fetched(this, args);
            }
        }

        /// <summary>
        /// Raises the fetching event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.FetchEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseFetchingEvent(FetchEventArgs args)
        {
            if (this.Fetching != null)
            {
                this.Fetching(this, args);
            }
        }

        /// <summary>
        /// Raises the created event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.CreateEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseCreatedEvent(CreateEventArgs args)
        {
            if (this.Created != null)
            {
                this.Created(this, args);
            }
        }

        /// <summary>
        /// Raises the creating event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.CreateEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseCreatingEvent(CreateEventArgs args)
        {
            if (this.Creating != null)
            {
                this.Creating(this, args);
            }
        }

        /// <summary>
        /// Raises the updating event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.UpdateEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseUpdatingEvent(UpdateEventArgs args)
        {
            if (this.Updating != null)
            {
                this.Updating(this, args);
            }
        }

        /// <summary>
        /// Raises the updated event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.UpdateEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseUpdatedEvent(UpdateEventArgs args)
        {
            if (this.Updated != null)
            {
                this.Updated(this, args);
            }
        }

        /// <summary>
        /// Raises the deleting event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.DeleteEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseDeletingEvent(DeleteEventArgs args)
        {
            if (this.Deleting != null)
            {
                this.Deleting(this, args);
            }
        }

        /// <summary>
        /// Raises the deleted event.
        /// </summary>
        /// <param name="args">The <see cref="NorbeVex.Model.DeleteEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseDeletedEvent(DeleteEventArgs args)
        {
            if (this.Deleted != null)
            {
                this.Deleted(this, args);
            }
        }
        #endregion

        #region Verify Access for NorbeVex

        /// <summary>
        /// Validates the sender tenant accessibility to the entity based on scope
        /// </summary>
        /// <param name="entityAction">The entity action (should be one of the available EntityAction structure fields as string).</param>
        /// <param name="entity">The entity.</param>
        /// <returns>
        ///   <c>true</c> if HasAccess else <c>false</c>
        /// </returns>
        protected bool ValidateAccess(EntityAction entityAction, BaseEntity entity)
        {
            // Every ValidateAccess overload resolves the access control service per call and
            // returns its answer unchanged.
            return ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilegeForEntity(entity, entityAction);
        }

        /// <summary>
        /// Validates the sender tenant accessibility to the list of entity based on scope.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="entityAction">The entity action (should be one of the available EntityAction structure fields as string).</param>
        /// <param name="entityList">The entity list.</param>
        /// <returns></returns>
        protected Dictionary<string, bool> ValidateAccess(string entityIdentifier, EntityAction entityAction, Dictionary<string, BaseEntity> entityList)
        {
            // The result maps each key of entityList to whether access is granted.
            return ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilegeForEntityList(entityIdentifier, entityList, entityAction);
        }

        /// <summary>
        /// Validates the sender tenant accessibility based on the privilege.
        /// </summary>
        /// <param name="permissionList">The permission list.</param>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        protected Dictionary<string, bool> ValidateAccess(string[] permissionList, BaseEntity entity)
        {
            return ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilegeForEntity(entity, permissionList);
        }

        /// <summary>
        /// Validates the sender tenant accessibility based on the privilege.
        /// </summary>
        /// <param name="permissionList">The permission list.</param>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <returns></returns>
        protected Dictionary<string, bool> ValidateAccess(string[] permissionList, string entityIdentifier, string referenceId)
        {
            return ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).CheckPrivilegeForEntity(entityIdentifier, referenceId, permissionList);
        }
        /// <summary>
        /// Gets the data scopes.
        /// </summary>
        protected void SetDataScopes(string entityIdentifier, string permissionName, out DataScope dataScope, out EntityBasedDataScope entityDataScope)
        {
            ((IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService))).SetDataScopes(entityIdentifier, permissionName, out dataScope, out entityDataScope);
        }

        private IServiceEventHandlers actionValidationEventHandler;

        private void Init()
        {
            // A new handler instance is created per service object, so handlers are never shared
            // between services.
            this.actionValidationEventHandler = new ActionValidationEventHandlers();
            this.actionValidationEventHandler.RegisterForEvents(this);
        }
        #endregion
    }
}
