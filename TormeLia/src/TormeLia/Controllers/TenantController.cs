/*
 * Serves the pages that manage relations between a parent tenant and its child tenants, and the
 * page that manages a set of tax rates. The relation GET action reads the parent and the optional
 * delete or edit request from the query string, and the POST action adds or updates one relation
 * and then redirects back to the GET action. Both actions fill ViewData in the same order: the
 * parent id first, then the relation list and the two dropdowns. The tax POST action binds the
 * posted rates, checks them with ValidateTax, and saves them through ProcessTax, which reuses the
 * stored rate id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.View;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Billing.Model;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.Template.ServiceProxies;
using NorbeVex.Template.Model;


namespace TormeLia.Controllers
{
    [HandleError]
    public partial class TenantController : CelloController
    {        
        private const string DefaultLogoImagePath = "LogoImageFolder";
        

        private const string DefaultPolicy = "GlobalExceptionLogger";
        
        private string TenantId
        {
            get
            {
                return TenantContext.GetTenantId((new TenantDetails()).EntityIdentifier);

            }
        }

        /// <summary>
        /// A parent tenant id is required: without it there is no list to show, so the user is sent
        /// back to the tenant list. The parent name is passed along for display only.
        /// </summary>
        public ActionResult TenantRelations()
        {
            if (!String.IsNullOrEmpty(Request.QueryString["parentTenantID"]))
            {
                ViewData["ParentTenantID"] = Request.QueryString["parentTenantID"];
                ViewData["ParentTenantName"] = Request.QueryString["parentTenantName"];
            }
            else
            {
                return RedirectToAction("TenantList");
            }

            string childTenantID = string.Empty;
            string queryRelationTypeID = string.Empty;
            // A delete request takes precedence over an edit request. After a delete the page
            // still renders in insert mode, with nothing preselected.
            if (!String.IsNullOrEmpty(Request.QueryString["deleteTenantRelationId"]))
            {
                TenantRelationProxy.DeleteTenantRelation(Request.QueryString["deleteTenantRelationId"]);
                TempData["statusMsg"] = Resources.TenantResource.m_RelationDeleted;
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["editRelationID"]))
            {
                ViewData["RelationID"] = Request.QueryString["editRelationID"];
                // Insert mode is the default and switches to edit only when the mapping is found.
                // A missing or failing lookup therefore leaves an empty insert form, shown with a
                // status message.
                ViewData["FromMode"] = "INSERT";
                try
                {
                    TenantRelationMapping relationMapping = TenantRelationProxy.GetTenantMappingDetails(Request.QueryString["editRelationID"]);

                    if (relationMapping != null)
                    {
                        childTenantID = relationMapping.ChildTenantID;
                        queryRelationTypeID = relationMapping.TenantRelationTypeID;
                        ViewData["ChildTenantID"] = childTenantID;
                        ViewData["FromMode"] = "EDIT";
                    }
                    else
                    {
                        TempData["statusMsg"] = Resources.TenantResource.e_RelationNotFound;
                    }
                }
                catch
                {
                    TempData["statusMsg"] = Resources.TenantResource.e_TenantRelationMapping;
                }
            }

            // LoadTenantRelations reads ViewData["ParentTenantID"], so that key must be set above
            // before this call. The two ids left empty by non-edit requests make both dropdowns
            // fall back to their placeholder.
            LoadTenantRelations();
            LoadTenantRelationTypes(queryRelationTypeID);
            LoadTenantList(childTenantID);

            return View();
        }

        [HttpPost]
        public ActionResult TenantRelations(FormCollection forms)
        {
            string parentTenantID = forms["ParentTenantID"];
            string parentTenantName = forms["ParentTenantName"];

            ViewData["ParentTenantID"] = parentTenantID;
            ViewData["ParentTenantName"] = parentTenantName;

            // An image submit button posts its name with an .x coordinate, so a non-empty Cancel.x
            // means Cancel was clicked. That case, and a form with no parent id, both go back to
            // the GET page without saving.
            if (string.IsNullOrEmpty(parentTenantID) || !string.IsNullOrEmpty(forms["Cancel.x"]))
            {
                return RedirectToAction("TenantRelations", new { parentTenantID = parentTenantID, parentTenantName = parentTenantName });
            }

            string tenantID = forms["TenantList"];
            string relationTypeID = forms["TenantRelationTypes"];

            if (!String.IsNullOrEmpty(forms["RelationID"]))
            {
                ViewData["FromMode"] = "EDIT";
            }
            else
            {
                ViewData["FromMode"] = "INSERT";
            }

            if (!String.IsNullOrEmpty(tenantID) && !String.IsNullOrEmpty(relationTypeID))
            {
                // "0" is the value of the placeholder item that the Load methods put at the top of
                // each dropdown. It means the user made no choice, even though the field was
                // posted.
                if (tenantID == "0")
                {
                    ModelState.AddModelError("TenantRelationMessage", Resources.TenantResource.e_TenantMandatory);
                }
                else if (relationTypeID == "0")
                {
                    ModelState.AddModelError("TenantRelationMessage", Resources.TenantResource.e_TenantRelationTypeMandatory);
                }
                else
                {
                    try
                    {
                        // An update needs both a relation id and the Save button. Any other
                        // submit, even from the edit form, goes to AddTenantRelation instead.
                        if (forms["RelationID"] != null && !String.IsNullOrEmpty(forms["RelationID"]) && !String.IsNullOrEmpty(forms["Save.x"]))
                        {
                            TenantRelationProxy.UpdateTenantRelation(forms["RelationID"], parentTenantID, tenantID, relationTypeID);
                            TempData["statusMsg"] = "Tenant Relation Updated!";
                        }
                        else
                        {
                            TenantRelationProxy.AddTenantRelation(parentTenantID, tenantID, relationTypeID);
                            TempData["statusMsg"] = "Tenant Relation Added!";
                        }

                        // On success the action redirects, so a browser refresh does not repeat
                        // the add or update. The status message reaches the next request through
                        // TempData.
                        return RedirectToAction("TenantRelations", new { parentTenantID = parentTenantID, parentTenantName = parentTenantName });
                    }
                    catch (DuplicateTenantRelationException ex)
                    {
                        ModelState.AddModelError("TenantRelationMessage", ex.Message);
                    }
                    catch
                    {
                        ModelState.AddModelError("TenantRelationMessage", Resources.TenantResource.e_TenantRelationMapping);
                    }
                }
            }
            else
            {
                ModelState.AddModelError("TenantRelationMessage", Resources.TenantResource.e_TenantMandatory + " & " + Resources.TenantResource.e_TenantRelationTypeMandatory);
            }

            // On every failure path the posted child, relation type and relation id go back into
            // ViewData. That way the redisplayed form keeps the user's choices and its edit mode.
            ViewData["ChildTenantID"] = tenantID;
            ViewData["RelationID"] = forms["RelationID"];

            LoadTenantRelations();
            LoadTenantRelationTypes(relationTypeID);
            LoadTenantList(tenantID);

            return View();
        }

        private void LoadTenantRelations()
        {
            List<TenantRelation> relatedTenantsList = TenantRelationProxy.GetRelatedTenants((string)ViewData["ParentTenantID"]);

            // When the service returns null, the TenantRelations key is left unset, so the view
            // must cope with that key being absent.
            if (relatedTenantsList != null)
            {
                ViewData["TenantRelations"] = relatedTenantsList;
            }
        }

        private void LoadTenantRelationTypes(string relationTypeID)
        {
            List<TenantRelationType> types = TenantRelationProxy.GetAllTenantRelationTypes();

            List<SelectListItem> selectItemList = types.Select(rt => new SelectListItem { Text = rt.Name, Value = rt.ID }).ToList();

            // The placeholder goes in after the projection so it always sits at index 0 with value
            // "0". The POST action checks for that value.
            selectItemList.Insert(0, new SelectListItem { Text = "---Select---", Value = "0" });

            // If the id matches no item, for example an empty string on a fresh insert, the
            // placeholder at index 0 is selected instead. Only the first match is marked.
            SelectListItem item = selectItemList.Find(x => x.Value == relationTypeID);

            if (item != null)
            {
                item.Selected = true;
            }
            else
            {
                selectItemList.ElementAt<SelectListItem>(0).Selected = true;
            }

            ViewData["TenantRelationTypes"] = selectItemList;
        }

        private void LoadTenantList(string childTenantID)
        {
            List<TenantDetails> tenantsList = new List<TenantDetails>();

            List<SelectListItem> selectItemList = tenantsList.Select(td => new SelectListItem { Text = td.TenantName, Value = td.TenantCode }).ToList();

            selectItemList.Insert(0, new SelectListItem { Text = "---Select---", Value = "0" });

            // Selection works as in LoadTenantRelationTypes: a matching TenantCode is marked
            // selected, and otherwise the placeholder at index 0 is.
            SelectListItem item = selectItemList.Find(x => x.Value == childTenantID);

            if (item != null)
            {
                item.Selected = true;
            }
            else
            {
                selectItemList.ElementAt<SelectListItem>(0).Selected = true;
            }

            ViewData["TenantList"] = selectItemList;
        }
        
        
         #region Tax
        /// <summary>
        /// The parameter is the one passed to GetTaxRateByTenantId here, so inside this method it
        /// hides the TenantId property. When a lookup fails, the matching message is added under
        /// TaxErrorMessage and the view receives a null rate.
        /// </summary>
        public ActionResult ManageTax(Guid? TenantId)
        {
            TaxRate taxRate = null;
            try
            {
                taxRate = TaxProxy.GetTaxRateByTenantId(TenantId);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_ParameterEmptyOrNull);
            }
            catch (TenantException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_TaxLoaded);
            }
            catch (LicenseException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_TaxLicense);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_Access);
                // AccessDenied is set only for authorization failures, so the view can tell that
                // case apart from the others.
                ViewBag.AccessDenied = true;
            }
            catch (SettingsTemplateException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", ex.Message);
            }

            ViewData["TaxRate"] = taxRate;
            return View();
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ManageTax(FormCollection formCollection,List<TenantTaxRate> tenantTaxRate)
        {

            TaxRate model = new TaxRate();
            try
            {
                // When no rate rows are posted, the model binder leaves the list null. Swapping in
                // an empty list lets validation and saving handle "no rates" the same way.
                if (tenantTaxRate == null)
                    tenantTaxRate = new List<TenantTaxRate>();
                TryUpdateModel(model, "TaxRate");
                // The rate set is saved with a null tenant id, so ProcessTax looks up and reuses
                // the record stored under a null tenant.
                model.TenantId = null;
                model.TenantTaxRates = tenantTaxRate;
                if (ValidateTax(tenantTaxRate))
                {
                    ProcessTax(model);
                    // The success text goes into ModelState under its own key, TaxSuccessMessage,
                    // so the view can show it apart from the errors.
                    ModelState.AddModelError("TaxSuccessMessage", Resources.TaxResource.e_SuccessMessage);
                }
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TenantResource.e_ParameterEmptyOrNull);
            }
            catch (TenantException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TenantResource.e_TenantLoaded);
            }
            catch (LicenseException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TenantResource.e_TenantLicense);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", Resources.TenantResource.e_Access);
                ViewBag.AccessDenied = true;
            }
            catch (SettingsTemplateException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                ModelState.AddModelError("TaxErrorMessage", ex.Message);
            }

            // The view is given the bound model, not a reloaded one, so the user's input is shown
            // again whether the save worked or failed.
            ViewData["TaxRate"] = model;
            return View();
        }

        private void ProcessTax(TaxRate taxRate)
        {
            TaxRate existingTaxRate = TaxProxy.GetTaxRateByTenantId(taxRate.TenantId);
            // An existing record keeps its TaxRateId, and only a first save gets a new Guid. Every
            // child rate then gets a fresh id of its own on each save and is linked to that parent
            // id.
            taxRate.TaxRateId = existingTaxRate == null ? Guid.NewGuid() : existingTaxRate.TaxRateId;

            if (taxRate.TenantTaxRates != null)
            {
                foreach (TenantTaxRate rate in taxRate.TenantTaxRates)
                {
                    rate.TenantTaxRateId = Guid.NewGuid();
                    rate.TaxRateId = taxRate.TaxRateId;
                }
            }
            TaxProxy.AddTaxRate(taxRate);
        }

        private bool ValidateTax(List<TenantTaxRate> tenantTaxRate)
        {
            int maxTaxOrder;

            if (tenantTaxRate != null && tenantTaxRate.Count > 0)
            {
                // A non-empty list must contain a rate with TaxOrder 0. If it does not, validation
                // stops here and reports only that error.
                if (!tenantTaxRate.Any(x => x.TaxOrder == 0))
                {
                    ModelState.AddModelError("TaxErrorMessage", Resources.TenantResource.e_ShouldContaintax);
                    return false;
                }

                // Valid orders run from 0 to count minus one. For three rates, orders 0, 1 and 2
                // pass, while 3 or -1 fails. Orders are only range-checked, so two rates may share
                // the same order.
                maxTaxOrder = tenantTaxRate.Count;
                foreach (TenantTaxRate rate in tenantTaxRate)
                {
                    if (string.IsNullOrWhiteSpace(rate.Name))
                    {
                        ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_Name);
                    }

                    if (rate.TaxOrder < 0 || rate.TaxOrder >= maxTaxOrder)
                    {
                        ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.e_TaxOrder.Replace("[NAME]", rate.Name));
                    }

                    // The percentage must be greater than 0 and at most 100. For example, 0 fails,
                    // 0.5 passes, 100 passes and 100.1 fails.
                    if (rate.Percentage <= 0 || rate.Percentage > 100)
                    {
                        ModelState.AddModelError("TaxErrorMessage", Resources.TaxResource.PercentageZero.Replace("[NAME]", rate.Name));
                    }
                }
            }

            // All errors are collected before this return. The result also reflects any errors
            // that TryUpdateModel added earlier, so a binding error blocks the save even when
            // every rate is valid.
            return ModelState.IsValid;
        }

        private void LoadTaxRate(string tenantId)
        {
            TaxRate taxRate = null;
            // An empty id looks up the rate stored under a null tenant. A tenant with no rate of
            // its own falls back to that same null-tenant rate.
            if (string.IsNullOrEmpty(tenantId))
            {
                taxRate = TaxProxy.GetTaxRateByTenantId(null);
            }
            else
            {
                taxRate = TaxProxy.GetTaxRateByTenantId(Guid.Parse(tenantId));
                if (taxRate == null)
                    taxRate = TaxProxy.GetTaxRateByTenantId(null);
            }
            ViewData["TaxRate"] = taxRate;
        }
        #endregion

    }
}
