/*
 * Lists, creates, edits and deletes table sources for the current tenant through MVC actions
 * backed by service proxies. Index and GetTableSources read shallow id/name pairs, and Index also
 * shows messages that other actions left in TempData before redirecting to it. The POST
 * ManageTableSources validates the input, fills the query-source dropdown, then either links or
 * creates a data source for a new table source or merges posted values into the stored one, saves,
 * and redirects. DeleteSource refuses when reports use the source, and otherwise removes it and an
 * unused linked data source inside one transaction scope. The dropdown helpers put a "-1"
 * placeholder first, which validation treats as no choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.Library;

using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using System.Data.SqlClient;
using NorbeVex.Model;
using System.Transactions;
using NorbeVex.Reporting.DataSources.ServiceProxies;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;
using NorbeVex.ReportBuilder.ServiceProxies;
using NorbeVex.View;
using NorbeVex.ChartBuilder.ServiceProxies;

namespace TormeLia.Controllers
{
    public class TableSourcesController : CelloController
    {
        /// <summary>
        /// Throws ArgumentException for a null or empty viewObjectId. An empty tableSourceId is
        /// stored in ViewData as null, and FillTableSources turns it into the "-1" placeholder
        /// selection.
        /// </summary>
        public PartialViewResult GetTableSources(string viewObjectId, string tableSourceId)
        {
            if (string.IsNullOrEmpty(viewObjectId))
            {
                throw new ArgumentException(Resources.TableSourceResources.e_ViewObjectId_Missing);
            }
            ViewData[@"viewObjectId"] = viewObjectId;
            ViewData[@"tableSourceId"] = string.IsNullOrEmpty(tableSourceId) ? null : tableSourceId;
            FillTableSources(tableSourceId);
            return PartialView();
        }

      
        public ActionResult Index()
        {
            IEnumerable<TableSource> tableSources;
            // ManageTableSources and DeleteSource store their outcome in TempData before
            // redirecting here. Copying it into ModelState under "Success" and "Error" lets the
            // view show it. ModelState itself does not survive a redirect.
            if (TempData["Success"] != null)
            {
                ModelState.AddModelError("Success", TempData["Success"].ToString());
            }
            if (TempData["Error"] != null)
            {
                ModelState.AddModelError("Error", TempData["Error"].ToString());
            }
            var sources = TableSourceProxy.GetShallowSources(UserIdentity.TenantID);
            // Only Identifier and Name are set on each TableSource; the list comes from the
            // shallow id/name dictionary.
            tableSources = sources.Select(t => new TableSource() { Identifier = t.Key, Name = t.Value });
            return View(tableSources);
        }

        /// <summary>
        /// to fill query source dropdown
        /// </summary>
        /// <param name="queryId"></param>
        private void FillQuerySources(string queryId = null)
        {
            // Puts the "-1" placeholder first, then every query detail keyed by its id. A null or
            // empty result leaves only the placeholder, and a missing queryId selects the
            // placeholder.
            Dictionary<string, string> sourceValues = QueryDetailsProxy.GetShallowQueryDetails(UserIdentity.TenantID);
            Dictionary<string, string> newList = new Dictionary<string, string>() { { @"-1", @"--Choose A QuerySource--" } };
            if (sourceValues != null && sourceValues.Count > 0)
            {
                foreach (var values in sourceValues)
                {
                    newList.Add(values.Key, values.Value);
                }
            }
            if (string.IsNullOrEmpty(queryId))
            {
                queryId = "-1";
            }
            ViewData[@"dataSources"] = new SelectList(newList, @"Key", @"Value", queryId);
        }

        /// <summary>
        /// Validation and the dropdown fill run before the ModelState check, so an invalid post is
        /// redisplayed with all errors and the chosen query source still selected.
        /// </summary>
        public ActionResult ManageTableSources(TableSource tableSource)
        {
            ViewData["tableSource"] = tableSource;
            ValidateTableSource(tableSource);
            if (tableSource.DataSourceValues != null && !string.IsNullOrEmpty(tableSource.DataSourceValues.SourceContentId))
            {
                FillQuerySources(tableSource.DataSourceValues.SourceContentId);
            }
            else
            {
                FillQuerySources();
            }
            if (!ModelState.IsValid)
            {
                return View();
            }
            // tblSource starts as the posted object. In the update branch it is replaced by the
            // stored copy, which is then what the catch path redisplays.
            var tblSource = tableSource;
            try
            {
                if (string.IsNullOrEmpty(tableSource.Id))
                {
                    //add new TableSource
                    tblSource.TenantId = UserIdentity.TenantID;
                    // May replace DataSourceValues with an existing or newly added data source.
                    // The following lines stamp audit fields and Status on both the table source
                    // and that data source, which relies on validation having seen a non-null
                    // DataSourceValues.
                    CheckAndAddDataSource(tableSource, tblSource);
                    tblSource.CreatedBy = tblSource.DataSourceValues.UpdatedBy = UserIdentity.UserId;
                    tblSource.CreatedOn = tblSource.DataSourceValues.UpdatedOn = DateTime.Now;
                    tblSource.Status = tblSource.DataSourceValues.Status = true;
                }
                else
                {
                    //Update TableSouce Details
                    tblSource = (TableSource)TableSourceProxy.GetSource(tableSource.Id, UserIdentity.TenantID);
                    if (tblSource == null)
                    {
                        ModelState.AddModelError("Error", Resources.TableSourceResources.e_Invalid_TableSource);
                        return View();
                    }
                    // Copies posted form values onto the stored entity, excluding the listed
                    // properties, so the request cannot change the id, tenant or audit fields.
                    TryUpdateModel(tblSource, null, null, new[] { "Id", "TenantId", "CreatedBy", "CreatedOn", "UpdatedBy", "UpdatedOn" });
                    tblSource.DataSourceValues.UpdatedBy = tblSource.UpdatedBy = UserIdentity.UserId;
                    tblSource.DataSourceValues.UpdatedOn = tblSource.UpdatedOn = DateTime.Now;
                }
                // An empty Id here means the add branch ran, and AddSource returns the new id.
                // Only the TempData message reaches Index after the redirect.
                if (string.IsNullOrEmpty(tblSource.Id))
                {
                    tblSource.Id = TableSourceProxy.AddSource(tblSource);
                    ModelState.AddModelError("Success", Resources.TableSourceResources.m_TableSourceUpdate);
                    TempData["Success"] = Resources.TableSourceResources.m_TableSourceSave;
                    return RedirectToAction("Index");
                }
                // The return value is treated as an affected count. Zero adds an error and falls
                // through to redisplay the form.
                bool status = TableSourceProxy.UpdateSource(tblSource) > 0;
                if (!status)
                {
                    ModelState.AddModelError("Error", Resources.TableSourceResources.e_TableSourceUpdate);
                }
                else
                {
                    ModelState.AddModelError("Success", Resources.TableSourceResources.m_TableSourceUpdate);
                    TempData["Success"] = Resources.TableSourceResources.m_TableSourceSave;
                    return RedirectToAction("Index");
                }
            }
            catch (DuplicateDataSourceNameException duplicateDataSourceEx)
            {

                ModelState.AddModelError("Error", duplicateDataSourceEx.Message);
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error", ex.Message);
            }
            // On failure the form is redisplayed with tblSource and its selected query source,
            // which dereferences DataSourceValues.
            ViewData["tableSource"] = tblSource;
            FillQuerySources(tblSource.DataSourceValues.SourceContentId);
            return View();
        }

        /// <summary>
        /// To validate user input data
        /// </summary>
        /// <param name="tableSource"></param>
        private void ValidateTableSource(TableSource tableSource)
        {
            // Each check adds its own keyed error instead of returning early, so one post reports
            // every problem at once.
            if (tableSource == null)
            {
                ModelState.AddModelError("InvalidTableSource", Resources.TableSourceResources.e_Invalid_TableSource);
            }
            else
            {
                if (string.IsNullOrEmpty(tableSource.Name))
                {
                    ModelState.AddModelError("EmptyTableSourceName", Resources.TableSourceResources.e_Invalid_Table_Source_Name);
                }
                // "-1" is the placeholder value from FillQuerySources, so leaving the dropdown on
                // it counts as no data source chosen.
                if (tableSource.DataSourceValues == null || string.IsNullOrEmpty(tableSource.DataSourceValues.SourceContentId) || tableSource.DataSourceValues.SourceContentId == "-1")
                {
                    ModelState.AddModelError("InvalidDataSource", Resources.TableSourceResources.e_Invalid_DataSource);
                }
                // Name and description are each limited to 50 characters. For example, a
                // 51-character name adds LengthySourceName, while exactly 50 passes.
                if (!string.IsNullOrEmpty(tableSource.Name) && tableSource.Name.Length > 50)
                {
                    ModelState.AddModelError("LengthySourceName", Resources.TableSourceResources.e_Table_Source_Name_lengthy);
                }
                if (!string.IsNullOrEmpty(tableSource.Description) && tableSource.Description.Length > 50)
                {
                    ModelState.AddModelError("LengthySourceDesc", Resources.TableSourceResources.Table_Source_Description_lengthy);
                }
            }
        }

        /// <summary>
        /// To add query source
        /// </summary>
        /// <param name="tableSource"></param>
        /// <param name="tblSource"></param>
        private void CheckAndAddDataSource(TableSource tableSource, TableSource tblSource)
        {
            // Reuses an existing data source for the chosen query content id, or else creates one.
            // Returns without changes when no content id is present.
            if (tblSource.DataSourceValues == null || string.IsNullOrEmpty(tblSource.DataSourceValues.SourceContentId))
            {
                return;
            }
            var dataSources = DataSourceProxy.GetSourcesByContentId(tblSource.DataSourceValues.SourceContentId, UserIdentity.TenantID);
            if (dataSources != null && dataSources.Count > 0)
            {
                // When several data sources share the content id, the first entry of the values
                // list is linked.
                tblSource.DataSourceValues = (DataSource)dataSources.Values.ToList()[0];
                tblSource.DataSourceId = tblSource.DataSourceValues.Id;
            }
            else
            {
                // The query list is fetched again only to name the new data source. If the chosen
                // id is not among its keys, the indexer below throws KeyNotFoundException, and
                // ManageTableSources' general catch turns that into a model error.
                var dictQuerySources = QueryDetailsProxy.GetShallowQueryDetails(UserIdentity.TenantID);
                if (dictQuerySources == null || dictQuerySources.Count < 1)
                {
                    ModelState.AddModelError("Error", Resources.TableSourceResources.e_Invalid_DataSource);
                    return;
                }
                DataSource source = new DataSource
                {
                    SourceContentId = tableSource.DataSourceValues.SourceContentId,
                    SourceTypeId = "35782E2D-8FE9-4444-8C8D-D5F77855BE29",
                    Status = true,
                    TenantId = UserIdentity.TenantID,
                    CreatedBy = UserIdentity.UserId,
                    CreatedOn = DateTime.Now,
                    Name = dictQuerySources[tableSource.DataSourceValues.SourceContentId],
                    DataSourceContent = null
                };
                // AddSource returns the stored id. The table source then references the data
                // source both by DataSourceId and by the object itself.
                source.Id = DataSourceProxy.AddSource(source);
                tblSource.DataSourceId = source.Id;
                tblSource.DataSourceValues = source;
            }
        }

        [HttpGet]
        public ActionResult ManageTableSources(string sourceId)
        {
            // With no sourceId, a blank add form is shown with the placeholder selected.
            if (string.IsNullOrEmpty(sourceId))
            {
                FillQuerySources();
                return View();
            }
            TableSource source;

            try
            {
                // A missing source or one without an Id shows e_GetTableSource as a status message
                // instead of throwing.
                source = (TableSource)TableSourceProxy.GetSource(sourceId, UserIdentity.TenantID);
                if (source == null || string.IsNullOrEmpty(source.Id))
                {
                    ViewData["statusMessage"] = Resources.TableSourceResources.e_GetTableSource;
                    FillQuerySources();
                    return View();
                }
                ViewData["tableSource"] = source;
                if (source.DataSourceValues != null && !string.IsNullOrEmpty(source.DataSourceValues.SourceContentId))
                {
                    FillQuerySources(source.DataSourceValues.SourceContentId);
                }
                else
                {
                    FillQuerySources();
                }
            }
            catch (DataSourceException dataEx)
            {
                // Data source and argument failures are reported as "prefix : detail", using
                // e_GetTableSource as the prefix. Any other exception type propagates.
                string errorMessage = string.Format("{0} : {1}", Resources.TableSourceResources.e_GetTableSource, dataEx.Message);
                ViewData["statusMessage"] = errorMessage;
                ModelState.AddModelError("statusMessage", errorMessage);
            }
            catch (ArgumentException ex)
            {
                string errorMessage = string.Format("{0} : {1}", Resources.TableSourceResources.e_GetTableSource, ex.Message);
                ViewData["statusMessage"] = errorMessage;
                ModelState.AddModelError("statusMessage", errorMessage);
            }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteSource(string sourceId)
        {
            try
            {
                if (string.IsNullOrEmpty(sourceId))
                {
                    TempData["Error"] = Resources.TableSourceResources.e_InvalidSource;
                    return RedirectToAction("Index");
                }
                // Deletion is refused while any report for this tenant is linked to the source id.
                var reportList = ReportProxy.GetAllReportsBySourceId(UserIdentity.TenantID, sourceId);
                if(reportList!=null && reportList.Count>0)
                {
                    TempData["Error"] = Resources.TableSourceResources.e_SourceLinksFound;
                    return RedirectToAction("Index");
                }

                var source = (TableSource)TableSourceProxy.GetSource(sourceId,UserIdentity.TenantID);
                if (source == null)
                {
                    TempData["Error"] = Resources.TableSourceResources.e_Invalid_TableSource;
                    return RedirectToAction("Index");
                }
                // The data sources sharing the table source's content id are read before the
                // transaction starts. A table source without DataSourceValues leaves the list
                // null, so only the table source is deleted.
                Dictionary<string,IObjectSource> dataSourceList=null;
                if(source.DataSourceValues != null)
                {
                    dataSourceList = DataSourceProxy.GetSourcesByContentId(source.DataSourceValues.SourceContentId, UserIdentity.TenantID);
                }
                // Opens or joins an ambient ReadCommitted transaction. Work that enlists in it
                // rolls back at dispose unless Complete is called.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    List<string> listDataSourcesToDelete = new List<string>();
                    // The linked data source is queued for deletion only when exactly one data
                    // source uses the content id, its id matches DataSourceId ignoring case, and
                    // no chart uses it. A shared or charted data source is kept.
                    if (dataSourceList != null && dataSourceList.Count==1)
                    {
                       
                        foreach (var tmpSource in dataSourceList)
                        {
                            var charts = ChartDetailsProxy.GetChartsBySourceId(tmpSource.Value.Id, tmpSource.Value.TenantId);
                            if (!tmpSource.Value.Id.Equals(source.DataSourceId, StringComparison.OrdinalIgnoreCase) || (charts!=null && charts.Count >= 1))
                            {
                                continue;
                            }
                            if (!listDataSourcesToDelete.Contains(tmpSource.Key))
                            {
                                listDataSourcesToDelete.Add(tmpSource.Key);
                            }
                        }
                    }
                    // The queued data sources are deleted only after the table source delete
                    // reports at least one affected row, inside the same scope.
                    if (TableSourceProxy.DeleteSource(sourceId, UserIdentity.TenantID) > 0)
                    {
                        foreach (var dataSourceToDelete in listDataSourcesToDelete)
                        {
                            DataSourceProxy.DeleteSource(dataSourceToDelete, UserIdentity.TenantID);
                        }
                        scope.Complete();
                        TempData["Success"] = Resources.TableSourceResources.m_TableSourceDelete;
                        return RedirectToAction("Index");
                    }
                    // When nothing was deleted, the scope is still completed and control falls
                    // through to redirect to Index with no message.
                    scope.Complete();
                }
                
            }
            catch (DataSourceException ex)
            {
                // Only DataSourceException and ArgumentException become a TempData error; other
                // exceptions propagate out of the action.
                TempData["Error"] = ex.Message;                
            }
            catch (ArgumentException ex)
            {
                TempData["Error"] = ex.Message;
            }
            return RedirectToAction("Index");
        }


        /// <summary>
        /// To fill the tableSources
        /// </summary>
        /// <param name="tableSourceId"></param>
        private void FillTableSources(string tableSourceId = null)
        {
            // Same placeholder-first pattern as FillQuerySources. An empty tableSourceId selects
            // "-1", and the result is stored under "TableSourcesList".
            var tableSources = TableSourceProxy.GetShallowSources(UserIdentity.TenantID);
            var newSourceList = new Dictionary<string, string>() { { @"-1", @"--Choose A Table Source --" } };
            foreach (var source in tableSources)
            {
                newSourceList.Add(source.Key, source.Value);
            }
            tableSourceId = string.IsNullOrEmpty(tableSourceId) ? "-1" : tableSourceId;
            ViewData["TableSourcesList"] = new SelectList(newSourceList, @"Key", @"Value", tableSourceId);
        }
    }
}
