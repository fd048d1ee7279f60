/*
 * Serves the screens for configurable lookup ("master data") records: a grid listing, an add/edit
 * form, a save post and a delete that returns a refreshed grid. The "masterDataConfiguration"
 * section describes each master data name, giving its entity name, its privileges and its ordered
 * columns with header, field id, display type and validation rules. Records travel as
 * GenericMasterData through MasterDataServiceProxy, and each service call is preceded by a
 * matching Context.SetPrivilegeContext when the config names a privilege. Results reach the views
 * through ViewData, TempData and ModelState, and caught failures become a resource message under
 * the "StatusMessage" key instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;

using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.View;
using NorbeVex.Library.Configuration;
using NorbeVex.ServiceContracts.MasterDataManagement;
using NorbeVex.ServiceProxies.MasterDataManagement;

namespace TormeLia.Controllers
{
    #region MasterDataController.
    /// <summary>
    /// Master Data Controller Class
    /// </summary>
    [HandleError]
    public class MasterDataController : CelloController
    {

        /// <summary>
        /// masterDataConfiguration
        /// </summary>
        private MasterDataConfiguration masterDataConfiguration = (MasterDataConfiguration)ConfigurationManager.GetSection("masterDataConfiguration");

        /// <summary>
        /// MasterData identifier name.
        /// </summary>
        private const string _masterDataIdentifierName = "MasterDataIdentifierName";
        /// <summary>
        /// Model Prefix.
        /// </summary>
        private const string _modelPrefix = "MasterDataEntity";
        /// <summary>
        /// policy name for exception.
        /// MasterDataExceptionLogger
        /// </summary>
        private const string policyName = "MasterDataExceptionLogger";
        /// <summary>
        /// Prepended to ModelState keys that mark a single invalid field, so with form prefix
        /// "MasterDataEntity" and field id "Code" the "*" marker is stored under
        /// "valMasterDataEntity.Code", apart from the "StatusMessage" text.
        /// </summary>
        private const string _validatePrefix = "val";
        /// <summary>
        /// PRODUCTROLEID.
        /// </summary>
        private const string PRODUCTROLEID = "GR$Product_Admin";
        /// <summary>
        /// is For All.
        /// </summary>
        private const string ISFORALL = "All";

        /// <summary>
        /// Converts List to DataTable.
        /// </summary>
        /// <param name="lstMasterDataEntity">List<GenericMasterData>.</param>
        /// <param name="masterDataName">master DataName.</param>
        /// <returns>DataTable.</returns>
        private static DataTable ConvertListToDataTable(List<GenericMasterData> lstMasterDataEntity, string masterDataName)
        {
            // Builds the grid table: one text column per configured column, named by its
            // DisplayHeader, plus a hidden identifier column. Headers must be unique within one
            // master data, because DataTable rejects a duplicate column name.
            var dt = new DataTable();

            // Fetched once per call and reused for every row to turn stored ids into display text.
            // Failures are not caught here and reach the caller's handlers.
            ChildRelationData crdEntity = MasterDataServiceProxy.GetChildRelationData(masterDataName, UserIdentity.TenantID);

            // Read locally because a static method cannot reach the instance field of the same
            // name.
            var masterDataConfiguration = (MasterDataConfiguration)System.Configuration.ConfigurationManager.GetSection("masterDataConfiguration");
            // The name must match a configured element, since the loops below use the element
            // without a null check.
            var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);

            // Create the Display Header.
            foreach (MasterDataColumnElement mdc in masterDataElement.Columns)
            {
                dt.Columns.Add(mdc.DisplayHeader);
            }
            // Include the MasterData Identifier also in the DataTable.
            dt.Columns.Add(_masterDataIdentifierName);
            // Add the rows to the table
            foreach (GenericMasterData data in lstMasterDataEntity)
            {
                DataRow dr = dt.NewRow();
                // Every row carries its identifier, so the grid can build edit and delete links
                // even though it is not a configured column.
                dr[_masterDataIdentifierName] = data.Identifier;
                foreach (MasterDataColumnElement mdc in masterDataElement.Columns)
                {
                    // A property the record lacks leaves its cell as DBNull, which shows as blank.
                    if (data.Properties != null && data.Properties.ContainsKey(mdc.Name))
                    {
                        // Pickup and drop-down columns store an id, which is shown through the
                        // child lookup. For example, stored "3" with IdValueCollection {"3":
                        // "Blue"} puts "Blue" in the cell. If the id or the whole lookup is
                        // missing, the cell stays blank rather than showing the raw id.
                        if (mdc.DisplayAs == DisplayAs.PickupList || mdc.DisplayAs == DisplayAs.DDL)
                        {
                            if (crdEntity != null && crdEntity.ChildData != null && crdEntity.ChildData.Count > 0)
                            {
                                // to check the data is masterdata for MasterDataEntity
                                if (crdEntity.ChildData.ContainsKey(mdc.Name))
                                {
                                    if (crdEntity.ChildData[mdc.Name].IdValueCollection.ContainsKey(data.Properties[mdc.Name].ToString()))
                                    {
                                        dr[mdc.DisplayHeader] = crdEntity.ChildData[mdc.Name].IdValueCollection[data.Properties[mdc.Name].ToString()];

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other display type is copied as stored, without translation.
                            dr[mdc.DisplayHeader] = data.Properties[mdc.Name];

                        }

                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;

        }

        /// <summary>
        /// Load all Pickup list.
        /// </summary>
        /// <param name="masterDataName">master Data Name.</param>
        /// <param name="masterDataEntity">MasterDataEntity.</param>
        private void LoadPickupList(string masterDataName, GenericMasterData masterDataEntity)
        {
            // Collects a message from a failed lookup fetch. The method still builds every list,
            // so after a failure crdEntity stays null and each list holds only its placeholder.
            var status = string.Empty;
            ChildRelationData crdEntity = null;
            try
            {
                crdEntity = MasterDataServiceProxy.GetChildRelationData(masterDataName, UserIdentity.TenantID);
            }
            catch (MasterDataException e)
            {
                ExceptionService.HandleException(e, policyName);
                status = Resources.MasterDataResource.e_ChildRelationData_Fetch;
            }
            catch (UnauthorizedAccessException ua)
            {
                ExceptionService.HandleException(ua, policyName);
                status = Resources.MasterDataResource.a_ChildRelationData_Fetch;
            }
            catch (ArgumentNullException ane)
            {
                ExceptionService.HandleException(ane, policyName);
                status = Resources.MasterDataResource.e_ChildRelationData_Fetch;
            }
            catch (ArgumentException ae)
            {
                // Handles ArgumentException subtypes other than ArgumentNullException, which the
                // earlier clause takes first.
                ExceptionService.HandleException(ae, policyName);
                status = Resources.MasterDataResource.e_ChildRelationData_Fetch;
            }
            if (!string.IsNullOrEmpty(status))
                ModelState.AddModelError("StatusMessage", status);

            var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);

            foreach (MasterDataColumnElement mdc in masterDataElement.Columns)
            {
                // Only pickup and drop-down columns need a select list, so every other column is
                // skipped.
                if (mdc.DisplayAs != DisplayAs.PickupList && mdc.DisplayAs != DisplayAs.DDL)
                    continue;

                // Placeholder text, for example header "Country" gives "--Select Country--".
                var startWith = "--Select " + mdc.DisplayHeader + "--";

                var dataList = new Dictionary<string, string>();
                string selectedValue = string.Empty;

                // In edit mode, or when a failed post is shown again, the record's current id
                // becomes the selected item. On a new record it stays empty, which selects the
                // placeholder.
                if (masterDataEntity != null && masterDataEntity.Properties != null)
                    if (masterDataEntity.Properties.ContainsKey(mdc.Name))
                        selectedValue = masterDataEntity.Properties[mdc.Name].ToString();

                // should be masterdata for MasterDataEntity
                if (crdEntity != null && crdEntity.ChildData != null && crdEntity.ChildData.Count > 0
                        && crdEntity.ChildData.ContainsKey(mdc.Name))
                    dataList = crdEntity.ChildData[mdc.Name].IdValueCollection;

                // Copies the service's dictionary into a list, so inserting the placeholder does
                // not change the shared lookup.
                List<KeyValuePair<string, string>> keyValues = dataList.ToList<KeyValuePair<string, string>>();
                // The placeholder has an empty key, so choosing it posts an empty value, which the
                // save action treats as no value, and that fails a Mandatory column.
                keyValues.Insert(0, new KeyValuePair<string, string>(String.Empty, startWith));

                // Keyed as prefix, dot, field id, for example "MasterDataEntity.CountryId", so the
                // view can find each list by the same name it gives the field.
                ViewData[_modelPrefix + "." + mdc.FieldId] = new SelectList(keyValues, "Key", "Value", selectedValue);
            }
        }

        /// <summary>
        /// Fetch MasterData List.
        /// </summary>
        /// <param name="masterDataName">master Data Name.</param>
        public void FetchMasterDataList(string masterDataName)
        {
            // Leaves ViewData["MasterDataList"] unset when the fetch fails. Both the list page and
            // the delete action rely on that slot, so on failure the grid receives null alongside
            // the status message.
            var status = string.Empty;
            Dictionary<string, GenericMasterData> masterDataEntities = null;

            try
            {
                var entityName = string.Empty;
                var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);
                // The view privilege is set before the fetch so the service call runs under it.
                // With no privilege configured, no context is set.
                if (masterDataElement != null && !string.IsNullOrEmpty(masterDataElement.ViewPrivilege))
                    Context.SetPrivilegeContext(masterDataElement.ViewPrivilege);

                // An unknown master data name is still passed on, with an empty entity name.
                if (masterDataElement != null) entityName = masterDataElement.EntityName;
                masterDataEntities = MasterDataServiceProxy.FetchMasterDataList(masterDataName, UserIdentity.TenantID, entityName);
            }
            catch (MasterDataException e)
            {
                ExceptionService.HandleException(e, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
            }
            catch (ArgumentNullException ane)
            {
                ExceptionService.HandleException(ane, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
            }
            catch (UnauthorizedAccessException ue)
            {
                ExceptionService.HandleException(ue, policyName);
                status = Resources.MasterDataResource.a_MasterDataDetails_Fetch;
            }

            if (!string.IsNullOrEmpty(status))
                ModelState.AddModelError("StatusMessage", status);

            if (masterDataEntities != null)
            {
                try
                {
                    // The service returns a dictionary keyed by record, and only its values are
                    // passed on, so their order decides the row order.
                    ViewData["MasterDataList"] = ConvertListToDataTable(masterDataEntities.Values.ToList(), masterDataName);
                }
                catch (ArgumentNullException ane)
                {
                    ExceptionService.HandleException(ane, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
                }
            }
        }

        /// <summary>
        /// MasterData List.
        /// </summary>
        /// <param name="Id">MasterData name.</param>
        /// <returns>MasterData List Action Result.</returns>
        public ActionResult MasterDataList(string Id)
        {

            // TempData carries the save or update message across the redirect from the post action
            // for one request. Here it is copied to ViewData for the page.
            if (TempData["Success"] != null)
            {
                ViewData["Success"] = TempData["Success"];
            }

            // The route Id is the master data name, not a record id.
            ViewData["MasterDataName"] = Id;
            FetchMasterDataList(Id);

            return View();
        }

        /// <summary>
        /// MasterData details.
        /// </summary>
        /// <param name="masterDataName">master DataName of the MasterData.</param>
        /// <param name="referenceId">MasterData Id.</param>
        /// <returns>View</returns>
        public ActionResult MasterDataDetails(string masterDataName, string referenceId)
        {

            var status = string.Empty;
            var masterDataEntity = new GenericMasterData();
            // An empty reference id means the form opens in add mode for a blank record owned by
            // the current tenant. Any other value loads that record for editing.
            if (string.IsNullOrEmpty(referenceId))
            {
                ViewData["FormMode"] = CurrentFormMode.Add;
                masterDataEntity.TenantId = UserIdentity.TenantID;
            }
            else
            {
                ViewData["FormMode"] = CurrentFormMode.Edit;
                try
                {
                    var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);
                    if (masterDataElement != null && !string.IsNullOrEmpty(masterDataElement.ViewPrivilege))
                    {
                        // Editing uses the view privilege for the fetch. The update privilege is
                        // applied only when the form is posted.
                        Context.SetPrivilegeContext(masterDataElement.ViewPrivilege);
                    }

                    string entityName = masterDataElement != null ? masterDataElement.EntityName : string.Empty;
                    masterDataEntity = MasterDataServiceProxy.FetchMasterDataDetails(masterDataName, referenceId, entityName);

                    // A missing record redirects to action "Error" on controller "PageNotFound". A
                    // thrown error instead keeps the blank record from above and shows the form
                    // with a status message.
                    if (masterDataEntity == null)
                    {
                        return RedirectToAction("Error", "PageNotFound");
                    }
                }
                catch (MasterDataException e)
                {
                    ExceptionService.HandleException(e, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Fetch;
                }
                catch (UnauthorizedAccessException ue)
                {
                    ExceptionService.HandleException(ue, policyName);
                    status = Resources.MasterDataResource.a_MasterDataDetails_Fetch;
                }
            }
            ViewData["MasterDataName"] = masterDataName;
            ViewData[_modelPrefix] = masterDataEntity;
            // The form posts this value back as "MasterDataIdentity", where an empty value selects
            // create and any other value selects update.
            ViewData["MasterDataIdentity"] = referenceId;

            if (!string.IsNullOrEmpty(status))
                ModelState.AddModelError("StatusMessage", status);
            // Runs after the record is chosen, so the select lists preselect its stored ids.
            LoadPickupList(masterDataName, masterDataEntity);
            return View();
        }

        /// <summary>
        /// Delete MasterData.
        /// </summary>
        /// <param name="masterDataName">master Data Name.</param>
        /// <param name="referenceId">MasterData Id.</param>
        /// <returns>View</returns>
        public ActionResult DeleteMasterDataDetails(string masterDataName, string referenceId)
        {
            // status holds a failure message and status1 holds the success message. They go to
            // separate ModelState keys so the grid can show them differently.
            var status = string.Empty;
            var status1 = string.Empty;
            var masterDataEntity = new GenericMasterData();

            try
            {
                var entityName = string.Empty;
                var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);
                if (masterDataElement != null && !string.IsNullOrEmpty(masterDataElement.DeletePrivilege))
                    Context.SetPrivilegeContext(masterDataElement.DeletePrivilege);

                if (masterDataElement != null) entityName = masterDataElement.EntityName;
                // Fetched first under the delete privilege, because the delete call takes the
                // whole record rather than just its id.
                masterDataEntity = MasterDataServiceProxy.FetchMasterDataDetails(masterDataName, referenceId, entityName);
                if (masterDataEntity == null)
                    throw new ArgumentException("No master data found for the given reference id.", "referenceId");

                // To avoid referring the props of parent entity.
                var tempProperties = new Dictionary<string, object>();
                if (masterDataEntity != null && masterDataEntity.Properties != null && masterDataElement != null)
                {
                    foreach (MasterDataColumnElement mdc in masterDataElement.Columns)
                    {
                        if (masterDataEntity.Properties.ContainsKey(mdc.FieldId))
                            tempProperties.Add(mdc.FieldId, masterDataEntity.Properties[mdc.FieldId]);
                    }
                }
                masterDataEntity.Properties = tempProperties;
                MasterDataServiceProxy.DeleteMasterDataDetails(masterDataEntity);
                // The success text names the master data without a trailing "Details", for example
                // "CountryDetails" becomes "Country".
                status1 = string.Format(CultureInfo.InvariantCulture, Resources.MasterDataResource.s_MasterDataDetails_Delete, masterDataName.EndsWith("Details", StringComparison.OrdinalIgnoreCase) ? masterDataName.Replace("Details", "") : masterDataName);
            }
            catch (MasterDataException e)
            {
                ExceptionService.HandleException(e, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Reference;
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Delete;
            }
            catch (MasterDataReferenceException mre)
            {
                // Kept apart from the MasterDataException clause. Both map to the same reference
                // message.
                ExceptionService.HandleException(mre, policyName);
                status = Resources.MasterDataResource.e_MasterDataDetails_Reference;
            }
            catch (UnauthorizedAccessException ue)
            {
                ExceptionService.HandleException(ue, policyName);
                status = Resources.MasterDataResource.a_MasterDataDetails_Delete;
            }

            ViewData["MasterDataName"] = masterDataName;

            if (!string.IsNullOrEmpty(status))
                ModelState.AddModelError("StatusMessage", status);

            if (!string.IsNullOrEmpty(status1))
                ModelState.AddModelError("StatusMessageSuccess", status1);

            // Reloads the list after the attempt, so the returned grid reflects a removed row, or
            // the unchanged data if the delete failed.
            FetchMasterDataList(masterDataName);
            return PartialView("MasterDataGrid", ViewData["MasterDataList"] as DataTable);
        }

        /// <summary>
        /// MasterData details
        /// </summary>
        /// <param name="formCollection">Form Collection.</param>
        /// <returns>MasterData details action result.</returns>
        [AcceptVerbs(HttpVerbs.Post)]

        public ActionResult MasterDataDetails(FormCollection formCollection)
        {
            // Reads the hidden fields that the form round-trips: the master data name, the prefix
            // of its input names and the record identity.
            string masterDataName = formCollection["MasterDataName"];
            string formModelPrefix = formCollection["ModelPrefix"];
            string identifier = formCollection["MasterDataIdentity"];
            string status = string.Empty;
            var masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);
            GenericMasterData masterDataEntity = null;

            // An unknown master data name skips binding and saving, and shows the form again with
            // a generic save error and an empty record.
            if (masterDataElement != null)
            {
                try
                {
                    masterDataEntity = new GenericMasterData(masterDataElement.EntityName);
                    // UpdateModel fills the entity's ordinary members from the request. Properties
                    // is then replaced with a new dictionary built only from the configured
                    // columns below.
                    UpdateModel(masterDataEntity);

                    masterDataEntity.Properties = new Dictionary<string, object>();
                    masterDataEntity.MasterDataName = masterDataName;
                    // TenantId is overwritten with the user's tenant unless the form sends a
                    // non-empty "All" field and the user holds the product admin role. Only in
                    // that case does the value already on the entity remain.
                    if (string.IsNullOrEmpty(formCollection[formModelPrefix + ".All"]) || !UserIdentity.IsInRole(PRODUCTROLEID))
                    {
                        masterDataEntity.TenantId = UserIdentity.TenantID;
                    }
                    masterDataEntity.Identifier = identifier;
                    masterDataEntity.Status = true;

                    foreach (MasterDataColumnElement mdc in masterDataElement.Columns)
                    {
                        string strDataValue = string.Empty;

                        // A missing or empty input yields an empty string, and any other value is
                        // trimmed before validation.
                        if (!string.IsNullOrEmpty(formCollection[formModelPrefix + "." + mdc.FieldId]))
                            strDataValue = formCollection[formModelPrefix + "." + mdc.FieldId].Trim();

                        // The pattern is tested even on an empty value, so an optional column
                        // whose pattern rejects "" still fails when left blank.
                        if (!string.IsNullOrEmpty(mdc.RegularExpression))
                        {
                            var re = new Regex(mdc.RegularExpression);
                            if (!re.IsMatch(strDataValue))
                            {
                                // Each failure adds two entries: a "*" marker under the
                                // val-prefixed field key and a readable message under
                                // "StatusMessage", with "Invalid" used when no text is configured.
                                ModelState.AddModelError(_validatePrefix + formModelPrefix + "." + mdc.FieldId, "*");
                                ModelState.AddModelError("StatusMessage", string.IsNullOrEmpty(mdc.RegularExpressionErrorMessage) ? "Invalid" : mdc.RegularExpressionErrorMessage);
                            }
                        }
                        if (mdc.Mandatory && string.IsNullOrEmpty(strDataValue))
                        {
                            ModelState.AddModelError(_validatePrefix + formModelPrefix + "." + mdc.FieldId, "*");
                            // With no configured text, the resource template is filled with the
                            // column header.
                            ModelState.AddModelError("StatusMessage", string.IsNullOrEmpty(mdc.RequiredErrorMessage) ? string.Format(Resources.MasterDataResource.m_Required, mdc.DisplayHeader) : mdc.RequiredErrorMessage);
                        }

                        if (mdc.DisplayAs.Equals(DisplayAs.CheckBox))
                        {
                            // Browsers post "on" for a ticked box and nothing for an unticked one,
                            // so "on" in any case becomes "True" and everything else becomes
                            // "False". This runs after the Mandatory test, so an unticked
                            // mandatory box is rejected.
                            strDataValue = string.IsNullOrEmpty(strDataValue) ? false.ToString() : strDataValue.Equals("on", StringComparison.OrdinalIgnoreCase) ? true.ToString() : false.ToString();
                        }
                        // Stored under the column Name, which LoadPickupList reads back, so a form
                        // shown again keeps the posted selections.
                        masterDataEntity.Properties.Add(mdc.Name, string.IsNullOrEmpty(strDataValue) ? string.Empty : strDataValue);
                    }

                    // Any error added during validation blocks the save, and the form is shown
                    // again below with the entered values.
                    if (ModelState.IsValid)
                    {
                        if (string.IsNullOrEmpty(identifier))
                        {
                            if (!string.IsNullOrEmpty(masterDataElement.CreatePrivilege))
                            {
                                Context.SetPrivilegeContext(masterDataElement.CreatePrivilege);
                            }
                            // For a new record the service assigns and returns the identifier,
                            // which is stored back on the entity.
                            masterDataEntity.Identifier = MasterDataServiceProxy.CreateMasterDataDetails(masterDataEntity);
                            // Stored in TempData because the redirect below ends this request, and
                            // MasterDataList shows the message.
                            TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.MasterDataResource.s_MasterDataDetails_Save, masterDataName.EndsWith("Details", StringComparison.OrdinalIgnoreCase) ? masterDataName.Replace("Details", "") : masterDataName);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(masterDataElement.UpdatePrivilege))
                            {
                                Context.SetPrivilegeContext(masterDataElement.UpdatePrivilege);
                            }
                            MasterDataServiceProxy.UpdateMasterDataDetails(masterDataEntity);
                            TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.MasterDataResource.s_MasterDataDetails_Update, masterDataName.EndsWith("Details", StringComparison.OrdinalIgnoreCase) ? masterDataName.Replace("Details", "") : masterDataName);
                        }
                        // Redirects after a successful save, so refreshing the list page does not
                        // repost the form.
                        return RedirectToAction("MasterDataList", new { Id = masterDataName });
                    }
                }
                catch (MasterDataException e)
                {
                    ExceptionService.HandleException(e, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Save;
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    status = Resources.MasterDataResource.e_MasterDataDetails_Save;
                }
                catch (UnauthorizedAccessException ue)
                {
                    ExceptionService.HandleException(ue, policyName);
                    status = Resources.MasterDataResource.a_MasterDataDetails_Save;
                }
            }
            else
            {
                status = Resources.MasterDataResource.e_SaveDetails;
                masterDataEntity = new GenericMasterData();
            }

            // Restores the form state for the failure path. The mode follows the posted identity,
            // so a failed edit stays in edit mode.
            ViewData["FormMode"] = string.IsNullOrEmpty(identifier) ? CurrentFormMode.Add : CurrentFormMode.Edit;
            ViewData[_modelPrefix] = masterDataEntity;
            ViewData["MasterDataIdentity"] = identifier;
            ViewData["MasterDataName"] = masterDataName;
            if (!string.IsNullOrEmpty(status))
            {
                ModelState.AddModelError("StatusMessage", status);
            }
            LoadPickupList(masterDataName, masterDataEntity);
            return View();

        }
    }
    #endregion
}
