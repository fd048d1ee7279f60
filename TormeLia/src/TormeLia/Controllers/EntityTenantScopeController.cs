/*
 * Lets the signed-in tenant view and change, for each of its active immediate child tenants, which
 * tenant scope applies to viewing, editing and deleting each data entity. ManageTenantScope builds
 * the first page from the first child tenant, and PartialManageTenantScope and UpdateTenantScope
 * re-render the same partial for a chosen tenant and module. The controller's state lives in
 * ViewData: LoadEntityAndModule stores the entity list there, and GetEntityTenantScope reads it
 * back to know which form fields to read, so LoadEntityAndModule must run first within a request.
 * Every action that takes a tenant id checks it with IsChildTenant before reading or writing
 * scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;
using NorbeVex.View;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.DataManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using Resources;

namespace TormeLia.Controllers
{
    public class EntityTenantScopeController : CelloController
    {
        //
        // GET: /EntityTenantScope/
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Manages the tenant scope.
        /// </summary>
        /// <returns></returns>
        public ActionResult ManageTenantScope()
        {
            // "-1" is the same code that LoadModule gives the "- All -" entry, so the first page
            // starts with all modules selected.
            string immediateChildTenant = string.Empty;
            string modID = "-1";
            // LoadTenant returns the first active child's code and fills TenantList, or returns an
            // empty string when there is no active child.
            immediateChildTenant = LoadTenant();
            if (!string.IsNullOrEmpty(immediateChildTenant))
            {
                this.ViewData["SelectedTenantId"] = immediateChildTenant;
                this.ViewData["SelectedModuleId"] = modID;
                // Called only to fill ViewData["Modules"]; the returned dictionary is not used
                // here.
                LoadModule();
            }
            else
            {
                ModelState.AddModelError("error", EntityTenantScopeResource.e_NoChildTenant);
            }
            return View();
        }

        /// <summary>
        /// Partial for Manages the tenant scope.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="moduleId">The module id.</param>
        /// <returns></returns>
        public ActionResult PartialManageTenantScope(string tenantId, string moduleId)
        {
            // An empty module id becomes "-1", which makes LoadEntityAndModule merge the features
            // of every licensed module.
            if (string.IsNullOrEmpty(moduleId))
            {
                moduleId = "-1";
            }
            LoadEntityAndModule(moduleId);
            string selectedTenantId = string.Empty;

            // A missing tenant id, or one that is not an active immediate child, falls back to the
            // first child, or to an empty string when there are none.
            if (string.IsNullOrEmpty(tenantId) || !IsChildTenant(tenantId))
            {
                selectedTenantId = LoadTenant();
            }
            else
            {
                selectedTenantId = tenantId;
                // Called again only to fill TenantList for the tenant dropdown; its return value
                // is ignored because the requested tenant was already accepted.
                LoadTenant();
            }
            ViewData["SelectedTenantId"] = selectedTenantId;
            ViewData["SelectedModuleId"] = moduleId;
            Dictionary<string, EntityTenantScope> entityTenantScopeList = null;
            entityTenantScopeList = TenantAccessProxy.GetAllEntityTenantScope(selectedTenantId);

            this.ViewData["EntityTenantScopeList"] = entityTenantScopeList;
            // Supplies the scope options the partial offers for each entity.
            LoadTenantScope();
            return PartialView("PartialManageTenantScope");
        }

        /// <summary>
        /// Updates the tenant scope.
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("POST")]
        public ActionResult UpdateTenantScope()
        {
            // The posted "TenantName" and "ModuleName" fields carry the ids used below.
            string tenantId = Request.Form["TenantName"];
            string entityId = Request.Form["ModuleName"];
            // Must run before GetEntityTenantScope, which reads the ViewData["DictEntityMetaData"]
            // list set here; it also refills Modules for the re-rendered partial.
            LoadEntityAndModule(entityId);
            // A tenant that is not an active immediate child gets an error and the partial, and
            // nothing is written.
            if (!IsChildTenant(tenantId))
            {
                ModelState.AddModelError("error", EntityTenantScopeResource.e_NoChildTenant);
                LoadTenantScope();
                return PartialView("PartialManageTenantScope");
            }
            Dictionary<string, EntityTenantScope> dictEntityTenantScope = GetEntityTenantScope(tenantId);
            TenantAccessProxy.UpdateEntityTenantScope(tenantId, dictEntityTenantScope);

            ModelState.AddModelError("success", EntityTenantScopeResource.s_UpdateTenantScope);
            // The partial shows the values just posted instead of reading them back from the
            // service.
            this.ViewData["EntityTenantScopeList"] = dictEntityTenantScope;
            
            LoadTenantScope();
            return PartialView("PartialManageTenantScope");
        }

        /// <summary>
        /// Loads the entity and module.
        /// </summary>
        /// <param name="modID">The mod ID.</param>
        private void LoadEntityAndModule(string modID)
        {
            Dictionary<string, Module> dictModule = LoadModule();
            // The keys of the licensed modules are the ids used to look up their features.
            string[] moduleIds = dictModule.Keys.ToArray();

            Dictionary<string, Dictionary<string, Feature>> dictModuleFeature = null;
            dictModuleFeature = LicenseProxy.GetFeatureByModuleIds(moduleIds);
            // When no features come back, ViewData["DictEntityMetaData"] is left unset, and
            // GetEntityTenantScope then treats the list as empty.
            if (dictModuleFeature != null && dictModuleFeature.Count > 0)
            {
                Dictionary<string, Feature> dictFeature = new Dictionary<string, Feature>();
                // For one module, its features are used, or an empty set if that module is not in
                // the result, which leaves no entities to show.
                if (!string.IsNullOrEmpty(modID) && modID != "-1")
                {
                    dictFeature = dictModuleFeature.ContainsKey(modID) ? dictModuleFeature[modID] : dictFeature;
                }
                else
                {
                    foreach (Dictionary<string, Feature> dictTempFeature in dictModuleFeature.Values)
                    {
                        foreach (KeyValuePair<string, Feature> temp in dictTempFeature)
                        {
                            dictFeature.Add(temp.Key, temp.Value);
                        }
                    }
                }
                // The feature keys are passed on as entity ids for the metadata lookup.
                string[] entityIds = dictFeature.Keys.ToArray();

                Dictionary<string, EntityMetaData> dictEntityMetaData = DataManagementProxy.GetAllEntityMetaData(entityIds);
                Dictionary<string, EntityBasedTenantScope> dictEntityBasedTenantScope = TenantAccessProxy.GetAllEntityBasedTenantScope();
                Dictionary<string, EntityMetaData> dictModuleEntityMetaData = null;
                // Keeps only entities that have both metadata and an entry in the entity-based
                // tenant scope list, in that list's order. For example, metadata for A, B and C
                // with scope entries for B, C and D gives B and C.
                if (dictEntityBasedTenantScope != null && dictEntityBasedTenantScope.Count > 0 && dictEntityMetaData != null && dictEntityMetaData.Count > 0)
                {
                    dictModuleEntityMetaData = new Dictionary<string, EntityMetaData>();
                    foreach (KeyValuePair<string, EntityBasedTenantScope> tenantScope in dictEntityBasedTenantScope)
                    {
                        if (dictEntityMetaData.ContainsKey(tenantScope.Key) && !dictModuleEntityMetaData.ContainsKey(tenantScope.Key))
                        {
                            dictModuleEntityMetaData.Add(tenantScope.Key, dictEntityMetaData[tenantScope.Key]);
                        }
                    }
                }
                // Null when either source was empty.
                this.ViewData["DictEntityMetaData"] = dictModuleEntityMetaData == null ? null : dictModuleEntityMetaData.Values.ToList<EntityMetaData>();
            }
        }

        /// <summary>
        /// Loads the module.
        /// </summary>
        private Dictionary<string, Module> LoadModule()
        {
            List<Module> modules = null;
            Dictionary<string, Module> dictModule = new Dictionary<string, Module>();

            // With no license, or one without module details, the empty dictionary stays, so the
            // list holds only "- All -".
            TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(NorbeVex.Library.UserIdentity.TenantID);
            if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null && tenantLicense.LicenseModuleDetails.Count > 0)
                dictModule = tenantLicense.LicenseModuleDetails;
            modules = dictModule.Values.ToList();
            // The "- All -" entry goes into the dropdown list only, so the returned dictionary
            // never contains "-1".
            modules.Insert(0, new Module { ModuleCode = "-1", ModuleName = "- All -" });

            ViewData["Modules"] = modules;

            return dictModule;
        }

        /// <summary>
        /// Loads the tenant.
        /// </summary>
        private string LoadTenant()
        {
            Dictionary<string, TenantDetails> dictTenantDetails = TenantRelationProxy.GetAllActiveImmediateChildTenants(NorbeVex.Library.UserIdentity.TenantID);
            if (dictTenantDetails != null && dictTenantDetails.Count > 0)
            {
                this.ViewData["TenantList"] = dictTenantDetails.Values.ToList();
                // The first value in the dictionary's enumeration order becomes the default
                // selection.
                return (dictTenantDetails.Values.FirstOrDefault()).TenantCode;
            }
            return string.Empty;
        }

        /// <summary>
        /// Determines whether the given tenant is an active immediate child of the current tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        private bool IsChildTenant(string tenantId)
        {
            // An empty id is rejected without calling the service.
            if (string.IsNullOrEmpty(tenantId))
            {
                return false;
            }
            // Queries the service on every call instead of reusing LoadTenant's result.
            Dictionary<string, TenantDetails> dictTenantDetails = TenantRelationProxy.GetAllActiveImmediateChildTenants(NorbeVex.Library.UserIdentity.TenantID);
            // Matches the id against TenantCode with a case-sensitive comparison and skips null
            // entries.
            return dictTenantDetails != null && dictTenantDetails.Values.Any(t => t != null && tenantId.Equals(t.TenantCode));
        }

        /// <summary>
        /// Loads the tenant scope.
        /// </summary>
        private void LoadTenantScope()
        {
            // TenantScopeList is left unset when the service returns nothing.
            Dictionary<string, TenantScope> dictTenantScope = TenantAccessProxy.GetAllTenantScope();
            
            if (dictTenantScope != null && dictTenantScope.Count > 0)
            {
                this.ViewData["TenantScopeList"] = dictTenantScope.Values.ToList();
            }
        }

        /// <summary>
        /// Gets the entity tenant scope.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        private Dictionary<string, EntityTenantScope> GetEntityTenantScope(string tenantId)
        {
            // The entity list comes from ViewData filled by LoadEntityAndModule in the same
            // request; when it is absent, the result is an empty dictionary.
            List<EntityMetaData> listMetadata = (List<EntityMetaData>)this.ViewData["DictEntityMetaData"] ?? new List<EntityMetaData>();

            Dictionary<string, EntityTenantScope> dictEntityTenantScope = new Dictionary<string, EntityTenantScope>();

            foreach (EntityMetaData metaData in listMetadata)
            {
                // Field names are a prefix plus the entity identifier. For entity "E1", the
                // dropdowns are "ddl_view_E1", "ddl_edit_E1" and "ddl_delete_E1", and the hidden
                // selective tenant lists are "hdn_view_E1" and the like.
                string viewScopeId = Request.Form["ddl_view_" + metaData.EntityIdentifier];
                string editScopeId = Request.Form["ddl_edit_" + metaData.EntityIdentifier];
                string deleteScopeId = Request.Form["ddl_delete_" + metaData.EntityIdentifier]; 
                string viewSelectiveTenant = Request.Form["hdn_view_" + metaData.EntityIdentifier];
                string editSelectiveTenant = Request.Form["hdn_edit_" + metaData.EntityIdentifier];
                string deleteSelectiveTenant = Request.Form["hdn_delete_" + metaData.EntityIdentifier]; 

                // An entity is left out when each of its three dropdowns is empty or holds this
                // fixed id. Otherwise the fixed id is stored as an empty string. For example, view
                // = fixed id, edit = "S1" and delete = fixed id gives ViewTenantScopeId "",
                // EditTenantScopeId "S1" and DeleteTenantScopeId "".
                if (!((string.IsNullOrEmpty(viewScopeId) || viewScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241")) && (string.IsNullOrEmpty(editScopeId) || editScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241")) && (string.IsNullOrEmpty(deleteScopeId) || deleteScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241"))))
                {
                    // Keyed by entity identifier; a missing selective tenant value is stored as an
                    // empty string.
                    dictEntityTenantScope.Add(metaData.EntityIdentifier, new EntityTenantScope
                    {
                        TenantId = tenantId,
                        ViewTenantScopeId = viewScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241") ? string.Empty : viewScopeId,
                        EditTenantScopeId = editScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241") ? string.Empty : editScopeId,
                        DeleteTenantScopeId = deleteScopeId.Equals("52e4a5ee-db8f-e111-95b3-000c29c8e241") ? string.Empty : deleteScopeId, 
                        EntityId = metaData.EntityIdentifier,
                        ViewSelectiveTenant = string.IsNullOrEmpty(viewSelectiveTenant) ? string.Empty : viewSelectiveTenant,
                        EditSelectiveTenant = string.IsNullOrEmpty(editSelectiveTenant) ? string.Empty : editSelectiveTenant,
                        DeleteSelectiveTenant = string.IsNullOrEmpty(deleteSelectiveTenant) ? string.Empty : deleteSelectiveTenant
                    });
                }
            }
            return dictEntityTenantScope;
        }

        /// <summary>
        /// Populates the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="selectedTenetIds">The selected tenet ids.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public ActionResult PopulateTenant(string tenantId, string selectedTenetIds, string entityId)
        {
            // An id that is not an active immediate child gets an empty response and nothing is
            // loaded.
            if (!IsChildTenant(tenantId))
            {
                return new EmptyResult();
            }
            this.ViewData["EntityId"] = entityId;
            // The entity id is the third '_'-separated part of the posted value; "x_y_E1" gives
            // "E1".
            string[] splitEntityId = entityId.Split('_');
            this.ViewData["SelectedTenantDetails"] = selectedTenetIds;
            // Lists all child tenants of the selected tenant, not only the active immediate ones
            // checked above.
            this.ViewData["TenantDetails"] = TenantRelationProxy.GetAllChildTenants(tenantId);
            EntityTenantScope entityTenetScope = new EntityTenantScope {};

            entityTenetScope = TenantAccessProxy.GetEntityTenantScopeByEntity(splitEntityId[2].ToString(), tenantId);

            this.ViewData["EntityTenantScope"] = entityTenetScope;
            return PartialView("PopulateTenant", entityTenetScope);
        }

    }
}
