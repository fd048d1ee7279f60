/*
 * Manages tenant data views: the view records, the fields each view shows, global fields, and the
 * tenant's theme and logo settings. Views come from two stores, configuration read through
 * CelloConfigurationManager and the database reached through IViewMetaDataDAL, and lookups try
 * configuration first and fall back to the database. Field metadata reads go through
 * ViewMetaDataCacheService. UpdateDataViewField, AddExtendedField, UpdateFieldOrdinal and
 * DeleteExtendedField remove the view's cache entry, so the next read rebuilds it through
 * GetFieldMetaData. In GetDataViewFieldDetails and the global-field reads, records with a null
 * TenantID get default values, while tenant-specific records are kept as stored. A DbException is
 * rethrown as ViewMetaDataException wrapping it, and other exceptions pass through unchanged.
 */
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Configuration;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using System.Collections.Generic;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using System.Transactions;
using NorbeVex.Model.DataManagement;
using NorbeVex.DAL.ViewManagement;
using NorbeVex.ServiceContracts.DataManagement;

namespace NorbeVex.Services.ViewManagement
{
    /// <summary>
    /// This class is used to handle the ViewMetaDataService
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class ViewMetaDataService : IViewMetaDataService
    {
        /// <summary>
        /// Length threshold used by GetDataViewMetaData for extended fields of one text type. A
        /// Length above this value gives a multi-line Textarea, and anything else a single-line
        /// Text box; for example 100 gives Textarea and 50 gives Text.
        /// </summary>
        private int varcharTextLimit = 50;

        #region IViewMetaDataService Members

        /// <summary>
        /// Creates dataviews
        /// </summary>
        /// <param name="metaData">dataview object</param>
        public void CreateDataView(DataViewMetaData metaData)
        {
            // All required parts of the request are checked before any database access, so an
            // invalid request fails without side effects.
            Guard.Null("metaData", metaData, false);
            Guard.NullOrEmpty("metaData.TenantId", metaData.TenantId, true);
            Guard.Null("metaData.DataView", metaData.DataView, false);
            Guard.NullOrEmpty("metaData.DataView.DataViewID", metaData.DataView.DataViewID, true);
            Guard.NullOrEmpty("metaData.DataView.Description", metaData.DataView.Description, true);
            Guard.NullOrEmpty("metaData.DataView.MainEntity", metaData.DataView.MainEntity, true);
            Guard.NullOrEmpty("metaData.DataView.Name", metaData.DataView.Name, true);

            // The identifier check runs on the id as the caller supplied it, before the tenant
            // suffix is appended below.
            if (!Util.ValidateIdentifier(metaData.DataView.DataViewID))
                throw new ViewMetaDataException("Data view id should contain any white space!!");
            
            // Database errors raised anywhere in this block, including inside the transaction, are
            // rethrown as ViewMetaDataException with the DbException as the inner exception.
            try
            {
                string featureCode = string.Empty;
                // One DAL instance, obtained from the factory for this call, serves the entity
                // lookup, the existence check and both inserts.
                IViewMetaDataDAL tenantAdminDAl = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;

                //Check if a  valid entity is given
                featureCode = tenantAdminDAl.GetFeatureCodeByTenantIdAndEntityId(metaData.DataView.MainEntity, metaData.TenantId);
                // The main entity counts as valid only when the DAL finds a feature code for it
                // under this tenant; a null or empty code rejects the request. The same code is
                // linked to the new view inside the transaction.
                if (!string.IsNullOrEmpty(featureCode))
                {
                    // The input object is changed in place, and these changes stay visible to the
                    // caller even if a later step throws.
                    metaData.DataViewName = metaData.DataView.Name;
                    metaData.DataView.TenantId = metaData.TenantId;
                    // Stored ids are scoped to the tenant by appending '$' and the tenant id. For
                    // example, view 'Orders' for tenant 'T1' becomes 'Orders$T1', so the existence
                    // check that follows looks for the suffixed id.
                    metaData.DataView.DataViewID = metaData.DataView.DataViewID + "$" + metaData.TenantId;
                    //check if the dataview id already exists
                    if (!tenantAdminDAl.CheckDataViewExist(metaData))
                    {
                        // Both inserts share one ReadCommitted scope. Complete is reached only
                        // when both succeed, and disposing without Complete rolls the work back,
                        // so a failure in the feature insert also undoes the view insert.
                        TransactionScope txScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted });
                        try
                        {
                            // SaveDataViewFeature is given the data view id returned here rather than
                            // the input object, so the order of these two calls cannot be swapped.
                            string dataViewId = tenantAdminDAl.SaveDataView(metaData);
                            tenantAdminDAl.SaveDataViewFeature(dataViewId, featureCode);
                            txScope.Complete();
                        }
                        finally
                        {
                            // Dispose runs on both the success and exception paths. It commits
                            // when Complete was called and rolls back otherwise.
                            if (txScope != null)
                                ((IDisposable)txScope).Dispose();
                        }
                    }
                    else
                        throw new ViewMetaDataException("Data view already exist for this entity!!");
                }
                else
                    throw new ViewMetaDataException("Invalid entity given in data view metadata!");
            }

            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while saving data view.", ex);
            }

            return;
        }

        /// <summary>
        /// Updates the data view
        /// </summary>
        /// <param name="metaData"></param>
        /// <returns></returns>
        public void UpdateDataView(DataViewMetaData metaData)
        {
            Guard.Null("metaData", metaData, false);
            Guard.NullOrEmpty("metaData.TenantId", metaData.TenantId, true);
            Guard.Null("metaData.DataView", metaData.DataView, false);
            Guard.NullOrEmpty("metaData.DataView.DataViewID", metaData.DataView.DataViewID, true);
            Guard.NullOrEmpty("metaData.DataView.Description", metaData.DataView.Description, true);
            Guard.NullOrEmpty("metaData.DataView.MainEntity", metaData.DataView.MainEntity, true);
            Guard.NullOrEmpty("metaData.DataView.Name", metaData.DataView.Name, true);

            try
            {
                // Unlike CreateDataView, the id is not suffixed with the tenant here: DataViewID
                // goes to the existence check and the update exactly as supplied. A view that is
                // not found raises ViewMetaDataException and nothing is written.
                IViewMetaDataDAL tenantAdminDAl = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;

                //check if the datavie id already exists
                if (tenantAdminDAl.CheckDataViewExist(metaData))
                {
                    // The display name and tenant are copied onto the nested DataView so that the
                    // DAL update receives them with the view.
                    metaData.DataViewName = metaData.DataView.Name;
                    metaData.DataView.TenantId = metaData.TenantId;
                    tenantAdminDAl.UpdateDataView(metaData);
                }
                else
                    throw new ViewMetaDataException("Data view does not exist for this entity!!");
            }

            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while saving data view.", ex);
            }

            return;
        }

        /// <summary>
        /// Deletes the dataview
        /// </summary>
        /// <param name="dataViewId">Dataview identifier</param>
        /// <returns></returns>
        public void DeleteDataView(string dataViewId, string tenantId, string mainEntity)
        {
            // mainEntity is not checked and is used only by the final DAL delete.
            Guard.NullOrEmpty("dataViewId", dataViewId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IViewMetaDataDAL tenantAdminDAl = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;
                // The dependency check runs before and outside the transaction. When it reports
                // dependent fields, the method throws and nothing is deleted.
                if (tenantAdminDAl.CheckVirtualEntityDataViewDependency(dataViewId, tenantId))
                    throw new ViewMetaDataException("Cannot delete dataview because fields are included.");

                // The metadata read and all four deletes share one scope. Records that belong to
                // the view are removed before the view itself, and a failure in any delete rolls
                // back the ones already done.
                TransactionScope txScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted });
                try
                {
                    DataViewMetaData dataViewMetaData = tenantAdminDAl.GetDataViewMetaData(tenantId, dataViewId);
                    // When no metadata exists for the id, the scope still completes with nothing
                    // deleted, so deleting a missing view returns normally.
                    if (dataViewMetaData != null)
                    {
                        tenantAdminDAl.DeleteDataViewFieldProperties(tenantId, dataViewMetaData);
                        tenantAdminDAl.DeleteDataViewFields(tenantId, dataViewMetaData);
                        tenantAdminDAl.DeleteDataViewFeatures(dataViewMetaData);
                        tenantAdminDAl.DeleteDataView(dataViewId, tenantId, mainEntity);
                    }
                    txScope.Complete();
                }
                finally
                {
                    if (txScope != null)
                        ((IDisposable)txScope).Dispose();
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while deleting data view.", ex);
            }

            return;
        }
        /// <summary>
        /// This method is used to get the ViewMetaData for the specified Tenant
        /// </summary>
        /// <param name="tenantId">TenantId of the Tenant</param>
        /// <returns>ViewMetaData for the specified Tenant</returns>
        public ViewMetaData GetViewMetaData(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                //Use the tenant settings service to get TenantSettings and pass to ViewMetaData
                TenantSetting tenantSetting = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);
                // Theme and Logo are read from the tenant's settings attributes. When the
                // settings, the attributes or either key are missing, that property keeps its
                // default value, so a tenant without settings still gets an object carrying its
                // TenantId.
                ViewMetaData viewMetaData = new ViewMetaData();
                viewMetaData.TenantId = tenantId;
                if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null)
                {
                    if (tenantSetting.Setting.Attributes.ContainsKey("Theme"))
                        viewMetaData.Theme = tenantSetting.Setting.Attributes["Theme"];
                    if (tenantSetting.Setting.Attributes.ContainsKey("Logo"))
                        viewMetaData.Logo = tenantSetting.Setting.Attributes["Logo"];
                }
                return viewMetaData;
            }

            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching ViewMetaData- TenantId: {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// This method is used to update the viewMetaData
        /// </summary>
        /// <param name="viewMetaData">viewMetaData model</param>
        /// <returns>Result</returns>
        public bool UpdateViewMetaData(ViewMetaData viewMetaData)
        {
            Guard.Null("viewMetaData", viewMetaData, false);
            // A tenant id is required because the settings are loaded and saved per tenant.
            Guard.NullOrEmpty("viewMetaData", viewMetaData.TenantId, true);
            try
            {
                ITenantSettingsService tenantSettingsService = ServiceLocator.Resolve<ITenantSettingsService>();
                TenantSetting tenantSetting = tenantSettingsService.GetTenantSettings(viewMetaData.TenantId);
                // Missing settings objects and attribute dictionaries are created on the way down,
                // so the writes below need no null checks.
                if (tenantSetting == null)
                    tenantSetting = new TenantSetting();
                if (tenantSetting.Setting == null)
                    tenantSetting.Setting = new Settings();

                if (tenantSetting.Setting.Attributes == null)
                    tenantSetting.Setting.Attributes = new Dictionary<string, string>();

                // Null or empty values are skipped, so a caller can set Logo or Theme but cannot
                // clear a stored one through this method. For example, Logo 'a.png' with Theme ''
                // changes only the Logo entry.
                if (!string.IsNullOrEmpty(viewMetaData.Logo))
                {
                    if (tenantSetting.Setting.Attributes.ContainsKey("Logo"))
                        tenantSetting.Setting.Attributes["Logo"] = viewMetaData.Logo;
                    else
                        tenantSetting.Setting.Attributes.Add("Logo", viewMetaData.Logo);
                }

                if (!string.IsNullOrEmpty(viewMetaData.Theme))
                {
                    if (tenantSetting.Setting.Attributes.ContainsKey("Theme"))
                        tenantSetting.Setting.Attributes["Theme"] = viewMetaData.Theme;
                    else
                        tenantSetting.Setting.Attributes.Add("Theme", viewMetaData.Theme);
                }

                // The whole settings object is written back, including attributes not touched
                // here. The method returns true whenever no exception occurs.
                tenantSettingsService.UpdateTenantSettings(tenantSetting);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while Updating ViewMetaData", ex);
            }
        }

        /// <summary>
        /// Getes the Data View MetaData
        /// </summary>
        /// <param name="tenantIdentifier">tenant id</param>
        /// <param name="dataViewIdentifier">dataview id</param>
        /// <param name="entityIdentifier">entity id</param>
        /// <returns>Data view metadata</returns>
        public DataViewMetaData GetDataViewMetaData(string tenantIdentifier, string dataViewIdentifier, string entityIdentifier)
        {
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmpty("dataViewIdentifier", dataViewIdentifier);

            DataViewMetaData dataViewMetaData = null;
            try
            {

                // Tenant parent id identification

                string masterTenantId = ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantIdentifier, "047c28f6-aba3-e111-98c8-000000000000");

                // The view is looked up with the caller's tenant id, while field metadata and
                // extended fields below are read under the parent tenant id resolved above.
                DataView dataview = GetDataViewByTenantId(dataViewIdentifier, tenantIdentifier);
                // A view without a main entity is treated as not found.
                if (dataview == null || string.IsNullOrEmpty(dataview.MainEntity))
                    return null;

                // entityIdentifier is optional. When given, it has to name the view's main entity
                // (compared ignoring case); otherwise the method returns null instead of fields
                // for another entity.
                if (!string.IsNullOrEmpty(entityIdentifier) && !dataview.MainEntity.Equals(entityIdentifier, StringComparison.OrdinalIgnoreCase))
                    return null;

                // This returns null when neither the cache, configuration nor the database has
                // metadata for the view. In that case a new object is created below to carry the
                // extended fields, and UpdateFieldOrdinal later rejects such an object when its
                // DataView is null.
                dataViewMetaData = GetFieldMetaData(masterTenantId, dataViewIdentifier);

                // Falls back to the view's own entity, so extended fields are still fetched when
                // the caller passed no entity.
                if (string.IsNullOrEmpty(entityIdentifier))
                    entityIdentifier = dataview.MainEntity;
                Dictionary<string, EntityFieldMetaData> extendedFields = ServiceLocator.Resolve<IDataManagementService>().GetExtendedFields(entityIdentifier, masterTenantId);

                if (extendedFields != null)
                {
                    if (dataViewMetaData == null)
                        dataViewMetaData = new DataViewMetaData();
                    // The existing AvailableFields dictionary is reused, so extended fields are
                    // merged into it. A field already present under the same key keeps its
                    // configured or stored definition, and the extended version is skipped.
                    Dictionary<string, DataViewFieldMetaData> availableFields = dataViewMetaData.AvailableFields ?? new Dictionary<string, DataViewFieldMetaData>();

                    foreach (KeyValuePair<string, EntityFieldMetaData> extendedField in extendedFields)
                    {
                        if (!availableFields.ContainsKey(extendedField.Key))
                        {
                            // Extended fields take their display name from the entity field's
                            // Name.
                            DataViewFieldMetaData dataViewFieldMetaData = new DataViewFieldMetaData
                            {
                                FieldID = extendedField.Key,
                                EntityFieldMetaData = extendedField.Value,
                                DisplayName = extendedField.Value.Name
                            };

                            // Each case maps a known TypeID to a control type. A TypeID matching
                            // no case leaves FieldType at the value a new DataViewFieldMetaData
                            // starts with. Only one of the two RadioList cases also copies
                            // PickupListId.
                            switch (extendedField.Value.TypeID)
                            {
                                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                                    dataViewFieldMetaData.FieldType = FieldType.Multiselect;
                                    break;

                                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                                    dataViewFieldMetaData.FieldType = FieldType.Text;
                                    break;

                                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                                    dataViewFieldMetaData.FieldType = FieldType.Text;
                                    break;

                                case "0886b5c3-ac29-495b-891f-a3518080f119":
                                    // With varcharTextLimit at 50, a Length of 51 or more selects
                                    // Textarea, and 50 or less selects Text.
                                    dataViewFieldMetaData.FieldType = extendedField.Value.Length > varcharTextLimit ? FieldType.Textarea : FieldType.Text;
                                    break;

                                case "baf4eade-cf20-4345-a2da-03aa0b47d51c":
                                    dataViewFieldMetaData.FieldType = FieldType.DateTime;
                                    break;

                                case "904da674-2436-43c3-be5e-422b46d73c84":
                                    dataViewFieldMetaData.FieldType = FieldType.Number;
                                    break;

                                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                                    dataViewFieldMetaData.FieldType = FieldType.RadioList;
                                    dataViewFieldMetaData.PickupListId = extendedField.Value.PickupListId;
                                    break;

                                case "f195bb56-894f-4ab0-9fc3-de7baf40ff31":
                                    dataViewFieldMetaData.FieldType = FieldType.RadioList;
                                    break;
                            }

                            // Marks the fields added here from the entity's extended fields, as
                            // distinct from fields defined on the view.
                            dataViewFieldMetaData.IsExtendedField = true;
                            availableFields.Add(extendedField.Key, dataViewFieldMetaData);
                        }
                    }
                    // The assignment is needed when AvailableFields was null and a new dictionary
                    // was created above.
                    dataViewMetaData.AvailableFields = availableFields;
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching DataViewMetaData- TenantId: {0},DataViewId:{1},EntityId:{2}", tenantIdentifier, dataViewIdentifier, entityIdentifier), ex);
            }

            // Null when the view is missing or the entity does not match. Otherwise it can still
            // be null when there is neither field metadata nor extended fields.
            return dataViewMetaData;
        }

        /// <summary>
        /// Get Field's Data View properties
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="fieldIdentifier">Field id</param>
        /// <param name="dataViewId">dataview id</param>
        /// <param name="globalFieldID">global field id</param>
        /// <returns>fieldMetaData</returns>
        public DataViewFieldMetaData GetDataViewFieldDetails(string tenantId, string fieldIdentifier, string dataViewId, int globalFieldID)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier);
            Guard.NullOrEmpty("dataViewId", dataViewId);

            DataViewFieldMetaData dataViewFieldMetaData = null;

            try
            {
                // A positive globalFieldID selects the global-field path. Apart from the guards
                // above, that path ignores fieldIdentifier and dataViewId, and it returns null
                // when GetGlobalFieldProperties returns null.
                if (globalFieldID > 0)
                {
                    DataViewFieldMetaData globalFieldMetaData = GetGlobalFieldProperties(tenantId, globalFieldID);
                    // Only the listed display and validation properties are copied into a new
                    // object. Properties such as FieldID and EntityFieldMetaData are not copied to
                    // the result.
                    if (globalFieldMetaData != null)
                        dataViewFieldMetaData = new DataViewFieldMetaData
                        {
                            DisplayName = globalFieldMetaData.DisplayName,
                            IsVisible = globalFieldMetaData.IsVisible,
                            IsEditable = globalFieldMetaData.IsEditable,
                            FieldType = globalFieldMetaData.FieldType,
                            IsMandatory = globalFieldMetaData.IsMandatory,
                            RegularExpression = globalFieldMetaData.RegularExpression,
                            MaxLength = globalFieldMetaData.MaxLength,
                            Description = globalFieldMetaData.Description,
                            GlobalFieldID = globalFieldID
                        };
                }
                else
                {
                    // Field definitions are read under the parent tenant resolved here, so the
                    // cache and DAL reads below use masterTenantId, while the data view lookup
                    // uses tenantId.
                    string masterTenantId = ((ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService))).GetParentTenantForConfigurationSettings(tenantId, "047c28f6-aba3-e111-98c8-000000000000");

                    #region Data view Identify

                    // A cache hit skips the database. On a miss, the view's numeric ID is needed
                    // for the DAL query, and the method returns null when the view cannot be
                    // resolved or has ID 0.
                    dataViewFieldMetaData = ViewMetaDataCacheService.GetDataViewFieldMetaDataFromCache(masterTenantId, dataViewId, fieldIdentifier);
                    if (dataViewFieldMetaData == null)
                    {
                        DataView dataView = GetDataViewByTenantId(dataViewId, tenantId);
                        if (dataView == null || dataView.ID == 0)
                            return null;

                        IViewMetaDataDAL tenantAdminDAL = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;

                        // After the field is read, the cached metadata for this view under the
                        // parent tenant is removed, so the next GetDataViewMetaData call rebuilds
                        // it. The field read here is not added to the cache.
                        dataViewFieldMetaData = tenantAdminDAL.GetDataViewFieldDetails(masterTenantId, fieldIdentifier, dataView.ID);
                        ViewMetaDataCacheService.RemoveDataViewMetaFromCache(masterTenantId, dataViewId);
                    }
                    #endregion


                    // A missing field still yields an object, so on this path the result is
                    // non-null whenever the view was resolved.
                    if (dataViewFieldMetaData == null)
                        dataViewFieldMetaData = new DataViewFieldMetaData();
                    // A null TenantID marks a record with no tenant-specific override, so it is
                    // replaced by the configured default for this field. When the field has no
                    // default, the record is kept as it is.
                    if (dataViewFieldMetaData.TenantID == null)
                    {
                        // Defaults come only from the configuration's definition of the view,
                        // through the single-argument overload. A view defined only in the
                        // database has no defaults here, and its record is kept.
                        Dictionary<string, DataViewFieldMetaData> defaultValues = GetDataViewFieldDefaultValues(dataViewId);
                        DataViewFieldMetaData defaultField;
                        // The default object replaces the record as a whole rather than filling
                        // single properties, so any values read for that field are dropped.
                        if (defaultValues != null && defaultValues.TryGetValue(fieldIdentifier, out defaultField) && defaultField != null)
                            dataViewFieldMetaData = defaultField;
                    }

                    // GetDataView resolves the view under UserIdentity.TenantID rather than the
                    // tenantId argument. The entity field metadata is then read for that view's
                    // main entity under the parent tenant.
                    DataView dataView1 = GetDataView(dataViewId);
                    if (dataView1 != null)
                    {
                        IDataManagementService dataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
                        dataViewFieldMetaData.EntityFieldMetaData = dataManagementService.GetEntityFieldMetaData(dataView1.MainEntity, masterTenantId, fieldIdentifier);
                    }
                    
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching field properties- TenantId: {0},FieldId:{1},GlobalFieldId:{2}", tenantId, fieldIdentifier, globalFieldID), ex);
            }

            return dataViewFieldMetaData;
        }

        /// <summary>
        /// Updates the DataView Field
        /// </summary>
        /// <param name="fieldMetaData">dataviewfield metadata</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="dataViewId">dataview id</param>
        /// <returns>Result</returns>
        public bool UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, string dataViewId)
        {
            Guard.Null("fieldMetaData", fieldMetaData, false);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("dataViewId", dataViewId);

            try
            {
                // The string id is resolved to the view's numeric ID for the DAL. A view that
                // cannot be found, or that has ID 0, gives false without writing anything.
                DataView dataView = GetDataViewByTenantId(dataViewId, tenantId);
                if (dataView == null || dataView.ID == 0)
                    return false;
                IViewMetaDataDAL tenantAdminDAL = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;
                tenantAdminDAL.UpdateDataViewField(fieldMetaData, tenantId, dataView.ID);
                // Invalidation uses the tenantId argument as the cache key. GetDataViewMetaData
                // and GetDataViewFieldDetails key their cache reads by the parent tenant id
                // resolved from the caller's tenant.
                ViewMetaDataCacheService.RemoveDataViewMetaFromCache(tenantId, dataViewId);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while updating field metadata- TenantId: {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// Returns a list of dataviews
        /// </summary>
        /// <param name="tenantIdentifier">Tenant id</param>
        /// <returns>List of dataviews</returns>
        public List<DataView> GetDataViews(string tenantIdentifier)
        {
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);

            try
            {
                // The views offered are limited to the feature codes in the tenant's license,
                // collected from the values of LicenseFeatureDetails.
                TenantLicense tenantLicense = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).GetTenantLicense(tenantIdentifier);
                if (tenantLicense.LicenseFeatureDetails != null)
                {
                    string[] features = tenantLicense.LicenseFeatureDetails.Select(lf => lf.Value.FeatureCode).ToArray();
                    // With no feature codes, the method falls through and returns null rather than
                    // an empty list.
                    if (features.Count() > 0)
                    {
                        // Configuration views are fetched for the features alone, and database
                        // views for the features and the tenant.
                        List<DataView> dataViewListXML = new CelloConfigurationManager().GetDataViews(features);
                        List<DataView> dataViewListDB = ((IViewMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL))).GetDataViews(features.ToList(), tenantIdentifier);


                        // When configuration yields no list, the database list is returned as is.
                        // Otherwise the two are combined with Union, which keeps configuration
                        // entries first and drops duplicates according to DataView's equality.
                        if (dataViewListXML == null)
                            return dataViewListDB;
                        if (dataViewListDB != null)
                            dataViewListXML = dataViewListXML.Union(dataViewListDB).ToList<DataView>();
                        return dataViewListXML;
                    }
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching DataViews- TenantId: {0}", tenantIdentifier), ex);
            }
            // Also reached when LicenseFeatureDetails is null.
            return null;
        }

        /// <summary>
        /// Returns Global fields
        /// </summary>
        /// <param name="tenantIdentifier">Tenant id</param>
        /// <returns>Global Fields</returns>
        public Dictionary<int, DataViewFieldMetaData> GetGlobalFields(string tenantIdentifier)
        {
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);

            Dictionary<int, DataViewFieldMetaData> globalFields = null;
            try
            {
                // Cached per tenant. On a miss, the DAL result is cached before the defaults below
                // are applied.
                globalFields = ViewMetaDataCacheService.GetGlobalFieldsFromCache(tenantIdentifier);
                if (globalFields == null)
                {
                    globalFields = (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).GetGlobalFields(tenantIdentifier);
                    ViewMetaDataCacheService.AddGlobalFieldsToCache(tenantIdentifier, globalFields);
                }

                if (globalFields != null)
                {

                    // Defaults are keyed by the field's FieldID string, while the returned
                    // dictionary is keyed by an int.
                    Dictionary<string, DataViewFieldMetaData> globalFieldDefaultValues = GetGlobalDefaultValues();
                    DataViewFieldMetaData temp;
                    foreach (KeyValuePair<int, DataViewFieldMetaData> kvp in globalFields)
                    {
                        // Only records without a TenantID receive default values, and
                        // tenant-specific records are returned as stored. The defaults are written
                        // onto the objects in the dictionary itself, not onto copies.
                        if (kvp.Value.TenantID == null)
                        {
                            // TryGetValue sets temp to null when the key is absent, so a default
                            // found for an earlier field is never applied to a later one.
                            globalFieldDefaultValues.TryGetValue(kvp.Value.FieldID, out temp);
                            if (temp != null)
                            {
                                kvp.Value.DisplayName = temp.DisplayName;
                                kvp.Value.FieldType = temp.FieldType;
                                kvp.Value.IsEditable = temp.IsEditable;
                                kvp.Value.IsExtendedField = temp.IsExtendedField;
                                kvp.Value.IsMandatory = temp.IsMandatory;
                                kvp.Value.IsVisible = temp.IsVisible;
                                kvp.Value.MaxLength = temp.MaxLength;
                                kvp.Value.RegularExpression = temp.RegularExpression;
                            }
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching global fields- TenantId: {0}", tenantIdentifier), ex);
            }
            return globalFields;
        }

        /// <summary>
        /// Gets global field properties
        /// </summary>
        /// <param name="tenantIdentifier">tenant id</param>
        /// <param name="fieldIdentifier">global field id</param>
        /// <returns>fieldProperties</returns>
        public DataViewFieldMetaData GetGlobalFieldProperties(string tenantIdentifier, int fieldIdentifier)
        {
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);

            DataViewFieldMetaData fieldMetaData;
            DataViewFieldMetaData temp = null;
            try
            {
                // Reads one global field directly from the DAL, without the per-tenant cache used
                // by GetGlobalFields.
                temp = (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).GetGlobalFieldProperties(tenantIdentifier, fieldIdentifier);
                // Applies the same default rule as GetGlobalFields, but this copy also takes
                // Ordinal and leaves IsExtendedField unchanged.
                if (temp.TenantID == null)
                {
                    GetGlobalDefaultValues().TryGetValue(temp.FieldID, out fieldMetaData);
                    if (fieldMetaData != null)
                    {
                        temp.DisplayName = fieldMetaData.DisplayName;
                        temp.FieldType = fieldMetaData.FieldType;
                        temp.IsEditable = fieldMetaData.IsEditable;
                        temp.IsVisible = fieldMetaData.IsVisible;
                        temp.IsMandatory = fieldMetaData.IsMandatory;
                        temp.MaxLength = fieldMetaData.MaxLength;
                        temp.Ordinal = fieldMetaData.Ordinal;
                        temp.RegularExpression = fieldMetaData.RegularExpression;
                    }
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching global fields properties- TenantId: {0},FieldId:{1}", tenantIdentifier, fieldIdentifier), ex);
            }

            return temp;

        }


        /// <summary>
        /// Used to update global fields
        /// </summary>
        /// <param name="fieldMetaData">field metadata</param>
        /// <param name="tenantId">tennat id</param>
        /// <returns>Result</returns>
        public bool UpdateGlobalField(DataViewFieldMetaData fieldMetaData, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("fieldMetaData", fieldMetaData, false);
            // A TenantID is required on the record, so only tenant-specific values are written.
            // Records with a null TenantID, which the readers replace with defaults, are rejected
            // here.
            Guard.NullOrEmpty("fieldMetaData", fieldMetaData.TenantID, true);
            try
            {
                (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).UpdateGlobalField(fieldMetaData, tenantId);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while updating global fields- TenantId: {0}", tenantId), ex);
            }
        }

        /// <summary>
        /// Adds extended field
        /// </summary>
        /// <param name="fieldMetaData">extended field metadata</param>
        /// <returns>Result</returns>
        public bool AddExtendedField(DataViewFieldMetaData fieldMetaData, string dataViewID)
        {
            Guard.NullOrEmpty("dataViewID", dataViewID);
            Guard.Null("fieldMetaData", fieldMetaData, false);
            Guard.NullOrEmpty("fieldMetaData", fieldMetaData.TenantID, true);

            try
            {
                IViewMetaDataDAL dal = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;

                // The view is resolved with the field's TenantID, and the same tenant id keys the
                // cache invalidation below. An unresolved view, or one with ID 0, gives false
                // without writing.
                DataView dataView = GetDataViewByTenantId(dataViewID, fieldMetaData.TenantID);

                if (dataView == null || dataView.ID == 0)
                    return false;

                dal.AddExtendedField(fieldMetaData, dataView.ID);
                ViewMetaDataCacheService.RemoveDataViewMetaFromCache(fieldMetaData.TenantID, dataViewID);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while adding extendedField- DataViewId: {0}", dataViewID), ex);
            }
        }

        ///<summary>
        ///Returns view metadata
        ///</summary>
        ///<param name="dataViewID">data view id</param>
        ///<returns>DataView metadata</returns>
        public DataView GetDataView(string dataViewID)
        {
            // Uses the ambient UserIdentity.TenantID, so the database fallback depends on the
            // calling context. When that value is empty, only configuration views are found.
            return GetDataViewByTenantId(dataViewID, UserIdentity.TenantID);
        }

        ///<summary>
        ///Returns view metadata
        ///</summary>
        ///<param name="dataViewID">data view id</param>
        ///<param name="tenantId">tenant id</param>
        ///<returns>DataView metadata</returns>
        public DataView GetDataViewByTenantId(string dataViewID, string tenantId)
        {
            Guard.NullOrEmpty("dataViewID", dataViewID);
            // Configuration is checked first, so a configuration view shadows a database view with
            // the same id. The database is consulted only on a miss, and only when a tenant id is
            // given.
            DataView dataView = new CelloConfigurationManager().GetDataView(dataViewID);
            if (dataView == null && !string.IsNullOrEmpty(tenantId))
                dataView = (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).GetDataView(dataViewID, tenantId);
            return dataView;
        }

        /// <summary>
        /// Update field display ordinal
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="dataViewId"></param>
        /// <param name="entityId"></param>
        /// <param name="ids"></param>
        /// <param name="userId"></param>
        /// <returns>Result</returns>
        public bool UpdateFieldOrdinal(string tenantId, string dataViewId, string entityId, ArrayList ids, string userId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("dataViewId", dataViewId);
            Guard.Null("ids", ids, false);
            Guard.NullOrEmpty("userId", userId);

            try
            {

                Dictionary<string, DataViewFieldMetaData> availableFields = null;
                IViewMetaDataDAL tenantAdminDAL = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;
                // Loads the merged field set, including extended fields, through
                // GetDataViewMetaData. A view without metadata, or without a DataView, gives
                // false.
                DataViewMetaData dataViewMetaData = GetDataViewMetaData(tenantId, dataViewId, entityId);
                if (dataViewMetaData == null || dataViewMetaData.DataView == null)
                    return false;

                // Positions in ids become 1-based ordinals: with ids [7, 3], the field whose ID is
                // 7 gets Ordinal 1 and the field with ID 3 gets Ordinal 2. Fields not listed keep
                // their ordinal. ArrayList.IndexOf compares with Equals, so elements match only
                // when they are of the same boxed type as ID.
                foreach (KeyValuePair<string, DataViewFieldMetaData> kvp in dataViewMetaData.AvailableFields)
                {
                    int index = ids.IndexOf(kvp.Value.ID);
                    if (index != -1)
                    {
                        kvp.Value.Ordinal = index + 1;
                    }
                    // UpdatedBy and CreatedBy are both set to userId on every field, listed or
                    // not.
                    kvp.Value.UpdatedBy = userId;
                    kvp.Value.CreatedBy = userId;
                }
                // Only fields with a positive ID are sent to the DAL, and the others are left out.
                // When the view has no fields at all, null is passed.
                if (dataViewMetaData.AvailableFields.Count > 0)
                {
                    availableFields = new Dictionary<string, DataViewFieldMetaData>();
                    foreach (KeyValuePair<string, DataViewFieldMetaData> kvp in dataViewMetaData.AvailableFields)
                    {
                        if (kvp.Value.ID > 0)
                            availableFields.Add(kvp.Key, kvp.Value);
                    }
                }

                tenantAdminDAL.UpdateDataViewFields(availableFields, tenantId, dataViewMetaData.DataView.ID);

                // The cache entry is removed under tenantId as passed, so the next read rebuilds
                // the view's field metadata.
                ViewMetaDataCacheService.RemoveDataViewMetaFromCache(tenantId, dataViewId);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while updating field ordinal", ex);
            }
        }

        /// <summary>
        /// Returns field default values
        /// </summary>
        /// <param name="dataViewId">dataview id</param>
        /// <returns>available fields</returns>
        public Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(string dataViewId)
        {
            // Reads configuration only, with no argument check. Returns null when the view is not
            // defined in configuration.
            DataViewMetaData dataViewMetaData = new CelloConfigurationManager().GetDataViewMetadata(dataViewId);
            if (dataViewMetaData == null)
                return null;
            return dataViewMetaData.AvailableFields;
        }

        /// <summary>
        /// Returns field default values
        /// </summary>
        /// <param name="dataViewId">dataview id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>available fields</returns>
        public Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(string dataViewId, string tenantId)
        {
            Guard.NullOrEmpty("dataViewID", dataViewId);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Tries configuration first, then the tenant's database metadata. Returns the field
            // dictionary of whichever is found, or null when neither has the view.
            DataViewMetaData dataViewMetaData = new CelloConfigurationManager().GetDataViewMetadata(dataViewId);
            if (dataViewMetaData == null)
                dataViewMetaData = (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).GetDataViewMetaData(tenantId, dataViewId);

            if (dataViewMetaData == null)
                return null;
            return dataViewMetaData.AvailableFields;
        }

        /// <summary>
        /// Returns global field default values
        /// </summary>
        /// <returns>List of available field meta data</returns>
        public Dictionary<string, DataViewFieldMetaData> GetGlobalDefaultValues()
        {
            Dictionary<string, DataViewFieldMetaData> globalFieldDefaultValues = null;
            try
            {
                // Global defaults are not tenant-specific and are cached under a single entry. A
                // miss loads them from the DAL and stores them.
                globalFieldDefaultValues = ViewMetaDataCacheService.GetGlobalDefaultValuesFromCache();
                if (globalFieldDefaultValues == null)
                {
                    globalFieldDefaultValues = (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).GetGlobalFieldDefaultValues();
                    ViewMetaDataCacheService.AddGlobalDefaultValuesToCache(globalFieldDefaultValues);
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException("Exception while getting global field default values", ex);
            }

            return globalFieldDefaultValues;
        }

        /// <summary>
        /// Deletes extended field
        /// </summary>
        /// <param name="fieldID">field id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Result</returns>
        public bool DeleteExtendedField(int fieldID, string tenantId, string dataViewId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("dataViewId", dataViewId);

            // Non-positive ids return false without touching the database.
            if (fieldID <= 0)
                return false;
            try
            {
                (DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL).DeleteExtendedField(fieldID);
                // The delete is keyed by fieldID alone. tenantId and dataViewId are used only to
                // remove the cached view metadata.
                ViewMetaDataCacheService.RemoveDataViewMetaFromCache(tenantId, dataViewId);
                return true;
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting extended field-FieldId:{0}", fieldID), ex);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Returns dataview metadata
        /// </summary>
        /// <param name="tenantIdentifier">tenant id</param>
        /// <param name="dataViewIdentifier">data view id</param>
        /// <returns>Data view metadata</returns>
        private DataViewMetaData GetFieldMetaData(string tenantIdentifier, string dataViewIdentifier)
        {
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmpty("dataViewIdentifier", dataViewIdentifier);
            DataViewMetaData dataViewMetaData = null;
            try
            {
                // The cache key is the tenant id passed in, which GetDataViewMetaData supplies as
                // the parent tenant id.
                DataViewMetaData cachedMetaData = ViewMetaDataCacheService.GetDataViewMetaDataFromCache(tenantIdentifier, dataViewIdentifier);
                if (cachedMetaData == null)
                {
                    // On a miss, the base definition comes from configuration, or from the
                    // database when configuration has none. A database result without a DataView
                    // counts as not found.
                    cachedMetaData = new CelloConfigurationManager().GetDataViewMetadata(dataViewIdentifier);
                    IViewMetaDataDAL tenantAdminDAL = DALImplementationFactory.GetDALImplementation(typeof(IViewMetaDataDAL)) as IViewMetaDataDAL;
                    if (cachedMetaData == null)
                    {
                        cachedMetaData = tenantAdminDAL.GetDataViewMetaData(tenantIdentifier, dataViewIdentifier);
                        if (cachedMetaData == null || cachedMetaData.DataView == null)
                            return null;
                    }

                    // The tenant's stored field rows are read by the view's numeric ID. They
                    // replace configured fields with the same key, and rows under other keys are
                    // added. For example, a configured 'Name' field and a stored 'Name' row leave
                    // the stored row in place.
                    Dictionary<string, DataViewFieldMetaData> dataViewFields = tenantAdminDAL.GetDataViewFields(cachedMetaData.DataView.ID, tenantIdentifier);
                    if (dataViewFields != null && dataViewFields.Count > 0)
                    {
                        foreach (KeyValuePair<string, DataViewFieldMetaData> dv in dataViewFields)
                        {
                            if (cachedMetaData.AvailableFields.ContainsKey(dv.Key))
                                cachedMetaData.AvailableFields[dv.Key] = dv.Value;
                            else
                                cachedMetaData.AvailableFields.Add(dv.Key, dv.Value);
                        }
                    }
                    // Global-field values and entity field metadata are filled in before the
                    // object is cached, so cache hits return fields that are already enriched.
                    AddEntityFieldMetaDataAndGlobalFieldDetails(tenantIdentifier, cachedMetaData);
                    ViewMetaDataCacheService.AddDataViewMetaDataToCache(tenantIdentifier, dataViewIdentifier, cachedMetaData);
                    dataViewMetaData = cachedMetaData;
                }
                else
                {
                    // On a hit, a new object with a new AvailableFields dictionary is returned, so
                    // callers that add keys, such as the extended-field merge in
                    // GetDataViewMetaData, leave the cached dictionary unchanged. The field
                    // objects are the same instances as in the cached object.
                    dataViewMetaData = new DataViewMetaData
                    {
                        DataView = cachedMetaData.DataView,
                        DataViewName = cachedMetaData.DataViewName,
                        AvailableFields = new Dictionary<string, DataViewFieldMetaData>()
                    };
                    if (cachedMetaData.AvailableFields != null && cachedMetaData.AvailableFields.Count > 0)
                    {
                        foreach (KeyValuePair<string, DataViewFieldMetaData> dv in cachedMetaData.AvailableFields)
                        {
                            dataViewMetaData.AvailableFields.Add(dv.Key, dv.Value);
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                throw new ViewMetaDataException(string.Format(CultureInfo.InvariantCulture, "Exception while fetching fieldMetaData- TenantId: {0},DataViewId:{1}", tenantIdentifier, dataViewIdentifier), ex);
            }

            return dataViewMetaData;
        }

        /// <summary>
        /// Adds entity contants and global field details to data view metadata
        /// </summary>
        /// <param name="tenantIdentifier">tenant id</param>
        /// <param name="dataViewMetaData">data view metatdata</param>
        private void AddEntityFieldMetaDataAndGlobalFieldDetails(string tenantIdentifier, DataViewMetaData dataViewMetaData)
        {
            // Does nothing when there is no field dictionary to fill.
            if (dataViewMetaData == null || dataViewMetaData.AvailableFields == null)
                return;

            // These global fields come back with defaults already applied by GetGlobalFields.
            Dictionary<int, DataViewFieldMetaData> globalFields = GetGlobalFields(tenantIdentifier);

            Dictionary<string, EntityFieldMetaData> entityFieldMetaData = null;
            // Entity field metadata is looked up only when the view names a main entity. Otherwise
            // fields keep whatever EntityFieldMetaData they already have.
            if (dataViewMetaData.DataView != null && !string.IsNullOrEmpty(dataViewMetaData.DataView.MainEntity))
            {
                EntityMetaData entityMetaData = ((IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService))).GetEntityMetaData(dataViewMetaData.DataView.MainEntity, tenantIdentifier);
                entityFieldMetaData = entityMetaData != null ? entityMetaData.FieldsMetaData : null;
            }

            foreach (KeyValuePair<string, DataViewFieldMetaData> kvp in dataViewMetaData.AvailableFields)
            {
                // A field linked to a global field takes the global field's display and validation
                // settings, overwriting its own. It also records the global field's FieldID in
                // GlobalField_FieldID.
                if (kvp.Value.GlobalFieldID > 0 && globalFields != null && globalFields.Count > 0)
                {
                    DataViewFieldMetaData temp = null;
                    globalFields.TryGetValue(kvp.Value.GlobalFieldID, out temp);

                    if (temp != null)
                    {
                        kvp.Value.DisplayName = temp.DisplayName;
                        kvp.Value.FieldType = temp.FieldType;
                        kvp.Value.IsEditable = temp.IsEditable;
                        kvp.Value.IsMandatory = temp.IsMandatory;
                        kvp.Value.IsVisible = temp.IsVisible;
                        kvp.Value.MaxLength = temp.MaxLength;
                        kvp.Value.RegularExpression = temp.RegularExpression;
                        kvp.Value.GlobalField_FieldID = temp.FieldID;
                    }
                }
                // An empty EntityFieldIdentifier defaults to the field's own FieldID and is stored
                // on the field. For example, a field 'Amount' with no identifier is matched to the
                // entity's 'Amount' field.
                if (string.IsNullOrEmpty(kvp.Value.EntityFieldIdentifier))
                {
                    kvp.Value.EntityFieldIdentifier = kvp.Value.FieldID;
                }
                if (entityFieldMetaData != null && entityFieldMetaData.ContainsKey(kvp.Value.EntityFieldIdentifier))
                    kvp.Value.EntityFieldMetaData = entityFieldMetaData[kvp.Value.EntityFieldIdentifier];
            }
        }

        #endregion
    }
}
