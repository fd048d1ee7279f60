/*
 * Serves the MVC screens for managing entity metadata for one tenant: adding, editing, listing and
 * deleting extended fields, listing base fields, creating, copying and deleting virtual entities,
 * picking an entity's display column, and granting per-field view and edit privileges to roles.
 * Actions use the tenant held in TenantId and reach the back end through static proxy classes and,
 * for rule sets, a service resolved through ServiceLocator. GET actions and failed POSTs fill
 * ViewData with dropdown sources through the private Populate, Fill and privileges helpers before
 * rendering. Successful writes put a message in TempData and redirect to FieldList or EntityList,
 * which read it back. Most proxy exceptions are caught by type, logged through ExceptionService
 * and turned into model-state errors or TempData messages instead of propagating.
 */
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.Model;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Rules.ServiceProxies;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.ServiceProxies.DataManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.VirtualEntityManagement;
using NorbeVex.View;
using Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Web.Mvc;

namespace TormeLia.Controllers
{
    /// <summary>
    /// Controls the operation on Data
    /// </summary>
    [HandleError]
    public class DataController : CelloController
    {
        /// <summary>
        /// Logging policy name passed with every ExceptionService.HandleException call in this
        /// controller.
        /// </summary>
        const string DefaultPolicy = "GlobalExceptionLogger";
        const string PolicyName = "GlobalExceptionLogger";
        /// <summary>
        /// These four prefixes build privilege identifiers: a field with identifier F on entity E
        /// gets ViewField_F and EditField_F, whose base privileges are View_E and Edit_E (see
        /// UpdatePrivilege). The field ids are also used as posted form keys by
        /// FieldPrivilegeDetails.
        /// </summary>
        const string ViewFieldPrefix = "ViewField_";
        const string EditFieldPrefix = "EditField_";
        const string ViewEntityPrefix = "View_";
        const string EditEntityPrefix = "Edit_";
        /// <summary>
        /// Tenant used by the proxy calls, resolved from TenantContext with the "_Entity" key when
        /// the controller instance is created, so it is fixed for the lifetime of that instance.
        /// </summary>
        private string TenantId = TenantContext.GetTenantId("_Entity");
        /// <summary>
        /// Per-instance error text shared between actions and helpers: catch blocks write it, and
        /// ManageField (POST) and FieldPrivilegeDetails reset it to empty at their start and then
        /// check it to decide whether to add a StatusMessage model error.
        /// </summary>
        string statusMessage = string.Empty;


        /// <summary>
        /// To fillFeatures
        /// </summary>
        /// <param name="tenantLicense"></param>
        private void FillFeatures(TenantLicense tenantLicense)
        {
            // Builds the feature dropdown for the virtual entity screen; the "-1" placeholder is
            // exactly the value AddVirtualEntity (POST) rejects as no selection.
            List<SelectListItem> listFeatures = new List<SelectListItem>();
            listFeatures.Add(new SelectListItem() { Value = "-1", Text = "- Select -" });
            // Lists one item per feature in the tenant license, using the feature code as both
            // text and value.
            foreach (Feature feature in tenantLicense.LicenseFeatureDetails.Values)
            {
                // ViewData["FeatureList"] enters holding the previously chosen feature code as a
                // string, set by the AddVirtualEntity actions, and is overwritten with the item
                // list at the end, so the selection must be read inside this loop before that
                // assignment.
                if (ViewData["FeatureList"] != null && !string.IsNullOrEmpty(ViewData["FeatureList"].ToString()) && ViewData["FeatureList"].ToString().Equals(feature.FeatureCode))
                {
                    listFeatures.Add(new SelectListItem { Text = feature.FeatureCode, Value = feature.FeatureCode, Selected = true });
                }
                else
                {
                    listFeatures.Add(new SelectListItem { Text = feature.FeatureCode, Value = feature.FeatureCode });
                }
            }
            ViewData["FeatureList"] = listFeatures;
        }
        /// <summary>
        /// To populate field type.
        /// </summary>
        /// <param name="selectedValue"></param>
        /// 
        private void PopulateTypeList(string selectedValue)
        {
            // Stays null when the proxy throws one of the caught exceptions; the else branch then
            // binds an empty SelectList so the view still finds ViewData["TypeID"].
            Dictionary<string, FieldDataType> fieldTypes = null;

            try
            {
                fieldTypes = DataManagementProxy.GetAllEntityFieldType();
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);

            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);

            }
            if (fieldTypes != null && fieldTypes.Count > 0)
            {
                // Items use TypeIdentifier as value and TypeName as text; selectedValue is matched
                // against TypeIdentifier, so an empty string selects nothing.
                ViewData["TypeID"] = new SelectList(fieldTypes.Values.ToList(), "TypeIdentifier", "TypeName", selectedValue);
            }
            else
            {
                // An empty list of FieldDataType keeps the same value and text member names as the
                // filled list, so the view binds either one the same way.
                ViewData["TypeID"] = new SelectList(new Dictionary<string, FieldDataType>().Values.ToList(), "TypeIdentifier", "TypeName");
            }
        }

        /// <summary>
        /// To populateEntityDetails
        /// </summary>
        /// <param name="referenceEntityId"></param>
        /// 
        private void PopulateEntityDetails(string referenceEntityId)
        {
            try
            {
                // Only entities with a TenantIdColumnName are offered as reference targets; the
                // first item has an empty value, which ValidateFields treats as no reference
                // entity chosen.
                Dictionary<string, EntityMetaData> entmetadatalist = DataManagementProxy.GetAllEntityMetaData();
                List<SelectListItem> items = new List<SelectListItem>();
                items.Add(new SelectListItem { Value = "", Text = "-Select Entity List-" });
                if (entmetadatalist != null && entmetadatalist.Count > 0)
                {
                    foreach (EntityMetaData _entit in entmetadatalist.Values.ToList())
                    {
                        if (!String.IsNullOrEmpty(_entit.TenantIdColumnName))
                        {
                            // string.Equals is an ordinal, case-sensitive comparison, and a null
                            // or empty referenceEntityId matches no entity, so nothing is
                            // preselected in add mode.
                            if (_entit.EntityIdentifier.Equals(referenceEntityId))
                            {
                                items.Add(new SelectListItem { Text = _entit.EntityName, Value = _entit.EntityIdentifier, Selected = true });
                            }
                            else
                            {
                                items.Add(new SelectListItem { Text = _entit.EntityName, Value = _entit.EntityIdentifier });
                            }
                        }
                    }

                }
                // Assigned only when nothing throws; on a caught exception the key is left unset
                // and a model error is added under "Error" instead.
                ViewData["ReferenceEntityId"] = items;
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);
            }
            catch (NorbeVex.ServiceContracts.ViewManagement.ViewMetaDataException ex)
            {
                // A view metadata exception carries its own message into ModelState, unlike the
                // argument exceptions, which use a fixed resource text.
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("Error", ex.Message);
            }
        }
        /// <summary>
        /// To populate pickuplist.
        /// </summary>
        /// <param name="selectedValue"></param>
        /// 
        private void PopulatePickUpList(string selectedValue)
        {
            // pickuplist stays null when the proxy throws, so the null check below gives an empty
            // list and the placeholder is still inserted at index 0.
            List<PickupList> pickuplist = null;
            // The placeholder's empty Id is the value ValidateFields reads as no pickup list
            // chosen.
            PickupList plist = new PickupList { Id = string.Empty, Name = "--Select PickUp List--" };
            try
            {
                pickuplist = PickupListProxy.GetPickupLists(this.TenantId);
            }
            catch (UnauthorizedAccessException unauthorizedaccessexp)
            {
                ExceptionService.HandleException(unauthorizedaccessexp, DefaultPolicy);
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);

            }

            if (pickuplist == null)
            {
                pickuplist = new List<PickupList>();
            }

            pickuplist.Insert(0, plist);
            // Items bind Id as value and Name as text; selectedValue is compared with Id to mark
            // the current choice.
            ViewData["PickupListId"] = new SelectList(pickuplist, "Id", "Name", selectedValue);
        }

        /// <summary>
        /// To validate fields.
        /// </summary>
        /// <param name="entityFieldMetaData"></param>
        /// 
        private void ValidateFields(EntityFieldMetaData entityFieldMetaData)
        {
            // Only adds model errors and never returns early, so callers must check
            // ModelState.IsValid afterwards. ManageField (POST) calls it before its try block and
            // again in its InvalidOperationException handler.
            if (string.IsNullOrEmpty(entityFieldMetaData.Name))
            {
                ModelState.AddModelError("Name", DataResource.e_fieldName_required);
            }

            // A missing TypeID is reported against the TypeID key with the shared mandatory-field
            // text.
            if (string.IsNullOrEmpty(entityFieldMetaData.TypeID))
            {
                ModelState.AddModelError("TypeID", AccountResource.Mandatory);
            }

            // This fixed TypeID value requires a PickupListId; the check is plain string equality,
            // so any other type skips it.
            if (entityFieldMetaData.TypeID == "0419e788-0182-4f85-a91c-5b13fc71de85"
                && string.IsNullOrEmpty(entityFieldMetaData.PickupListId))
            {
                ModelState.AddModelError("PickupListId", DataResource.e_pickupfield_required);
            }
            // This other fixed TypeID value requires a reference entity; both the empty
            // placeholder from PopulateEntityDetails and "-1" count as unselected, and the error
            // reuses the pickup-field resource text.
            if (entityFieldMetaData.TypeID == "f195bb56-894f-4ab0-9fc3-de7baf40ff31"
                && (string.IsNullOrEmpty(entityFieldMetaData.ReferenceEntityId)
                || entityFieldMetaData.ReferenceEntityId == "-1"))
            {
                ModelState.AddModelError("ReferenceEntityId", DataResource.e_pickupfield_required);
            }
        }

        /// <summary>
        /// To delete in the field privilege.
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="Privilege"></param>
        /// 
        private void DeleteFieldPrivilege(string roleId, string Privilege)
        {
            // Starts as an empty dictionary so that if the lookup throws, the Keys check below
            // sees nothing and no delete is attempted.
            Dictionary<string, RolePrivilege> rolepriviliges = new Dictionary<string, RolePrivilege>();
            try
            {
                // Looks up the single given privilege for this one role; the delete below runs
                // only when the result has at least one entry.
                rolepriviliges = PrivilegeProxy.GetPrivilegesForRoles(this.TenantId, new string[] { roleId }, Privilege);
            }
            catch (DbException dbexp)
            {
                ExceptionService.HandleException(dbexp, DefaultPolicy);
            }
            catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException licexp)
            {
                ExceptionService.HandleException(licexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);

            }

            // there is previliges for this tenant
            if (rolepriviliges.Keys.Count > 0)
            {
                try
                {
                    // Only DbException is caught around the delete; any other exception propagates
                    // to FieldPrivilegeDetails.
                    PrivilegeProxy.DeletePrivilegesForRole(this.TenantId, roleId, new string[] { Privilege });
                }
                catch (DbException dbexp)
                {
                    ExceptionService.HandleException(dbexp, DefaultPolicy);
                }
            }
        }

        /// <summary>
        /// To populate data scope.
        /// </summary>
        /// <param name="entityId"></param>
        /// 
        private void GetAllDataScopeForEntity(string entityId)
        {
            // Stays empty unless the lookup returns entries, so with no data scopes the list holds
            // only the "-All-" entry.
            Dictionary<string, DataScope> entityDataScope = new Dictionary<string, DataScope>();
            // Nothing here catches exceptions, so a failure in DataAccessProxy propagates to the
            // calling action.
            Dictionary<string, Dictionary<string, DataScope>> alldataScope = new Dictionary<string, Dictionary<string, DataScope>>();    //get all the dataScope based on Entity

            //Get the DatascopeId
            alldataScope = DataAccessProxy.GetAllDataScopeBasedonEntity(new string[] { entityId });

            // When any key is returned, the entry stored under entityId is used as the entity's
            // scopes.
            if (alldataScope.Keys.Count > 0)
            {
                entityDataScope = alldataScope[entityId];
            }

            //Populate the datascope
            List<DataScope> datascopelist = new List<DataScope>();
            foreach (DataScope scope in entityDataScope.Values)
            {
                datascopelist.Add(scope);
            }

            //  insert select 
            datascopelist.Insert(0, new DataScope { Id = "-1", Name = "-All-" });
            // Stored as a plain List<DataScope>; the "-1" id of the first entry is turned into a
            // null DataScopeId by FieldPrivilegeDetails when a grant is saved.
            ViewData["DataScope"] = datascopelist;
        }

        /// <summary>
        /// To populate MangeField.
        /// </summary>
        /// <param name="fieldId">FieldId</param>
        /// <param name="entityId">EntityId</param>
        /// <returns>ManageField</returns>
        public ActionResult ManageField(string fieldId, string entityId)
        {
            // Both ids are put in ViewData before any check so the view has them even when an
            // error is recorded.
            ViewData["EntityId"] = entityId;
            ViewData["fieldId"] = fieldId;
            EntityFieldMetaData entityFieldMetaData = null;
            try
            {
                // An empty entityId, or an entity this tenant cannot see, returns 404 before any
                // dropdown is filled.
                if (string.IsNullOrEmpty(entityId))
                {
                    return HttpNotFound("Invalid request!");
                }
                EntityMetaData entitymetaData = DataManagementProxy.GetEntityMetaData(entityId, this.TenantId);
                if (entitymetaData == null)
                {
                    return HttpNotFound("Invalid request!");
                }
                ViewData["EntityName"] = entitymetaData.EntityName;

                // Without a fieldId the screen is in add mode: entityFieldMetaData stays null and
                // the else branch builds an empty object.
                if (!string.IsNullOrEmpty(fieldId))
                {
                    // The module setting read under this fixed key picks the lookup: the value
                    // "LookUpParentSetting" uses GetOwnEntityFieldMetaData, any other value, null
                    // included, uses GetEntityFieldMetaData.
                    string lookupsetting = ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(this.TenantId, "047c28f6-aba3-e111-98c8-000000000000");
                    if (lookupsetting == "LookUpParentSetting")
                    {
                        //own tenantid
                        entityFieldMetaData = DataManagementProxy.GetOwnEntityFieldMetaData(entityId, this.TenantId, fieldId);
                    }
                    else
                    {
                        entityFieldMetaData = DataManagementProxy.GetEntityFieldMetaData(entityId, this.TenantId, fieldId);
                    }
                }

                // A fieldId that matches nothing also lands in the else branch, so the form opens
                // empty instead of failing.
                if (entityFieldMetaData != null)
                {
                    // Each dropdown is built with the field's stored value so the current type,
                    // pickup list and reference entity are preselected.
                    PopulateTypeList(entityFieldMetaData.TypeID);
                    PopulatePickUpList(entityFieldMetaData.PickupListId);
                    PopulateEntityDetails(entityFieldMetaData.ReferenceEntityId);
                }
                else
                {
                    entityFieldMetaData = new EntityFieldMetaData();
                    //create empty extended column details so that no null while binding
                    entityFieldMetaData.entityExtnColumnDetails = new EntityExtendedColumnDetails();
                    // Empty strings leave every dropdown at its placeholder for a new field.
                    PopulateTypeList(string.Empty);
                    PopulatePickUpList(string.Empty);
                    PopulateEntityDetails(string.Empty);
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                // ArgumentNullException derives from ArgumentException, so this clause has to stay
                // above the ArgumentException one; both give the same message here.
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_getting_field_metadata);
            }
            catch (UnauthorizedAccessException unauthorizedaccessexp)
            {
                ExceptionService.HandleException(unauthorizedaccessexp, DefaultPolicy);
                // Access failures use the "AccessError" key rather than "StatusMessage".
                ModelState.AddModelError("AccessError", DataResource.e_AccessDenied);
            }
            // Also reached after a caught exception; the model is then whatever was set before the
            // failure, possibly null, and the dropdown helpers may not have run.
            return View(entityFieldMetaData);
        }

        /// <summary>
        /// To manage field.
        /// </summary>
        /// <param name="formCollection">formCollection</param>
        /// <returns>ManageField</returns>
        /// 
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ManageField(FormCollection formCollection)
        {
            // The ids are read straight from the posted form, apart from the model binding below
            // that fills the field object from the same form.
            string entId = formCollection["EntityId"];
            string fielId = formCollection["FieldId"];
            ViewData["EntityId"] = entId;
            ViewData["fieldId"] = fielId;
            statusMessage = string.Empty;
            EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData();
            // TryUpdateModel copies matching form values onto the new object and records
            // conversion errors in ModelState without throwing; ValidateFields then adds the
            // required-field checks.
            TryUpdateModel(entityFieldMetaData);
            ValidateFields(entityFieldMetaData);

            try
            {
                if (string.IsNullOrEmpty(entId))
                {
                    // The 404 checks run after validation, so a missing entity wins over field
                    // errors.
                    return HttpNotFound("Invalid request!");
                }
                EntityMetaData entitymetaData = DataManagementProxy.GetEntityMetaData(entId, this.TenantId);
                if (entitymetaData == null)
                {
                    return HttpNotFound("Invalid request!");
                }
                ViewData["EntityName"] = entitymetaData.EntityName;
                // A non-empty Name must also pass Util.ValidateIdentifierWithSpace; an empty Name
                // was already flagged by ValidateFields and is not checked twice.
                if (!string.IsNullOrEmpty(entityFieldMetaData.Name) && !Util.ValidateIdentifierWithSpace(entityFieldMetaData.Name))
                {
                    ModelState.AddModelError("Name", DataResource.e_SpecialCharacter);
                }
                // The save runs only when binding, ValidateFields and the name check added no
                // errors.
                if (ModelState.IsValid)
                {
                    // TenantId is set from the controller, not the form, before the field is
                    // saved.
                    entityFieldMetaData.TenantId = this.TenantId;
                    // A false result keeps the user on the form with the e_saved message; true
                    // stores a success text in TempData and redirects to FieldList, which shows it
                    // as a SuccessMessage entry.
                    bool status = DataManagementProxy.SaveEntityFieldMetaData(entId, this.TenantId, entityFieldMetaData);
                    if (!status)
                    {
                        statusMessage = DataResource.e_saved;
                    }
                    else
                    {
                        TempData["Success"] = DataResource.s_saved_successfully;
                        return RedirectToAction("FieldList", new { entityId = entId });
                    }
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                // C# rejects a catch clause that follows one for its base type, so any of the
                // specific save exceptions below that derive from DataManagementException must
                // stay above it. Each maps to its own resource message in statusMessage.
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_NullParms;
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_NullParms;
            }
            catch (InvalidDataTypeConversionException idtconexp)
            {
                ExceptionService.HandleException(idtconexp, DefaultPolicy);
                statusMessage = DataResource.e_invalid_conversion;
            }
            catch (AlreadyAssignedException already)
            {
                ExceptionService.HandleException(already, DefaultPolicy);
                statusMessage = DataResource.e_already_assigned;
            }
            catch (MaximumLimitException maxlimit)
            {
                ExceptionService.HandleException(maxlimit, DefaultPolicy);
                statusMessage = DataResource.e_maximum_limit;
            }
            catch (FieldNameUniquenessException fnuexp)
            {
                ExceptionService.HandleException(fnuexp, DefaultPolicy);
                statusMessage = DataResource.e_fieldname_duplicate;
            }
            catch (InvalidFieldTypeException fieldtyeexp)
            {
                ExceptionService.HandleException(fieldtyeexp, DefaultPolicy);
                statusMessage = DataResource.e_invalide_datatype;
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                statusMessage = DataResource.e_datamanagement_saving_field_metadata;
            }
            catch (InvalidOperationException ex)
            {
                // This case sets no statusMessage; it runs ValidateFields again so the field-level
                // errors are present for the re-rendered form.
                ExceptionService.HandleException(ex, DefaultPolicy);
                ValidateFields(entityFieldMetaData);
            }
            // statusMessage is filled only by a false save result or a catch block, so a plain
            // validation failure re-renders the form with field errors and no StatusMessage entry.
            if (!string.IsNullOrEmpty(statusMessage))
            {
                ModelState.AddModelError("StatusMessage", statusMessage);
            }
            // Dropdowns are rebuilt from the posted values so the user's choices stay selected;
            // this runs on every path that did not redirect or return 404.
            PopulateTypeList(entityFieldMetaData.TypeID);
            PopulatePickUpList(entityFieldMetaData.PickupListId);
            PopulateEntityDetails(entityFieldMetaData.ReferenceEntityId);
            return View(entityFieldMetaData);
        }

        /// <summary>
        /// To display of the entity.
        /// </summary>
        /// <returns>EntityList</returns>
        public ActionResult EntityList()
        {
            // Shows errors that DeleteVirtualEntity passed through TempData before redirecting
            // here; the three keys are checked one by one and each non-empty one becomes a
            // StatusMessage error.
            if (TempData["argumentNullException"] != null && !string.IsNullOrEmpty(TempData["argumentNullException"].ToString()))
            {
                ModelState.AddModelError("StatusMessage", TempData["argumentNullException"].ToString());
            }
            if (TempData["argumentException"] != null && !string.IsNullOrEmpty(TempData["argumentException"].ToString()))
            {
                ModelState.AddModelError("StatusMessage", TempData["argumentException"].ToString());
            }
            if (TempData["virtualEntityException"] != null && !string.IsNullOrEmpty(TempData["virtualEntityException"].ToString()))
            {
                ModelState.AddModelError("StatusMessage", TempData["virtualEntityException"].ToString());
            }
            try
            {
                // The same fixed-key module setting used by ManageField and FieldList is handed to
                // the view as Source.
                string Source = ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(this.TenantId, "047c28f6-aba3-e111-98c8-000000000000");
                int count = 0;
                ViewData["Source"] = Source;
                ViewData["TenantId"] = this.TenantId;
                // Starts as "true" and is changed only by the extended-field count check below; if
                // an exception is caught first, "true" remains.
                ViewData["HasExtendedFields"] = "true";
                Dictionary<string, EntityMetaData> dic_EntityMetaData = DataManagementProxy.GetAllEntityMetaData();
                if (dic_EntityMetaData != null && dic_EntityMetaData.Count > 0)
                {
                    ViewData["EntityMetaData"] = dic_EntityMetaData.Values.ToList();
                    // One array of entity identifiers feeds two checks, one for validation rules
                    // and one for preprocessor rules, whose results reach the view through
                    // ViewBag.
                    var entityIds = dic_EntityMetaData.Values.Select(x => x.EntityIdentifier).ToArray();
                    ViewBag.EntityValidationRules = NorbeVex.Rules.ServiceProxies.RuleSetMetadataProxy.
                        CheckEntityHasRule(entityIds, EntityRuleType.Validation);
                    ViewBag.EntityPreprocessRules = NorbeVex.Rules.ServiceProxies.RuleSetMetadataProxy.
                        CheckEntityHasRule(entityIds, EntityRuleType.Preprocessor);
                }
                // The result maps keys to extended-field counts for this tenant; count becomes the
                // number of entries with a value above zero.
                Dictionary<string, int> extendedFieldCounts = DataManagementProxy.GetExtendedFieldsByTenantId(this.TenantId);
                if (extendedFieldCounts != null && extendedFieldCounts.Count() > 0)
                {
                    foreach (KeyValuePair<string, int> d in extendedFieldCounts)
                    {
                        if (d.Value > 0)
                        {
                            count++;
                        }
                    }
                    // "true" only when the entries with fields number at least the entities
                    // listed: e.g. 5 entities with 3 positive counts gives "false", 5 with 5 gives
                    // "true". A null or empty result also gives "false".
                    if (count == 0 || count < dic_EntityMetaData.Count())
                    {
                        ViewData["HasExtendedFields"] = "false";
                    }
                    else
                    {
                        ViewData["HasExtendedFields"] = "true";
                    }
                }
                else
                {
                    ViewData["HasExtendedFields"] = "false";
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_getting_extendedfieldlist);
            }
            // The view reads everything from ViewData and ViewBag, so no model is passed.
            return View();
        }

        /// <summary>
        /// Add the display columnname details
        /// </summary>
        /// <param name="formCollection">formCollection</param>
        /// <returns>Json</returns>
        /// 
        public JsonResult AddDisplayColumnName(FormCollection formCollection)
        {
            string errorMessage = string.Empty;
            // An entityId key that is present but empty is rejected; a key that is absent (null)
            // passes this check and reaches the update call.
            if (formCollection["entityId"] != null && string.IsNullOrEmpty(formCollection["entityId"]))
            {
                return Json(new { Error = DataResource.e_NullEntity });
            }
            // A DisplayColumnName of "-1", the FieldList placeholder, gets the select-one error
            // and a present-but-empty value gets the required error; an absent key goes on to the
            // update.
            if ((formCollection["DisplayColumnName"] != null && string.IsNullOrEmpty(formCollection["DisplayColumnName"]))
                || formCollection["DisplayColumnName"] == "-1")
            {
                if (formCollection["DisplayColumnName"] == "-1")
                {
                    return Json(new { Error = DataResource.e_SelectDisplayColumnName });
                }
                else
                    return Json(new { Error = DataResource.e_NullDisplayColumnName });
            }
            else
            {
                try
                {
                    //columnName for columnNametagId from DisplayColumnName dropdown.  
                    if (DataManagementProxy.UpdateDisplayColumName(formCollection["entityId"], formCollection["DisplayColumnName"], this.TenantId))
                    {
                        // A true result returns the saved text under Success; a false result is
                        // also returned under Success, with the failure text.
                        return Json(new { Success = DataResource.s_DisplayName_Saved_Successfully });
                    }
                    else
                    {
                        return Json(new { Success = DataResource.e_DisplayName_Saved_failure });
                    }
                }
                catch (ArgumentNullException argnullexp)
                {
                    ExceptionService.HandleException(argnullexp, DefaultPolicy);
                    errorMessage = argnullexp.Message;
                }
                catch (ArgumentException argexp)
                {
                    ExceptionService.HandleException(argexp, DefaultPolicy);
                    errorMessage = argexp.Message;
                }
                catch (DataManagementException dmexp)
                {
                    ExceptionService.HandleException(dmexp, DefaultPolicy);
                    errorMessage = dmexp.Message;
                }

            }
            // Reached only after a caught exception, and returns that exception's own message
            // under Error.
            return Json(new { Error = errorMessage });
        }

        /// <summary>
        /// To diplay field list
        /// </summary>
        /// <param name="entityId">EntityId</param>
        /// <returns>FieldList</returns>
        /// 
        public ActionResult FieldList(string entityId)
        {
            try
            {
                // Same guard as ManageField: an empty id or an entity unknown to this tenant gives
                // 404.
                if (string.IsNullOrEmpty(entityId))
                {
                    return HttpNotFound("Invalid request!");
                }
                EntityMetaData entitymetaData = DataManagementProxy.GetEntityMetaData(entityId, this.TenantId);
                if (entitymetaData == null)
                {
                    return HttpNotFound("Invalid request!");
                }
                ViewData["EntityName"] = entitymetaData.EntityName;
                // Kept in TempData, not ViewData, and becomes true only when the entity has a
                // TenantId and at least one extended field is returned.
                TempData["CanUseDisplayColumnName"] = false;
                List<SelectListItem> items = new List<SelectListItem>();
                // The "-1" placeholder heads the display-column dropdown; AddDisplayColumnName
                // rejects that value.
                items.Add(new SelectListItem { Value = "-1", Text = "- Select -" });
                // Shows the success text left by ManageField, DeleteEntityField or
                // CopyParentExtendedFields before their redirect, as a SuccessMessage entry in
                // ModelState.
                if (TempData["Success"] != null && !string.IsNullOrEmpty(TempData["Success"].ToString()))
                {
                    ModelState.AddModelError("SuccessMessage", TempData["Success"].ToString());
                }
                string lookupsetting = ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(this.TenantId, "047c28f6-aba3-e111-98c8-000000000000");
                ViewData["Source"] = lookupsetting;
                ViewData["TenantId"] = this.TenantId;
                // The product admin tenant, compared case-insensitively, always gets
                // CheckExtendedFields "true"; other tenants get it only when they have extended
                // fields for this entity.
                if (this.TenantId.ToUpperInvariant() == ProductAdminConstants.ProductAdminTenantId.ToUpperInvariant())
                {
                    ViewData["CheckExtendedFields"] = "true";
                }
                else
                {
                    if (DataManagementProxy.CheckExtendedFieldsByTenantIdAndEntity(this.TenantId, entityId))
                    {
                        ViewData["CheckExtendedFields"] = "true";
                    }
                    else
                    {
                        ViewData["CheckExtendedFields"] = "false";
                    }
                }
                // With the "LookUpParentSetting" value, the tenant's own fields are also listed
                // separately in OwnEntityFieldMetaData, besides the list from GetExtendedFields.
                if (lookupsetting == "LookUpParentSetting")
                {
                    Dictionary<string, EntityFieldMetaData> dic_ownEntityFieldMetaData = DataManagementProxy.GetOwnExtendedFields(entityId, this.TenantId);
                    if (dic_ownEntityFieldMetaData != null && dic_ownEntityFieldMetaData.Count > 0)
                    {
                        ViewData["OwnEntityFieldMetaData"] = dic_ownEntityFieldMetaData.Values.ToList();
                    }
                }
                Dictionary<string, EntityFieldMetaData> dic_EntityFieldMetaData = DataManagementProxy.GetExtendedFields(entityId, this.TenantId);

                if (dic_EntityFieldMetaData != null && dic_EntityFieldMetaData.Count > 0)
                {
                    ViewData["DicEntityFieldMetaData"] = dic_EntityFieldMetaData.Values.ToList();
                    if (entitymetaData != null)
                    {
                        if (!string.IsNullOrEmpty(entitymetaData.TenantId))
                        {
                            TempData["CanUseDisplayColumnName"] = true;
                        }
                        // Without a stored display column every field is listed unselected;
                        // otherwise the field whose extended column name equals DisplayColumnName
                        // is preselected. Item values are field identifiers while the match
                        // compares column names.
                        if (string.IsNullOrEmpty(entitymetaData.DisplayColumnName))
                        {

                            foreach (KeyValuePair<string, EntityFieldMetaData> item in dic_EntityFieldMetaData)
                            {
                                items.Add(new SelectListItem() { Text = item.Value.Name, Value = item.Value.EntityFieldIdentifier });
                            }
                        }
                        else
                        {
                            foreach (KeyValuePair<string, EntityFieldMetaData> item in dic_EntityFieldMetaData)
                            {
                                if (item.Value.entityExtnColumnDetails.ColumnName != null && item.Value.entityExtnColumnDetails.ColumnName.Equals(entitymetaData.DisplayColumnName))
                                {
                                    items.Add(new SelectListItem() { Text = item.Value.Name, Value = item.Value.EntityFieldIdentifier, Selected = true });
                                }
                                else
                                {
                                    items.Add(new SelectListItem() { Text = item.Value.Name, Value = item.Value.EntityFieldIdentifier });
                                }
                            }
                        }

                    }
                }
                // Set even when no extended fields exist, leaving just the "-1" placeholder.
                ViewData["FieldMetaData"] = items;
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_getting_fieldlist);
            }
            return View();
        }

        /// <summary>
        /// To diplay base field list
        /// </summary>
        /// <param name="entityId">EntityId</param>
        /// <returns>BaseFieldList</returns>
        /// 
        public ActionResult BaseFieldList(string entityId)
        {
            // Starts empty so that ViewData is left unset when the lookup fails.
            Dictionary<string, EntityFieldMetaData> dic_EntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();
            try
            {
                // entityId is not checked for empty here; it goes straight to GetEntityMetaData,
                // and a null result gives 404.
                EntityMetaData entitymetaData = DataManagementProxy.GetEntityMetaData(entityId, this.TenantId);
                if (entitymetaData == null)
                {
                    return HttpNotFound("Invalid request!");
                }
                ViewData["EntityName"] = entitymetaData.EntityName;
                // Base fields are fetched by entity only, without the tenant; the list goes under
                // the same ViewData key FieldList uses.
                dic_EntityFieldMetaData = DataManagementProxy.GetBaseFields(entityId);

                if (dic_EntityFieldMetaData != null && dic_EntityFieldMetaData.Count > 0)
                {
                    ViewData["DicEntityFieldMetaData"] = dic_EntityFieldMetaData.Values.ToList();
                }

            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_ParameterEmptyOrNull);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_getting_basefield);
            }
            return View();
        }


        /// <summary>
        /// This function is used to add a new virtual entity
        /// </summary>
        /// <returns>Add Virtual Entity Screen</returns>
        public ActionResult AddVirtualEntity()
        {
            // Turns a missing EntityName or FeatureList into an empty string; FillFeatures then
            // reads FeatureList as the selected code and replaces it with the dropdown items.
            if (ViewData["EntityName"] == null || string.IsNullOrEmpty(ViewData["EntityName"].ToString())) { ViewData["EntityName"] = string.Empty; }
            if (ViewData["FeatureList"] == null || string.IsNullOrEmpty(ViewData["FeatureList"].ToString()))
            {
                ViewData["FeatureList"] = string.Empty;
            }
            try
            {
                // Features come from the tenant's license; if the license call fails, FeatureList
                // stays an empty string and a model error is added.
                TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(this.TenantId);
                FillFeatures(tenantLicense);
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);

            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);

            }
            catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException liexp)
            {
                ExceptionService.HandleException(liexp, DefaultPolicy);
                ModelState.AddModelError("Error", liexp.Message);
            }

            return View();
        }

        /// <summary>
        /// This method is used to save virtual entity
        /// </summary>
        /// <param name="formCollection">FormCollection Conatins Entity</param>
        /// <returns>Entity List screen on successful save and add virtual entity screen on error</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AddVirtualEntity(FormCollection formCollection)
        {
            // Each input check adds a model error without returning, so all problems are reported
            // together and the feature list is still rebuilt.
            if (formCollection.Count > 0 && formCollection != null)
            {
                if (string.IsNullOrEmpty(formCollection["EntityName"]))
                {
                    ModelState.AddModelError("Error", DataResource.e_entityName_required);
                }
                else
                {
                    // EntityName is echoed into ViewData so the form keeps it on error; it must
                    // also pass Util.ValidateIdentifier.
                    ViewData["EntityName"] = formCollection["EntityName"].ToString();
                    if (!Util.ValidateIdentifier(formCollection["EntityName"].ToString()))
                    {
                        ModelState.AddModelError("Error", DataResource.e_SpecialCharacterEntity);

                    }
                }
                // "-1" is the placeholder added by FillFeatures; a real code is stored in ViewData
                // so FillFeatures marks it selected when rebuilding the list.
                if (string.IsNullOrEmpty(formCollection["Features"]))
                {
                    ModelState.AddModelError("Error", DataResource.e_FeatureName);
                }
                else if (formCollection["Features"] == "-1")
                {
                    ModelState.AddModelError("Error", DataResource.e_SelectFeature);
                }
                else
                {
                    ViewData["FeatureList"] = formCollection["Features"].ToString();
                }
                try
                {
                    TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(this.TenantId);
                    // Runs before the validity check so the dropdown exists whether or not the
                    // save happens, and reads the selection stored just above.
                    FillFeatures(tenantLicense);
                    if (ModelState.IsValid)
                    {
                        //create virtual entity
                        EntityMetaData _entity = new EntityMetaData();
                        // The entered name becomes the EntityIdentifier; the rule set codes built
                        // by AddBusinessRulesToVirtualEntity, and later by
                        // DeleteBusinessRuleForVirtualEntity, come from this identifier.
                        _entity.EntityIdentifier = formCollection["EntityName"].ToString();
                        _entity.TenantId = this.TenantId;
                        // Entity creation and both rule set creations run in one ReadCommitted
                        // ambient transaction; if anything throws before Complete, disposing the
                        // scope rolls back the work that enlisted in it.
                        TransactionScope _scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
                        using (_scope)
                        {
                            VirtualEntityProxy.CreateVirtualEntity(_entity, formCollection["Features"]);
                            AddBusinessRulesToVirtualEntity(_entity.EntityIdentifier, this.TenantId, NorbeVex.Library.UserIdentity.UserId);
                            _scope.Complete();
                        }

                        // The success text is formatted with the entity name and carried to
                        // EntityList through TempData.
                        TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.s_Entity_Saved_Successfully, formCollection["EntityName"].ToString());
                        return RedirectToAction("EntityList");
                    }

                }
                catch (BusinessRuleException bsruleexp)
                {
                    // A business rule failure from the rule set service reaches this catch after
                    // the transaction scope has been disposed without Complete.
                    ExceptionService.HandleException(bsruleexp, DefaultPolicy);
                    ModelState.AddModelError("Error", bsruleexp.Message);
                }
                catch (ArgumentNullException argnullexp)
                {
                    ExceptionService.HandleException(argnullexp, DefaultPolicy);
                    ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);

                }
                catch (ArgumentException argexp)
                {
                    ExceptionService.HandleException(argexp, DefaultPolicy);
                    ModelState.AddModelError("Error", DataResource.e_ParameterEmptyOrNull);

                }
                catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException liexp)
                {
                    ExceptionService.HandleException(liexp, DefaultPolicy);
                    ModelState.AddModelError("Error", liexp.Message);
                }
                catch (NorbeVex.ServiceContracts.VirtualEntityManagement.VirtualEntityException veexp)
                {
                    ExceptionService.HandleException(veexp, DefaultPolicy);
                    ModelState.AddModelError("Error", veexp.Message);
                }
            }
            // Returned on validation failure, after a caught exception, and when the form is
            // empty; ModelState holds any messages.
            return View();
        }

        /// <summary>
        /// To add rule to virtual entity
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="tenantId"></param>
        /// <param name="userId"></param>
        private void AddBusinessRulesToVirtualEntity(string entityIdentifier, string tenantId, string userId)
        {
            // Codes and names come from RuleSetMetadataHelper using the entity identifier;
            // DeleteBusinessRuleForVirtualEntity derives the same codes, so both must keep calling
            // the same helpers.
            string validationRulecode = RuleSetMetadataHelper.GetValidationRuleCode(entityIdentifier);
            string validationRuleName = RuleSetMetadataHelper.GetValidationRuleName(entityIdentifier);

            string preprocessRuleCode = RuleSetMetadataHelper.GetPreProcessorRuleCode(entityIdentifier);
            string preprocessRuleName = RuleSetMetadataHelper.GetPreProcessorRuleName(entityIdentifier);

            // The validation rule set leaves Status unset, while the preprocessor one below sets
            // Status to true.
            RuleSetMetadata ruleSetMetadata = new RuleSetMetadata();
            ruleSetMetadata.Code = validationRulecode;
            ruleSetMetadata.TenantId = tenantId;
            ruleSetMetadata.Name = validationRuleName;
            ruleSetMetadata.CreatedBy = userId;
            ruleSetMetadata.ScreenType = ScreenType.Validation;
            ruleSetMetadata.Category = "VirtualEntity Validation Rule";

            // The rule set service is resolved through ServiceLocator rather than a static proxy,
            // and the same instance serves all four calls.
            IRuleSetMetadataService svc = (IRuleSetMetadataService)NorbeVex.Library.ServiceLocator.
                GetServiceImplementation(typeof(IRuleSetMetadataService));
            string retCode = svc.CreateRuleSetMetadata(ruleSetMetadata);

            ruleSetMetadata = new RuleSetMetadata();
            ruleSetMetadata.Code = preprocessRuleCode;
            ruleSetMetadata.TenantId = tenantId;
            ruleSetMetadata.Name = preprocessRuleName;
            ruleSetMetadata.CreatedBy = userId;
            ruleSetMetadata.Status = true;
            ruleSetMetadata.ScreenType = ScreenType.PreProcessor;
            ruleSetMetadata.Category = "VirtualEntity Preprocessor Rule";
            string retCode2 = svc.CreateRuleSetMetadata(ruleSetMetadata);

            // Each rule set gets one XML rule activity with an empty "<root></root>" output
            // document.
            RuleActivityDefinition ruleactivitydefinition = new RuleActivityDefinition();
            // Added after both rule sets are created and linked to them by RulesetCode; any
            // exception here propagates to AddVirtualEntity, whose transaction scope then never
            // completes.
            ruleactivitydefinition.ActivityType = ActivityType.XMLRuleActivity;
            ruleactivitydefinition.RulesetCode = validationRulecode;
            ruleactivitydefinition.ServiceOutputXML = "<root></root>";
            ruleactivitydefinition.TenantId = tenantId;
            ruleactivitydefinition.CreatedBy = userId;
            svc.AddRuleActivity(ruleactivitydefinition);

            ruleactivitydefinition = new RuleActivityDefinition();
            ruleactivitydefinition.ActivityType = ActivityType.XMLRuleActivity;
            ruleactivitydefinition.RulesetCode = preprocessRuleCode;
            ruleactivitydefinition.ServiceOutputXML = "<root></root>";
            ruleactivitydefinition.TenantId = tenantId;
            ruleactivitydefinition.CreatedBy = userId;
            svc.AddRuleActivity(ruleactivitydefinition);
        }

        /// <summary>
        /// This function deletes a virtual entity based on entity Id
        /// </summary>
        /// <param name="entityId"> Entity Identifier to be deleted</param>
        /// <param name="entityName">Entity Name shown in the success message</param>
        /// <returns>Entity List Screen</returns>
        public ActionResult DeleteVirtualEntity(string entityId, string entityName)
        {
            // An empty entityId records a message for EntityList but does not return; the delete
            // below is still attempted.
            if (string.IsNullOrEmpty(entityId))
                TempData["argumentNullException"] = DataResource.e_entityName_required;

            try
            {
                // The entity delete and the rule set deletes share one ReadCommitted transaction,
                // so Complete is reached only when all three calls succeed.
                TransactionScope _scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
                using (_scope)
                {
                    VirtualEntityProxy.DeleteVirtualEntity(entityId, this.TenantId);
                    DeleteBusinessRuleForVirtualEntity(entityId, this.TenantId);
                    _scope.Complete();
                }

                // entityName is used only in this success text.
                TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.s_Entity_Deleted_Successfully, entityName);
            }
            catch (BusinessRuleException bsruleexp)
            {
                ExceptionService.HandleException(bsruleexp, DefaultPolicy);
                TempData["virtualEntityException"] = bsruleexp.Message;
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                TempData["argumentNullException"] = DataResource.e_ParameterEmptyOrNull;

            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                TempData["argumentException"] = DataResource.e_ParameterEmptyOrNull;

            }
            catch (NorbeVex.ServiceContracts.VirtualEntityManagement.VirtualEntityException veexp)
            {
                ExceptionService.HandleException(veexp, DefaultPolicy);
                TempData["virtualEntityException"] = veexp.Message;
            }
            // Every outcome redirects to EntityList, which shows the TempData error keys set in
            // the catch blocks.
            return RedirectToAction("EntityList");
        }

        /// <summary>
        /// Removes the two rule sets AddBusinessRulesToVirtualEntity created, recomputing their
        /// codes from the entity id; it runs inside DeleteVirtualEntity's transaction and has no
        /// catch of its own.
        /// </summary>
        private void DeleteBusinessRuleForVirtualEntity(string entityId, string tenantId)
        {
            string validationRulecode = RuleSetMetadataHelper.GetValidationRuleCode(entityId);
            string preprocessRuleCode = RuleSetMetadataHelper.GetPreProcessorRuleCode(entityId);

            IRuleSetMetadataService svc = (IRuleSetMetadataService)NorbeVex.Library.ServiceLocator.
                GetServiceImplementation(typeof(IRuleSetMetadataService));
            svc.DeleteRuleSetMetadata(validationRulecode, tenantId);
            svc.DeleteRuleSetMetadata(preprocessRuleCode, tenantId);
        }

        /// <summary>
        /// To deleteEntityField
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="entityId"></param>
        /// <param name="name"></param>
        public ActionResult DeleteEntityField(string fieldId, string entityId, string name)
        {
            try
            {
                // True redirects to FieldList with a success text; false or a caught exception
                // falls through and renders FieldList within this request.
                bool Status = DataManagementProxy.DeleteEntityFieldMetaData(entityId, this.TenantId, fieldId);
                if (Status)
                {
                    TempData["Success"] = DataResource.s_deleted_successfully;
                    return RedirectToAction("FieldList", new { entityId = entityId });
                }
                else
                {
                    ModelState.AddModelError("Error",DataResource.e_deleted);
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_deleted;
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_deleted;
            }
            catch (ForeignKeyException fkexp)
            {
                // The same base-type ordering rule applies here: a specific exception derived from
                // DataManagementException must be caught above it.
                ExceptionService.HandleException(fkexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_foreignkey_exception);
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_deleting_field_metadata);
            }
            catch (DataException dtexp)
            {
                ExceptionService.HandleException(dtexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_deleteExtendedField);
            }
            catch (FieldMetaException fmexp)
            {
                ExceptionService.HandleException(fmexp, DefaultPolicy);
                ModelState.AddModelError("StatusMessage", DataResource.e_DisplayColumnName);
            }
            // FieldList is called as a plain method only to fill ViewData and ModelState, and its
            // result, a 404 included, is discarded; the FieldList view is rendered directly so the
            // errors added above stay visible.
            FieldList(entityId);
            return View("FieldList");
        }
        /// <summary>
        /// To copyAllParentExtendedFields
        /// </summary>
        public ActionResult CopyAllParentExtendedFields()
        {
            try
            {
                // The proxy returns how many fields were copied: 0 shows the no-parent-fields
                // text, any other count is passed as the first format argument of the success
                // text, e.g. 4 fills it with 4.
                int copystatus = DataManagementProxy.CopyAllParentExtendedFields(this.TenantId);
                if (copystatus == 0)
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.e_noParentFields);
                }
                else
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.s_copyAllExtendedField, copystatus);
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                // Service failures are stored in TempData["Error"] for the page shown after the
                // redirect.
                TempData["Error"] = dmexp.Message;
            }
            catch (FieldNameUniquenessException fnuexp)
            {
                ExceptionService.HandleException(fnuexp, DefaultPolicy);
                TempData["Error"] = fnuexp.Message;
            }
            // Every outcome redirects to EntityList.
            return RedirectToAction("EntityList");
        }

        /// <summary>
        /// To copy the virtual entity
        /// </summary>
        /// <returns>EntityList</returns>
        public ActionResult CopyVirtualEntity()
        {
            try
            {
                // Works like CopyAllParentExtendedFields but copies virtual entities, reusing the
                // same resource texts and count-based branching.
                int copystatus = VirtualEntityProxy.CopyVirtualEntity(this.TenantId);
                if (copystatus == 0)
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.e_noParentFields);
                }
                else
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.s_copyAllExtendedField, copystatus);
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                TempData["Error"] = dmexp.Message;
            }
            catch (FieldNameUniquenessException fnuexp)
            {
                ExceptionService.HandleException(fnuexp, DefaultPolicy);
                TempData["Error"] = fnuexp.Message;
            }
            catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException liexp)
            {
                ExceptionService.HandleException(liexp, DefaultPolicy);
                // License and virtual entity failures are written to ModelState, while the other
                // failures use TempData or statusMessage.
                ModelState.AddModelError("Error", liexp.Message);
            }
            catch (NorbeVex.ServiceContracts.VirtualEntityManagement.VirtualEntityException veexp)
            {
                ExceptionService.HandleException(veexp, DefaultPolicy);
                ModelState.AddModelError("Error", veexp.Message);
            }
            return RedirectToAction("EntityList");
        }
        /// <summary>
        /// To copyParentExtendedFields
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public ActionResult CopyParentExtendedFields(string entityId)
        {
            try
            {
                // Copies only for the given entity; the count-based choice of message matches the
                // other copy actions but uses s_copyExtendedField.
                int copystatus = DataManagementProxy.CopyParentExtendedFields(entityId, this.TenantId);
                if (copystatus == 0)
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.e_noParentFields);
                }
                else
                {
                    TempData["Success"] = string.Format(CultureInfo.InvariantCulture, DataResource.s_copyExtendedField, copystatus);
                }
            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_copying_field_metadata;
            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                TempData["Error"] = dmexp.Message;
            }
            catch (FieldNameUniquenessException fnuexp)
            {
                ExceptionService.HandleException(fnuexp, DefaultPolicy);
                TempData["Error"] = fnuexp.Message;
            }
            // Returns to the same entity's field list, where FieldList shows the TempData success
            // text.
            return RedirectToAction("FieldList", new { entityId = entityId });
        }

        /// <summary>
        /// To fieldPrivilege.
        /// </summary>
        /// <param name="roleId">RoleId</param>
        /// <param name="moduleid">Moduleid</param>
        /// <param name="entityId">EntityId</param>
        /// <returns>FieldPrivilage</returns>
        public ActionResult FieldPrivilege(string roleId, string moduleid, string entityId)
        {
            // Fills ViewData through privileges; an empty moduleid is taken from the posted
            // hfmoduleId field instead.
            privileges(roleId, moduleid, entityId);
            return View();
        }

        /// <summary>
        /// To click and assign Role.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public object FieldPrivilegeDetails()
        {
            // Stays empty when no role is posted, which is what SelectedRole then shows.
            string RoleName = string.Empty;
            statusMessage = string.Empty;
            // The entity comes from the hidden form field hfEntityid rather than a route value.
            string entityId = Request.Form["hfEntityid"].ToString();
            Dictionary<string, EntityFieldMetaData> dic_EntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();
            try
            {
                // DicEntityFieldMetaData must be set here because UpdatePrivilege and the loop
                // below both read it.
                dic_EntityFieldMetaData = DataManagementProxy.GetFields(entityId, TenantId);

                if (dic_EntityFieldMetaData != null && dic_EntityFieldMetaData.Count > 0)
                {
                    ViewData["DicEntityFieldMetaData"] = dic_EntityFieldMetaData.Values.ToList();
                }

            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_ParameterEmptyOrNull;

            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_ParameterEmptyOrNull;

            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                statusMessage = DataResource.e_datamanagement_getting_fieldlist;
            }
            // Any field lookup failure is reported with the entity-list resource text rather than
            // the statusMessage set in the catch.
            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", DataResource.e_datamanagement_getting_entitylist);

            //To clicking Assign button From FieldPrivilage
            if (!string.IsNullOrEmpty(Request.Form["RoleName"]))
            {
                // The posted RoleName value is used as the RoleId of each grant and delete.
                RoleName = Request.Form["RoleName"].ToString();

                List<RolePrivilege> lstRolePrivileges = new List<RolePrivilege>();

                // add necessary privilege  
                UpdatePrivilege(entityId);
                // Reset for every field, so after the loop it reflects only the last field: 1 if
                // either of its privileges was removed.
                int updategridstatus = 0;

                // For each field, a view or edit grant is queued when its data-scope value is
                // present and its checkbox is not "false"; otherwise any existing grant of that
                // privilege to the role is deleted at once.
                foreach (EntityFieldMetaData metaData in (List<EntityFieldMetaData>)ViewData["DicEntityFieldMetaData"])
                {
                    // e.g. field id F1 gives privilege ids ViewField_F1 and EditField_F1, which
                    // are also the form keys holding the chosen data scope.
                    string viewPrivilage = ViewFieldPrefix + metaData.EntityFieldIdentifier.ToString();
                    string editPrivilage = EditFieldPrefix + metaData.EntityFieldIdentifier.ToString();
                    updategridstatus = 0;

                    // Two form keys are read per privilege: ViewCheckbox plus the field id decides
                    // whether to grant, and ViewField_ plus the field id supplies the data scope.
                    if (!string.IsNullOrEmpty(Request.Form[viewPrivilage]) && Request.Form["ViewCheckbox" + metaData.EntityFieldIdentifier].ToString() != "false")
                    {
                        // Save the view previlage for field
                        RolePrivilege rolePrivilege = new RolePrivilege() { RoleId = RoleName, TenantId = this.TenantId };
                        // "-1" is the "-All-" entry from GetAllDataScopeForEntity and is stored as
                        // a null DataScopeId.
                        string strDatascope = Request.Form[viewPrivilage].ToString();
                        if (strDatascope == "-1")
                        {
                            strDatascope = null;
                        }
                        rolePrivilege.PrivilegeId = viewPrivilage;
                        rolePrivilege.DataScopeId = strDatascope;
                        lstRolePrivileges.Add(rolePrivilege);
                    }
                    else
                    {
                        updategridstatus = 1;
                        DeleteFieldPrivilege(RoleName, viewPrivilage);
                    }

                    // Same rule as the view privilege, using the EditCheckbox and EditField_ keys.
                    if (!string.IsNullOrEmpty(Request.Form[editPrivilage]) && Request.Form["EditCheckbox" + metaData.EntityFieldIdentifier].ToString() != "false")
                    {
                        // Save the edit privilege for field
                        RolePrivilege rolePrivilege = new RolePrivilege() { RoleId = RoleName, TenantId = this.TenantId };
                        string strDatascope = Request.Form[editPrivilage].ToString();
                        if (strDatascope == "-1")
                        {
                            strDatascope = null;
                        }
                        rolePrivilege.PrivilegeId = editPrivilage;
                        rolePrivilege.DataScopeId = strDatascope;
                        lstRolePrivileges.Add(rolePrivilege);
                    }
                    else
                    {
                        updategridstatus = 1;
                        DeleteFieldPrivilege(RoleName, editPrivilage);
                    }
                }

                // All grants are saved in one call; deletions already ran inside the loop, so a
                // failed save leaves them in place.
                if (lstRolePrivileges.Count > 0)
                {
                    // save privileges
                    try
                    {
                        PrivilegeProxy.SavePrivilegesToRole(this.TenantId, lstRolePrivileges);
                        ModelState.AddModelError("success", DataResource.s_datasaved);
                    }
                    catch (DbException dbexp)
                    {
                        ExceptionService.HandleException(dbexp, DefaultPolicy);
                        ModelState.AddModelError("Error", DataResource.e_Addprivilige);
                    }

                    catch (ArgumentException argexp)
                    {
                        ExceptionService.HandleException(argexp, DefaultPolicy);
                        ModelState.AddModelError("Error", DataResource.e_Addprivilige);
                    }
                    catch (PrivilegeException priexp)
                    {
                        ExceptionService.HandleException(priexp, DefaultPolicy);
                        ModelState.AddModelError("Error", DataResource.e_PriviligeExist);
                    }
                }
                else if (updategridstatus == 1)
                {
                    // When nothing was granted, the update text appears only if the last field had
                    // a deletion.
                    ModelState.AddModelError("success", DataResource.s_Update);
                }
                // The role's privileges are read back after the changes so the partial view shows
                // what is now stored.
                string[] roles = new string[] { RoleName };
                Dictionary<string, RolePrivilege> assignedprivilege = new Dictionary<string, RolePrivilege>();
                try
                {
                    assignedprivilege = PrivilegeProxy.GetPrivilegesForRoles(this.TenantId, roles);
                }
                catch (DbException dbexp)
                {
                    ExceptionService.HandleException(dbexp, DefaultPolicy);
                }
                catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException licexp)
                {
                    ExceptionService.HandleException(licexp, DefaultPolicy);
                }
                catch (ArgumentException argexp)
                {
                    ExceptionService.HandleException(argexp, DefaultPolicy);
                }
                ViewData["RolePrivilege"] = assignedprivilege;
            }
            else
            {
                // Without a role, both errors are added and no privileges change, but the dropdown
                // data below is still built.
                ModelState.AddModelError("valRoleName", AccountResource.Mandatory);
                ModelState.AddModelError("Error", DataResource.e_SelectRole);
            }

            // Rebuilds the data-scope list the partial view needs on every post.
            GetAllDataScopeForEntity(entityId);


            // Get the role detiails for users Selection
            List<Role> rolelst = new List<Role>();
            try
            {
                // Tenant roles come first, then global roles are appended, then the placeholder
                // goes to index 0.
                rolelst = RoleProxy.GetTenantRoleDetails(this.TenantId) ?? new List<Role>();
            }
            catch (DbException dbexp)
            {
                ExceptionService.HandleException(dbexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
            }
            List<Role> rolelstglb = new List<Role>();
            try
            {
                rolelstglb = RoleProxy.GetGlobalRoleDetails();
            }
            catch (DbException dbexp)
            {
                ExceptionService.HandleException(dbexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
            }
            foreach (Role role in rolelstglb)
            {
                rolelst.Add(role);
            }

            rolelst.Insert(0, new Role { RoleId = "", RoleName = "- Select User Role -" });
            ViewData["Roles"] = rolelst;
            ViewData["SelectedRole"] = RoleName;
            ViewData["strEntityid"] = entityId;
            // moduleId is read from the posted hfmoduleId field to keep the module across posts.
            ViewData["moduleId"] = Request.Form["hfmoduleId"].ToString();
            // The partial view is addressed by full path because it lives under the DataScopeRoles
            // views.
            return View("~/Views/DataScopeRoles/PartialFieldPrivilege.ascx");
        }
        /// <summary>
        /// To get all previleges.
        /// </summary>
        /// <returns>List</returns>
        private static List<string> GetAllPrivilege()
        {
            // Collects the privilege ids already stored, keeping each id once in first-seen order;
            // a null proxy result gives an empty list.
            List<Privilege> priviliges = null;
            List<string> AllPrivilagesInDB = new List<string>();
            priviliges = PrivilegeProxy.GetAllPrivileges();
            if (priviliges != null)
            {
                foreach (Privilege priv in priviliges)
                {
                    if (!AllPrivilagesInDB.Contains(priv.Id))
                    {
                        AllPrivilagesInDB.Add(priv.Id);
                    }
                }
            }
            return AllPrivilagesInDB;
        }

        /// <summary>
        /// To update privilege.
        /// </summary>
        /// <param name="entityId">EntityId</param>
        private void UpdatePrivilege(string entityId)
        {
            // Registers ViewField_ and EditField_ privileges that are not yet stored, so the role
            // grants saved afterwards in FieldPrivilegeDetails refer to existing privileges.
            List<string> AllPrivilagesInDB = null;

            // get the privilities in db
            AllPrivilagesInDB = GetAllPrivilege();

            List<Privilege> newPrivilege = new List<Privilege>();

            string viewPrivilage;
            string editPrivilage;
            Privilege viewprivilege;
            // Reads the field list that FieldPrivilegeDetails placed in ViewData before calling
            // this method.
            foreach (EntityFieldMetaData metaData in (List<EntityFieldMetaData>)ViewData["DicEntityFieldMetaData"])
            {
                viewPrivilage = ViewFieldPrefix + metaData.EntityFieldIdentifier;
                editPrivilage = EditFieldPrefix + metaData.EntityFieldIdentifier;


                // Only fields whose view privilege is missing are handled; for those, the edit
                // privilege is added too unless it already exists.
                if (AllPrivilagesInDB != null && AllPrivilagesInDB.Contains(viewPrivilage) == false)
                {
                    // BasePrivilege links each field privilege to its entity-level one: field F1
                    // of entity E gets ViewField_F1 based on View_E and EditField_F1 based on
                    // Edit_E.
                    viewprivilege = new Privilege { Description = viewPrivilage, Name = viewPrivilage, Id = viewPrivilage, BasePrivilege = ViewEntityPrefix + entityId };
                    newPrivilege.Add(viewprivilege);
                    if (AllPrivilagesInDB.Contains(editPrivilage))
                        continue;
                    viewprivilege = new Privilege { Description = editPrivilage, Name = editPrivilage, Id = editPrivilage, BasePrivilege = EditEntityPrefix + entityId };
                    newPrivilege.Add(viewprivilege);

                }
            }



            // New privileges are added in one call, and only when at least one is missing;
            // exceptions propagate to FieldPrivilegeDetails.
            if (newPrivilege.Count > 0)
            {
                PrivilegeProxy.AddPrivileges(newPrivilege);
            }
        }
        /// <summary>
        /// To clicking the assign role in fieldprivilage.
        /// </summary>
        /// <param name="roleId">RoleId</param>
        /// <param name="moduleid">ModuleId</param>
        /// <param name="entityId">EntityId</param>
        /// <returns>PartialView</returns>
        public object FieldPrivilegeLoad(string roleId, string moduleid, string entityId)
        {
            // Fills the same ViewData as FieldPrivilege but returns the PartialFieldPrivilege
            // partial view by name.
            privileges(roleId, moduleid, entityId);
            return PartialView("PartialFieldPrivilege");
        }
        /// <summary>
        /// To Assign field.
        /// </summary>
        /// <param name="roleId">RoleId</param>
        /// <param name="moduleid">ModuleId</param>
        /// <param name="entityId">EntityId</param>
        private void privileges(string roleId, string moduleid, string entityId)
        {
            // An empty moduleid falls back to the posted hfmoduleId field, so callers without a
            // moduleid need that form value.
            if (string.IsNullOrEmpty(moduleid))
            {
                moduleid = Request.Form["hfmoduleId"].ToString();
            }
            Dictionary<string, EntityFieldMetaData> dic_EntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();

            try
            {
                // The field list goes to ViewData for the partial view; failures only set
                // statusMessage.
                dic_EntityFieldMetaData = DataManagementProxy.GetFields(entityId, TenantId);

                if (dic_EntityFieldMetaData != null && dic_EntityFieldMetaData.Count > 0)
                {
                    ViewData["DicEntityFieldMetaData"] = dic_EntityFieldMetaData.Values.ToList();
                }

            }
            catch (ArgumentNullException argnullexp)
            {
                ExceptionService.HandleException(argnullexp, DefaultPolicy);
                statusMessage = DataResource.e_ParameterEmptyOrNull;

            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
                statusMessage = DataResource.e_ParameterEmptyOrNull;

            }
            catch (DataManagementException dmexp)
            {
                ExceptionService.HandleException(dmexp, DefaultPolicy);
                statusMessage = DataResource.e_datamanagement_getting_fieldlist;
            }


            // Assigned privileges are loaded only when a role is given; without one, RolePrivilege
            // is left unset in ViewData.
            if (!string.IsNullOrEmpty(roleId))
            {
                string[] roles = new string[] { roleId };
                Dictionary<string, RolePrivilege> assignedprivilege = new Dictionary<string, RolePrivilege>();
                try
                {
                    assignedprivilege = PrivilegeProxy.GetPrivilegesForRoles(this.TenantId, roles);
                }
                catch (DbException dbexp)
                {
                    ExceptionService.HandleException(dbexp, DefaultPolicy);
                }
                catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException licexp)
                {
                    ExceptionService.HandleException(licexp, DefaultPolicy);
                }
                catch (ArgumentException argexp)
                {
                    ExceptionService.HandleException(argexp, DefaultPolicy);
                }
                ViewData["RolePrivilege"] = assignedprivilege;

            }

            /*Start  Get the role detiails for users Selection */
            List<Role> rolelst = new List<Role>();
            try
            {
                // Same role assembly as FieldPrivilegeDetails: tenant roles, then global roles,
                // then the placeholder at index 0.
                rolelst = RoleProxy.GetTenantRoleDetails(this.TenantId) ?? new List<Role>();
            }
            catch (DbException dbexp)
            {
                ExceptionService.HandleException(dbexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
            }
            List<Role> rolelstglb = new List<Role>();
            try
            {
                rolelstglb = RoleProxy.GetGlobalRoleDetails();
            }
            catch (DbException dbexp)
            {
                ExceptionService.HandleException(dbexp, DefaultPolicy);
            }
            catch (ArgumentException argexp)
            {
                ExceptionService.HandleException(argexp, DefaultPolicy);
            }
            foreach (Role role in rolelstglb)
            {
                rolelst.Add(role);
            }
            rolelst.Insert(0, new Role { RoleId = "", RoleName = "- Select User Role -" });
            ViewData["Roles"] = rolelst;
            ViewData["SelectedRole"] = roleId;
            /*End  Get the role detiails for users Selection */

            GetAllDataScopeForEntity(entityId);



            // Entity and module ids go to ViewData so the partial view can post them back as
            // hfEntityid and hfmoduleId.
            ViewData["strEntityid"] = entityId;
            ViewData["moduleId"] = moduleid;
        }

        /// <summary>
        /// To manageEntityRule.
        /// </summary>
        /// <param name="entityIdentifier"></param>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        public ActionResult ManageEntityRule(string entityIdentifier, string ruleType)
        {
            // A missing identifier or rule type sends the user back to EntityList.
            if (string.IsNullOrEmpty(entityIdentifier) || string.IsNullOrEmpty(ruleType))
            {
                return RedirectToAction("EntityList");
            }

            // The rule set code is "<entity>_<type>Rule", e.g. entity "Order" with ruleType
            // "Validation" gives "Order_ValidationRule".
            string ruleSetCode = string.Format(CultureInfo.InvariantCulture, "{0}_{1}Rule",
                entityIdentifier, ruleType);

            // The screen type passed to the Rules controller's Manage action is the Validation
            // name whatever ruleType is.
            string screenType = ScreenType.Validation.ToString();

            return RedirectToAction("Manage", "Rules", new { RuleSetCode = ruleSetCode, ScreenType = screenType });
        }

    }
}
