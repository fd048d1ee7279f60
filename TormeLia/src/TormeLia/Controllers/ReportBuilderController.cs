/*
 * Serves the report designer and viewer pages. Its actions list, create, update and delete reports
 * and their report objects (table, text, image, chart), return source and column metadata as JSON,
 * render table results as HTML markup, and export reports to PDF files. Every proxy call is scoped
 * by the TenantId field, which is set when the controller instance is created. Report objects are
 * told apart by the four type-id constants, compared after ToUpperInvariant in most switches.
 * DeleteReport and PrintView hand messages to Index through TempData, while the viewer builds its
 * model through GetReportViewModelForReport before running objects through ExecuteReportObject,
 * ExecutePagedReport or the PDF exports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using NorbeVex.ChartBuilder;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.ChartBuilder.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;
using NorbeVex.ReportBuilder.Model;
using NorbeVex.ReportBuilder.Model.ViewModels;
using NorbeVex.ReportBuilder.ServiceContracts;
using NorbeVex.ReportBuilder.ServiceProxies;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.ServiceProxies;
using NorbeVex.Util.Library.Export;
using NorbeVex.View;
using TormeLia.Models;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Resources;


namespace TormeLia.Controllers
{
    /// <summary>
    /// Controller class for managing and showing reports
    /// </summary>
    public class ReportBuilderController : CelloController
    {
        #region Constants & Readonly Variables

        /// <summary>
        /// Default Policy
        /// </summary>
        private const string DefaultPolicy = "ReportingExceptionLogger";

        /// <summary>
        /// ReportObject Type ID for Table
        /// </summary>
        private const string TableReportObject = "A0DFECED-33F3-4DE1-91C4-3203E5EB2194";

        /// <summary>
        /// ReportObject Type ID for Text
        /// </summary>
        private const string TextReportObject = "AE02E1E0-F37A-41B9-8098-64C9E71360C1";

        /// <summary>
        /// ReportObject Type ID for Image
        /// </summary>
        private const string ImageReportObject = "5A3B3969-F960-4B1F-B9DD-9DE2A776AEA5";

        /// <summary>
        /// ReportObject Type ID for Chart
        /// </summary>
        private const string ChartReportObject = "35F17E82-DC46-491F-A6E2-A874258DC135";

        /// <summary>
        /// Gets the error status.
        /// </summary>
        /// <value>
        /// The error status.
        /// </value>
        private static string ErrorStatus
        {
            get
            {
                // DeleteReportObject returns this value under the err key both when nothing was
                // deleted and when the proxy throws, so the client gets the same text for either
                // case.
                return "Error";
            }
        }

        /// <summary>
        /// Gets the success status.
        /// </summary>
        /// <value>
        /// The success status.
        /// </value>
        private static string SuccessStatus
        {
            get
            {
                // DeleteReportObject returns this value under the suc key, and only when the proxy
                // reports at least one deleted row.
                return "Success";
            }
        }
        #endregion

        /// <summary>
        /// Resolved once per controller instance from TenantContext. Every report, source, chart
        /// and column proxy call below passes it, and ManageReport, ManageReportObject and
        /// SaveTableResultColumns overwrite any posted tenant id with it before saving.
        /// </summary>
        private string TenantId = TenantContext.GetTenantId("_ReportBuilder");

        /// <summary>
        /// Returns the PartialViewResult for ReportDetailPartialView
        /// </summary>
        /// <returns>
        /// PartialViewResult
        /// </returns>
        public PartialViewResult AddReport()
        {
            // Returns the empty report-details form used to create a report; no data is loaded and
            // no ViewData is set.
            return PartialView("ReportDetailPartialView");
        }

        /// <summary>
        /// Loads all the Reports Defined So far and Displays it.
        /// </summary>
        /// <returns>
        /// ActionResult
        /// </returns>
        public ActionResult Index()
        {
            try
            {
                // DeleteReport and PrintView store their messages in TempData and redirect here.
                // Copying them into ModelState under the keys "Error" and "Success" lets the view
                // show them, and appending string.Empty turns the stored object into a string
                // without calling ToString on a possible null.
                if (TempData["Error"] != null)
                {
                    ModelState.AddModelError("Error", TempData["Error"] + string.Empty);
                }
                if (TempData["Success"] != null)
                {
                    ModelState.AddModelError("Success", TempData["Success"] + string.Empty);
                }

                // The view receives null rather than an empty list when the tenant has no reports,
                // so it only has to test for null.
                Dictionary<string, Report> reportDict = ReportProxy.GetAllReports(TenantId);
                ViewData["ReportList"] = (reportDict != null && reportDict.Count > 0 ? reportDict.Values.ToList() : null);

                return View();
            }
            catch (ReportBuilderException be)
            {
                // Only ReportBuilderException is handled; any other exception from the proxy
                // leaves the action. The message is added under the empty key, so it is a
                // model-level error rather than one tied to a field.
                ModelState.AddModelError(string.Empty, be.Message);
                ExceptionService.HandleException(be, DefaultPolicy);

                return View();
            }
           
        }

        /// <summary>
        /// This method will take the reportId as input and will get the report associated with the id and will render as a report as the output.
        /// </summary>
        /// <param name="reportId">
        /// The report id which will be used to identify the approprate report.
        /// </param>
        /// <returns>
        /// ActionResult with ReportDetails
        /// </returns>
        public ActionResult ReportDesigner(string reportId)
        {
            // Without an id there is nothing to design, so the user goes back to the report list.
            if (string.IsNullOrEmpty(reportId))
            {
                return RedirectToAction("Index");
            }

            // Only the shallow report detail is placed in ViewData; the report objects with their
            // attached sources are served separately by GetReport.
            ViewData["report"] = ReportProxy.GetShallowReportDetail(reportId, TenantId);
            ViewData["reportId"] = reportId;
            return View();
        }

        /// <summary>
        /// This method, will return the details of the report based on the reportid
        /// </summary>
        /// <param name="reportId">Report Id</param>
        /// <returns>
        /// JSON with Report Details
        /// </returns>
        [HttpPost]
        public JsonResult GetReport(string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
            {
                // Returning null from an MVC action yields an empty response, so the client gets
                // no JSON body at all for a missing id.
                return null;
            }

            Report r = null;

            try
            {
                // Only DataSourceException is caught here. Its message comes back as a plain JSON
                // string starting with "Error" directly followed by the message, not as an object
                // with an err key, so the caller has to inspect the string.
                r = ReportProxy.GetReport(reportId, TenantId);
            }
            catch (DataSourceException e)
            {
                return Json("Error" + e.Message);
            }

            if (r != null && r.ReportObjects != null && r.ReportObjects.Count > 0)
            {
                // Each report object that names a source gets its full source loaded so the
                // designer can show it without further requests.
                foreach (var ro in r.ReportObjects)
                {
                    // Objects not yet bound to a source are left as they came from the proxy.
                    if (string.IsNullOrEmpty(ro.Value.SourceId))
                    {
                        continue;
                    }
                    // The stored type id is upper-cased so it matches the upper-case constants
                    // whatever case it was saved in.
                    switch (ro.Value.TypeId.ToUpperInvariant())
                    {
                        case TableReportObject://Table
                            {
                                // Table objects carry their table source, including whatever the
                                // proxy attaches to it.
                                ro.Value.SourceObject = TableSourceProxy.GetSource(ro.Value.SourceId, TenantId);
                                break;
                            }
                        case TextReportObject:
                            {
                                ro.Value.SourceObject = TextSourceProxy.GetSource(ro.Value.SourceId, TenantId);
                                break;
                            }
                        // Chart and image objects have their source object cleared, so the JSON
                        // for them carries only the SourceId. Type ids matching no case keep
                        // whatever SourceObject the proxy returned.
                        case ChartReportObject://Chart
                            {
                                ro.Value.SourceObject = null;
                                break;
                            }
                        case ImageReportObject://Image
                            {
                                ro.Value.SourceObject = null;
                                break;
                            }
                    }
                }
            }

            // DenyGet matches the HttpPost attribute on this action; a GET would be refused by
            // Json anyway.
            return Json(r, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// This is the controller method.
        /// Used to load the available Chart Sources and add them to the ChartDataSources ViewData
        /// </summary>
        /// <param name="selectedChartId">Chart Id</param>
        private void GetChartsList(string selectedChartId)
        {
            // Builds the chart drop-down used by the ReportObject partial view and stores it in
            // ViewData["ChartDataSources"]. The key "-1" is the placeholder entry that stands for
            // no chart chosen.
            Dictionary<string, string> charts = ChartDetailsProxy.GetAllChartsList(TenantId);

            Dictionary<string, string> chartList = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(selectedChartId))
            {
                // With no chart chosen, "-1" becomes the selected value, so the placeholder entry
                // is shown as selected.
                selectedChartId = "-1";
            }

            if (charts != null && charts.Count > 0)
            {
                // The placeholder goes first, followed by each chart id with its display name in
                // the order the proxy returns them.
                chartList.Add("-1", "--Choose A Chart Source--");
                foreach (var chart in charts)
                {
                    chartList.Add(chart.Key, chart.Value);
                }
            }
            else
            {
                // With no charts available, the list holds only a placeholder telling the user so.
                chartList.Add("-1", "--No Chart Sources Available--");
            }

            // The SelectList uses the dictionary Key as the option value and Value as its text,
            // preselecting selectedChartId.
            ViewData["ChartDataSources"] = new SelectList(chartList, "Key", "Value", selectedChartId);
        }

        /// <summary>
        /// Gets the available data sources and returns as JSON
        /// </summary>
        /// <param name="dataSourceId">
        /// The id of the datasource for which the details need to be gotten.
        /// </param>
        /// <returns>
        /// Collection of Data Sources object as JSON
        /// </returns>
        public JsonResult GetDataSource(string dataSourceId)
        {
            try
            {
                // The response is a list read by position: element 0 is the data source and
                // element 1, when present, is its content deserialized from the stored Content
                // string into a SourceContentViewModel.
                DataSource dataSource = (DataSource)DataSourceProxy.GetSource(dataSourceId, TenantId);
                List<object> lst = new List<object>();
                if (dataSource != null)
                {
                    lst.Add(dataSource);
                }
                SourceContentViewModel contentViewModel = null;
                if (dataSource.DataSourceContent != null && !string.IsNullOrEmpty(dataSource.DataSourceContent.Content))
                {
                    contentViewModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(dataSource.DataSourceContent.Content);
                    lst.Add(contentViewModel);
                }
                return Json(lst, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                // Any failure, including a missing source or content that cannot be deserialized,
                // is reported as the same resource message under err.
                return Json(new
                {
                    err = ReportBuilderResource.e_GetDataSource
                }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Gets all the existing Data Sources and sends it as JSON ignoring the dates and other non-needed attributes
        /// </summary>
        /// <returns>JSON result that carries the result</returns>
        public JsonResult GetAllDataSources()
        {
            try
            {
                // Each source is reduced to its id (key) and name (val) so the client gets a
                // compact list for a picker.
                Dictionary<string, IObjectSource> allSources = DataSourceProxy.GetAllSources(TenantId);
                var sources = from dataSource in allSources
                              select new
                              {
                                  key = dataSource.Key,
                                  val = dataSource.Value.Name
                              };

                return Json(sources.ToArray(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                // Any exception from the proxy yields the fetch error message instead of a list.
                return Json(new
                {
                    err = ReportBuilderResource.e_FetchDataSource
                }, JsonRequestBehavior.AllowGet);
            }
        }



        /// <summary>
        /// Gets the available table sources and returns as JSON
        /// </summary>
        /// <param name="sourceId">
        /// The id of the datasource for which the details need to be gotten.
        /// </param>
        /// <returns>
        /// Collection of Data Sources object as JSON
        /// </returns>
        public JsonResult GetTableSource(string sourceId)
        {
            try
            {
                // The result is a two-element array read by position: the table source, then its
                // deserialized content model, or null when there is none.
                TableSource tableSource = (TableSource)TableSourceProxy.GetSource(sourceId, TenantId);
                SourceContentViewModel contentViewModel = null;
                // Each level is checked before deserializing, because a table source may have no
                // data source values, no content record or empty content; in any of these cases
                // element 1 stays null.
                if (tableSource.DataSourceValues != null && tableSource.DataSourceValues.DataSourceContent != null && !string.IsNullOrEmpty(tableSource.DataSourceValues.DataSourceContent.Content))
                {
                    contentViewModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(tableSource.DataSourceValues.DataSourceContent.Content);
                    
                }

                object[] obj = { tableSource, contentViewModel };

                return Json(obj, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                // Any exception, such as the cast to TableSource failing, becomes the fetch error
                // message under err.
                return Json(new
                {
                    err = ReportBuilderResource.e_FetchTableSource
                }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Gets the possible columns for the given data source and stores them to the TableSourceColumns table.
        /// </summary>
        /// <param name="reportObjectId">Report Object Id for which the columns need to be defined</param>
        /// <param name="sourceId">Source Id of Table or Chart type</param>
        /// <param name="reportId">Report Id for which the Columns needs to be fo defined</param>
        /// <param name="reportObjectType">Report object Type Id</param>
        /// <returns>JSON result for TableResultColumns</returns>
        public JsonResult GetColumns(string reportId, string reportObjectId, string sourceId, string reportObjectType)
        {
           
            // All three ids are checked before any proxy call, each with its own error message, so
            // the client learns which one was missing. reportId itself is not checked here.
            if (string.IsNullOrEmpty(reportObjectId))
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportIdEmpty
                }, JsonRequestBehavior.DenyGet);
            }

            if (string.IsNullOrEmpty(sourceId))
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportSourceIdMissing
                }, JsonRequestBehavior.DenyGet);
            }
            if (string.IsNullOrEmpty(reportObjectType))
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportObjectTypeIdMissing
                }, JsonRequestBehavior.DenyGet);
            }

            SourceContentViewModel contentViewModel = null;
            DataSource dataSource = null;
            try
            {
                //Check if records exist in the TableResultColumns table for the given report, reportobject and source
                Dictionary<string, TableResultColumns> trCols = TableSourceProxy.GetTableResultColumns(reportId, reportObjectId, sourceId, TenantId);

                // Saved columns for this report, object and source take precedence and are
                // returned as stored, skipping all metadata lookups below. Only
                // DataSourceException from this lookup is turned into an err response.
                if (trCols != null && trCols.Count>0)
                {
                    return Json(trCols.Values.ToList(), JsonRequestBehavior.DenyGet);
                }
            }
            catch (DataSourceException de)
            {
                return Json(new
                {
                    err = de.Message
                }, JsonRequestBehavior.DenyGet);                
            }

            // Resolves the DataSource whose query describes the columns. A table object uses its
            // source's DataSourceValues, which must have a SourceContentId. A chart object goes
            // through its chart details to the chart's data source. Any other type, such as text
            // or image, returns the invalid-source error.
            switch (reportObjectType.ToUpperInvariant())
            {
                case TableReportObject:
                    {
                        TableSource tableSource = (TableSource)TableSourceProxy.GetSource(sourceId, TenantId);
                        if (tableSource != null && tableSource.DataSourceValues != null)
                        {
                            if (!string.IsNullOrEmpty(tableSource.DataSourceValues.SourceContentId))
                            {
                                dataSource = tableSource.DataSourceValues;
                            }
                            else
                            {
                                return Json(new
                                {
                                    err = TableSourceResources.e_InvalidSource
                                }, JsonRequestBehavior.DenyGet);
                            }
                        }
                        else
                        {
                            return Json(new
                            {
                                err = TableSourceResources.e_InvalidSource
                            }, JsonRequestBehavior.DenyGet);
                        }
                        break;
                    }
                case ChartReportObject:
                    {
                        ChartDetails chartDetails = ChartDetailsProxy.GetChartDetails(sourceId, TenantId);
                        if (chartDetails != null && !string.IsNullOrEmpty(chartDetails.ChartSourceId))
                        {
                            // The chart's data source is loaded by ChartSourceId and cast to
                            // DataSource; the cast throws if the proxy returns another source
                            // type, and nothing in this method catches it.
                            dataSource = (DataSource)DataSourceProxy.GetSource(chartDetails.ChartSourceId, TenantId);
                        }
                        else
                        {
                            return Json(new
                            {
                                err = TableSourceResources.e_InvalidSource
                            }, JsonRequestBehavior.DenyGet);

                        }
                        break;
                    }
                default:
                    {
                        return Json(new
                        {
                            err = TableSourceResources.e_InvalidSource
                        }, JsonRequestBehavior.DenyGet);                        
                    }
            }

            // Starts empty, so any path that finds no metadata ends with the e_GetColumn error at
            // the bottom.
            List<string> stringColumnList = new List<string>();

            // Prefers the serialized content model when the data source has non-empty content;
            // otherwise it falls back to the stored SourceContentId and SourceTypeId.
            if (dataSource != null && dataSource.DataSourceContent != null && !string.IsNullOrEmpty(dataSource.DataSourceContent.Content))
            {
                contentViewModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(dataSource.DataSourceContent.Content);

                // Query parameters become a name-to-value dictionary. For example, parameters
                // Region=North and Year=X give {Region: North, Year: X}. ToDictionary throws on a
                // repeated ParamName, and that exception is not caught in this method.
                Dictionary<string, string> parameterList = contentViewModel.parameters.Select(p => new
                {
                    key = p.ParamName,
                    val = p.ParamValue
                }).ToDictionary(t => t.key, t => t.val);

                // The content type id is compared exactly as stored, without upper-casing. A
                // built-in query is looked up by its content id and tenant, while custom queries
                // and stored procedures pass their text plus the parameter dictionary. All three
                // name the "ApplicationConnectionString" connection. An unmatched type leaves the
                // column list empty.
                switch (contentViewModel.SourceContentTypes)
                {
                    case "35782E2D-8FE9-4444-8C8D-D5F77855BE29": //Built In Query
                        {
                            stringColumnList = QueryMetaDataProxy.GetColumnMetaDataForBuiltInQuery(contentViewModel.SourceContent_Id, "ApplicationConnectionString", TenantId);

                            break;
                        }
                    case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA": //Custom Query
                        {
                            stringColumnList = QueryMetaDataProxy.GetColumnMetaDataForQuery(contentViewModel.SourceContent, "ApplicationConnectionString", parameterList);
                            break;
                        }
                    case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC": //Stored Procedure
                        {
                            stringColumnList = QueryMetaDataProxy.GetColumnMetaDataForSP(contentViewModel.SourceContent, "ApplicationConnectionString", parameterList);
                            break;
                        }
                }
            }
            else if (dataSource != null && !string.IsNullOrEmpty(dataSource.SourceContentId) && !string.IsNullOrEmpty(dataSource.SourceTypeId))
            {
                // The fallback path handles only the same built-in query type id, resolving
                // columns from SourceContentId. Any other SourceTypeId leaves the list empty.
                switch (dataSource.SourceTypeId.ToUpperInvariant())
                {
                    case "35782E2D-8FE9-4444-8C8D-D5F77855BE29":
                        {
                            stringColumnList = QueryMetaDataProxy.GetColumnMetaDataForBuiltInQuery(dataSource.SourceContentId, "ApplicationConnectionString", TenantId);
                            break;
                        }
                }
            }

            List<TableResultColumns> resCols = new List<TableResultColumns>();

            if (stringColumnList.Count > 0)
            {
                // The counter is incremented inside the projection, and ToList runs it in list
                // order, so columns get consecutive ordinals. For example, ["Id", "Name", "Total"]
                // yields Ordinals 0, 1 and 2, each with DisplayName equal to the column name.
                int ordinal = 0;
                resCols = (from col in stringColumnList
                           select new TableResultColumns()
                           {
                               ReportObjectId = reportObjectId,
                               Column = col,
                               DisplayName = col,
                               Ordinal = ordinal++,
                           }).ToList();
            }

            if (resCols != null && resCols.Count > 0)
            {
                // Freshly derived columns are returned without being saved; persisting them is
                // SaveTableResultColumns' job.
                return Json(resCols, JsonRequestBehavior.DenyGet);
            }

            return Json(new
                {
                    err = ReportBuilderResource.e_GetColumn
                }, JsonRequestBehavior.DenyGet);

        }

        /// <summary>
        /// Saves Report
        /// </summary>
        /// <param name="report">report</param>
        /// <returns>
        /// JSON result with save status
        /// </returns>
        public JsonResult ManageReport(Report report)
        {
            try
            {
                // The tenant always comes from the server-side field, overriding any value posted
                // with the report.
                report.TenantId = TenantId;

                // A present ReportId means the report already exists and is updated; an empty one
                // means a new report is added.
                if (!string.IsNullOrEmpty(report.ReportId))
                {
                    report.UpdatedBy = UserIdentity.UserId;
                    report.UpdatedOn = DateTime.Now;
                    int count = ReportProxy.UpdateReport(report);

                    // The proxy's affected-row count decides the response: more than zero returns
                    // the update message under suc, zero returns the save error under err.
                    return (count > 0 ? Json(new
                    {
                        suc = ReportBuilderResource.s_ReportUpdate
                    }, JsonRequestBehavior.DenyGet) : Json(new
                    {
                        err = ReportBuilderResource.e_ReportSave
                    }, JsonRequestBehavior.DenyGet));
                }
                else
                {
                    // New reports are stamped with the current user and local time and are created
                    // active.
                    report.CreatedBy = UserIdentity.UserId;
                    report.CreatedOn = DateTime.Now;
                    report.Status = true;
                    string reportId = ReportProxy.AddReport(report);

                    // When the add yields no id, the save error message is returned under the uid
                    // key. Otherwise the new id is returned under rid so the client can continue
                    // editing the saved report.
                    return (string.IsNullOrEmpty(reportId) ? Json(new
                    {
                        uid = ReportBuilderResource.e_ReportSave
                    }, JsonRequestBehavior.DenyGet) : Json(new
                    {
                        rid = reportId
                    }, JsonRequestBehavior.DenyGet));
                }
            }
            catch (DuplicateReportNameException de)
            {
                // Duplicate-name and other report builder errors return their own message under
                // err. Any other exception type leaves the action.
                return Json(new
                {
                    err = de.Message
                }, JsonRequestBehavior.DenyGet);
            }
            catch (ReportBuilderException e)
            {
                return Json(new
                {
                    err = e.Message
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Updates the Report Object Ordinals
        /// </summary>
        /// <param name="reportObjectPositions">
        /// The report object.
        /// </param>
        /// <returns>Json Result</returns>
        public JsonResult UpdateReportObjectOrdinal(List<ReportObjectPositions> reportObjectPositions)
        {
            if (reportObjectPositions == null || reportObjectPositions.Count < 0)
            {
                // A null list is rejected with the positions-empty message before any parsing.
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportObjectPositionsEmpty
                }, JsonRequestBehavior.DenyGet);
            }

            Dictionary<string, int> ROrdinal = new Dictionary<string, int>();

            // Add only newer ordinals
            foreach (ReportObjectPositions rop in reportObjectPositions)
            {
                // Only the first position given for each object id is kept, and entries without an
                // id are skipped. For example, [(A,"2"), (A,"5"), (B,"1")] becomes {A:2, B:1}.
                // int.Parse runs outside the try block, so a non-numeric ordinal throws
                // FormatException out of the action.
                if (!string.IsNullOrEmpty(rop.ReportObjectId) && !ROrdinal.ContainsKey(rop.ReportObjectId))
                {
                    ROrdinal.Add(rop.ReportObjectId, int.Parse(rop.Ordinal, CultureInfo.InvariantCulture));
                }
            }

            string reportId;
            try
            {
                // The report id is read from the first element only, so one call updates the
                // ordinals of one report.
                reportId = reportObjectPositions[0].ReportId;
                // The returned update count is not inspected: the success message is sent whenever
                // the proxy call does not throw, and any exception yields the ordinal-update
                // error.
                int update = ReportProxy.UpdateReportObjectOrdinals(reportId, TenantId, ROrdinal);
                return Json(new
                {
                    uid = ReportBuilderResource.s_ReportOrdinalUpdate 
                }, JsonRequestBehavior.DenyGet);
            }
            catch (Exception)
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportOrdinalUpdate
                }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Saves Report Object
        /// </summary>
        /// <param name="reportObjectViewModel">reportObject</param>
        /// <returns>JSON result with Report Object ID</returns>
        public JsonResult ManageReportObject(ReportObjectViewModel reportObjectViewModel)
        {
            if (reportObjectViewModel == null)
            {
                // A missing view model and, next, a missing name on an existing object (ObjectId
                // set) are rejected before anything is built. New objects may be posted without a
                // name.
                return Json(new
                {
                    err = ReportBuilderResource.e_MandatoryReportObject
                }, JsonRequestBehavior.DenyGet);
            }

            if (!string.IsNullOrEmpty(reportObjectViewModel.ObjectId) && string.IsNullOrEmpty(reportObjectViewModel.ObjectName))
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_MandatoryReportObjectName
                }, JsonRequestBehavior.DenyGet);
            }


            // The view model is copied into a ReportObject that starts inactive; the tenant again
            // comes from the server-side field.
            ReportObject reportObject = new ReportObject
            {
                TenantId = TenantId,
                Status = false,
                Ordinal = reportObjectViewModel.Ordinal,
                ReportId = reportObjectViewModel.ReportId,
                ReportObjectId = reportObjectViewModel.ObjectId,
                RowsPerPage = reportObjectViewModel.RowsPerPage,
                TypeId = reportObjectViewModel.TypeId,
                SourceId = reportObjectViewModel.SourceId,
                Name = reportObjectViewModel.ObjectName
            };

            // Only a status of exactly 1 marks the object active here; the add path below sets
            // every new object active regardless.
            if (reportObjectViewModel.status == 1)
            {
                reportObject.Status = true;
            }

            // TypeId is required before the switch below, which calls ToUpperInvariant on it.
            if (string.IsNullOrEmpty(reportObjectViewModel.TypeId))
            {
                return Json(new
                    {
                        err = ReportBuilderResource.e_MandatoryTypeId
                    }, JsonRequestBehavior.DenyGet);
            }

            // A source stub is attached only when a SourceId is posted. Table, image and text
            // stubs carry just id, name and, for tables, description; chart objects fall to the
            // default case and get no source object.
            if (!string.IsNullOrEmpty(reportObjectViewModel.SourceId))
            {
                switch (reportObjectViewModel.TypeId.ToUpperInvariant())
                {
                    case TableReportObject://Table
                        {
                            reportObject.SourceObject = new TableSource
                            {
                                Id = reportObjectViewModel.SourceId,
                                Name = reportObjectViewModel.SourceName,
                                Description = reportObjectViewModel.SourceDesc,
                                DataSourceValues = null
                            };
                            break;
                        }
                    case ImageReportObject:
                        {
                            reportObject.SourceObject = new ImageSource()
                            {
                                Id = reportObjectViewModel.SourceId,
                                Name = reportObjectViewModel.SourceName
                            };
                            break;
                        }
                    case TextReportObject:
                        {
                            reportObject.SourceObject = new TextSource()
                            {
                                Id = reportObjectViewModel.SourceId,
                                Name = reportObjectViewModel.SourceName
                            };
                            break;
                        }
                    default:
                        {
                            reportObject.SourceObject = null;
                            break;
                        }
                }

                if (reportObject.SourceObject != null)
                {
                    // Any attached source stub is saved under the same tenant and marked active.
                    reportObject.SourceObject.TenantId = TenantId;
                    reportObject.SourceObject.Status = true;
                }

            }

            string reportObjectId = string.Empty;

            // An empty ReportObjectId means a new object. It is added as a one-element list, and
            // the first id in the returned list becomes the id sent back to the client.
            if (string.IsNullOrEmpty(reportObject.ReportObjectId))
            {
                reportObject.CreatedBy = reportObject.CreatedBy = UserIdentity.UserId;
                reportObject.CreatedOn = reportObject.CreatedOn = DateTime.Now;
                reportObject.Status = reportObject.Status = true;

                List<string> lstOrdinals = ReportProxy.AddReportObject(new List<ReportObject> { reportObject });

                if (lstOrdinals != null && lstOrdinals.Count > 0)
                {
                    reportObjectId = lstOrdinals[0];
                }
            }
            else
            {
                reportObject.UpdatedBy = UserIdentity.UserId;
                reportObject.UpdatedOn = DateTime.Now;

                // Updating an existing object requires a SourceId; without one the update error is
                // returned and nothing is saved.
                if (string.IsNullOrEmpty(reportObject.SourceId))
                {
                    return Json(new
                    {
                        err = ReportBuilderResource.e_UpdateReportObject
                    }, JsonRequestBehavior.DenyGet);
                }

                // The update takes a dictionary keyed by object id; an affected count above zero
                // confirms the object id.
                int updated = ReportProxy.UpdateReportObjects(new Dictionary<string, ReportObject> { { reportObject.ReportObjectId, reportObject } });

                if (updated > 0)
                {
                    reportObjectId = reportObject.ReportObjectId;
                }
            }

            // oid is an empty string when the add returned no ids or the update changed no rows,
            // which is how the client tells failure from success.
            return Json(new
            {
                oid = reportObjectId
            }, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// The save table result columns.
        /// </summary>
        /// <param name="tableSourceColumns">
        /// The table source columns.
        /// </param>
        /// <returns>
        /// JSON Result
        /// </returns>
        public JsonResult SaveTableResultColumns(List<TableResultColumns> tableSourceColumns)
        {
            if (tableSourceColumns == null || tableSourceColumns.Count < 1)
            {
                // A null or empty list returns cnt -1, the same value used when saving throws, so
                // -1 always means nothing was saved.
                return Json(new
                {
                    cnt =  -1
                }, JsonRequestBehavior.DenyGet);
            }

            /*
             * Add the upated source columns dictionary
             */

            Dictionary<string, TableResultColumns> trcDict = new Dictionary<string, TableResultColumns>();

            foreach (TableResultColumns trc in tableSourceColumns)
            {
                trc.TenantId = TenantId;
                // Negative ordinals are clamped to 0; for example, -3 is stored as 0, while 0 and
                // above are kept.
                if (trc.Ordinal < 0)
                {
                    trc.Ordinal = 0;
                }
                // Columns without a ColumnsId are new and are keyed by a freshly generated GUID
                // with creation stamps; existing ones are keyed by their own id with update
                // stamps. Two entries sharing a ColumnsId make Dictionary.Add throw
                // ArgumentException, and that happens before the try block.
                if (string.IsNullOrEmpty(trc.ColumnsId))
                {
                    trc.CreatedBy = UserIdentity.UserId;
                    trc.CreatedOn = DateTime.Now;
                    trc.Status = true;
                    trcDict.Add(Guid.NewGuid().ToString(), trc);
                }
                else
                {
                    trc.UpdatedBy = UserIdentity.UserId;
                    trc.UpdatedOn = DateTime.Now;
                    trcDict.Add(trc.ColumnsId, trc);
                }
            }

            try
            {
                // cnt carries the proxy's count of saved columns.
                int res = TableSourceProxy.UpdateTableSourceColumns(trcDict,TenantId);
                return Json(new
                {
                    cnt = res
                }, JsonRequestBehavior.DenyGet);
            }
            catch(Exception)
            {
                return Json(new
                    {
                        cnt = -1
                    }, JsonRequestBehavior.DenyGet);
            }
        }

        /// <summary>
        /// Deletes report object properties
        /// </summary>
        /// <param name="reportObjectId">sourceId</param>
        /// <returns>
        /// JSON result with status flag
        /// </returns>
        public JsonResult DeleteReportObject(string reportObjectId)
        {
            try
            {
                // Success is reported only when the proxy deletes at least one row; zero rows
                // falls through to the error response below.
                if (ReportProxy.DeleteReportObject(reportObjectId,TenantId) > 0)
                {
                    return Json(new
                    {
                        suc = SuccessStatus
                    }, JsonRequestBehavior.DenyGet);
                }
            }
            catch (Exception)
            {
                return Json(new
                {
                    err = ErrorStatus
                }, JsonRequestBehavior.DenyGet);
            }

            return Json(new
            {
                err = ErrorStatus
            }, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Gets all Reports by Source ReportObjectTypeId
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="reportId">The report id.</param>
        /// <returns>Json Result</returns>
        public JsonResult GetAllReportsBySourceId(string sourceId, string reportId)
        {
            // Both ids are required, since reportId is needed to exclude the current report from
            // the result.
            if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(reportId))
            {
                return Json(new
                {
                    err = ReportBuilderResource.e_SourceIdEmpty
                }, JsonRequestBehavior.DenyGet);
            }

            Dictionary<string, Report> reportDict = null;

            try
            {
                reportDict = ReportProxy.GetAllReportsBySourceId(TenantId, sourceId);
            }
            catch (Exception)
            {
                // A proxy failure or an empty result returns null, which the client receives as an
                // empty response rather than an err object.
                return null;
            }

            if (reportDict == null || reportDict.Count < 1)
            {
                return null;
            }

            // The report being edited is removed so only other reports that use the same source
            // are listed. For example, {R1, R2} with reportId R1 returns only R2; if R1 was the
            // only match, the err response below is returned.
            if (reportDict.ContainsKey(reportId))
            {
                reportDict.Remove(reportId);
            }

            if (reportDict.Count > 0)
            {
                var reports = from report in reportDict
                                select new Report
                                    {
                                        ReportId = report.Key,
                                        Name = report.Value.Name,
                                        Description = report.Value.Description
                                    };
                // Json without a behavior argument uses DenyGet, so this list is only returned to
                // POST requests.
                return Json(reports);
            }
            
                return Json(new
                    {
                        err = ReportBuilderResource.e_SourceIdEmpty
                    }, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Deletes report based on reportid
        /// </summary>
        /// <param name="reportId">Report ID</param>
        /// <returns>
        /// Redirects to Index
        /// </returns>
        public ActionResult DeleteReport(string reportId)
        {
            try
            {
                // Outcome messages go to TempData because the action ends in a redirect; Index
                // copies them into ModelState for display.
                if (string.IsNullOrEmpty(reportId))
                {
                    TempData["Error"] = "Report Identifier cannot be null or empty";
                }

                if (ReportProxy.DeleteReport(reportId,TenantId) > 0)
                {
                    TempData["Success"] = "Report Deletion Successful";
                }
            }
            catch (Exception e)
            {
                // Any exception's message is shown on the Index page instead of propagating.
                TempData["Error"] = e.Message;
            }

            return RedirectToAction("Index");
        }

        #region ReportViewer

        /// <summary>
        /// Executes the report defined by reportid and displays the report to the user
        /// </summary>
        /// <param name="reportId">
        /// The report id.
        /// </param>
        /// <returns>
        /// ActionResult
        /// </returns>
        public ActionResult ReportViewer(string reportId)
        {
            // Only the report id is passed to the viewer page; the report data is not loaded by
            // this action.
            ViewData["reportId"] = reportId;
            return View();
        }

        /// <summary>
        /// Executes the report and gets the records for report based on the reportObjectId in a Json format
        /// </summary>
        /// <param name="reportId">Id of the report for a tenant</param>
        /// <param name="reportObjectId">Id of the Report Object for a tenant</param>
        /// <param name="reportObjectTypeId">type of the report object</param>
        /// <param name="reportObjectSourceId">Source Id of the Report Object</param>
        /// <param name="rowsPerPage">Number of rows to be displayed per page</param>
        /// <returns>Json datatable for the given report</returns>
        public JsonResult ExecuteReport(string reportId,string reportObjectId,string reportObjectTypeId,string reportObjectSourceId, int rowsPerPage)
        {
            try
            {
                // Only table objects produce output: their first page of rows is rendered to HTML
                // markup and returned as a JSON string. Other types, and any exception including a
                // null type id, return JSON null.
                switch (reportObjectTypeId.ToUpperInvariant())
                {
                    case TableReportObject://Table
                        {
                            // Rows are requested from start 0 with rowsPerPage as the end
                            // argument, so the first page is rendered.
                            DataTable result = TableSourceProxy.ExecuteSource(reportObjectSourceId, reportId, reportObjectId, TenantId,0,rowsPerPage);
                            return Json(GetMarkUpForDataTable(result, reportId, reportObjectId, reportObjectSourceId, reportObjectTypeId).ToString());
                        }
                    default:
                        {
                            return Json(null);
                        }
                }
            }
            catch (Exception)
            {
                return Json(null);
            }
        }

        /// <summary>
        /// Gets the Dynamic Variables
        /// </summary>
        /// <param name="dynamicVariables">
        /// The dynamic variables.
        /// </param>
        /// <returns>
        /// Dictionary
        /// </returns>
        private static Dictionary<string, string> GetDynamicVariablesFromViewModel(List<DynamicVariable> dynamicVariables)
        {
            // Turns posted name/value pairs into the parameter dictionary the source proxies take.
            // For example, [{Region, North}, {Year, X}] gives {Region: North, Year: X}. A repeated
            // name makes ToDictionary throw, and a null list throws as well, which is why callers
            // check the list first.
            var variables = from dv in dynamicVariables
                            select new
                                {
                                    dv.Name,
                                    dv.Value
                                };

            return variables.ToDictionary(t => t.Name, t => t.Value);
        }

        /// <summary>
        /// Executes the report object and getting the datatable as Json 
        /// </summary>
        /// <param name="reportObjectModel">
        /// reportObjectModel containing details on the data on the report object.
        /// </param>
        /// <returns>
        /// JSON string on the corresponding data table.
        /// </returns>
        public JsonResult ExecuteReportObject(ReportObjectModel reportObjectModel)
        {
            try
            {
                // Any failure, such as a null TypeId or a source that fails to execute, is caught
                // below and returns JSON null.
                switch (reportObjectModel.TypeId.ToUpperInvariant())
                {
                    case TableReportObject://Table
                        {
                            DataTable dataTable = null;
                            // Dynamic variables are passed to the source only when the request
                            // carries some; otherwise the overload without parameters is used.
                            if (reportObjectModel.DynamicVariables != null && reportObjectModel.DynamicVariables.Count > 0)
                            {
                                Dictionary<string, string> paramDict = GetDynamicVariablesFromViewModel(reportObjectModel.DynamicVariables);

                                dataTable = TableSourceProxy.ExecuteSource(reportObjectModel.SourceId, reportObjectModel.ReportId, reportObjectModel.ObjectId, TenantId, 0,
                                                                                         reportObjectModel.RowsPerPage,
                                                                                         paramDict);
                            }
                            else
                            {
                                dataTable = TableSourceProxy.ExecuteSource(reportObjectModel.SourceId, reportObjectModel.ReportId, reportObjectModel.ObjectId, TenantId, 0,
                                                                                            reportObjectModel.RowsPerPage);
                            }
                            // The markup is built from the executed table and returned as a JSON
                            // string, with the object's ids embedded as hidden inputs.
                            return Json(GetMarkUpForDataTable(dataTable, reportObjectModel.ReportId, reportObjectModel.ObjectId, reportObjectModel.SourceId, reportObjectModel.TypeId).ToString(), JsonRequestBehavior.DenyGet);                            
                        }
                    default:
                        {
                            return Json(null, JsonRequestBehavior.DenyGet);
                        }
                }
            }
            catch (Exception)
            {
                return Json(null, JsonRequestBehavior.DenyGet);
            }
        }


        /// <summary>
        /// Exports the report as pdf using itextsharp
        /// </summary>
        /// <param name="reportViewModel">
        /// The report view model.
        /// </param>
        /// <returns>
        /// Downloads the PDF file
        /// </returns>
        public FileResult ExportReportAsPdf(ReportViewModel reportViewModel)
        {
            // The PDF is written as a file under the application root via Server.MapPath and then
            // returned by path. The tick count keeps successive exports from reusing a file name.
            string filename = "InvalidReport" + DateTime.Now.Ticks + ".pdf";
            Document document = new Document();
            // A missing model or one without report objects still produces a downloadable one-page
            // PDF containing the invalid-report message.
            if (reportViewModel == null || reportViewModel.ReportObjects == null || reportViewModel.ReportObjects.Count < 1)
            {
                PdfWriter.GetInstance(document, new FileStream(Server.MapPath("~/" + filename), FileMode.Create));
                document.Open();
                document.NewPage();
                document.Add(new Paragraph(ReportBuilderResource.e_InvalidReportOrObject));
                document.Close();
                return File(Server.MapPath("~/"+filename), "application/pdf", filename);            
            }
            // pages counts objects that completed the switch and drives page breaks. err marks a
            // setup failure, after which only the error document is returned.
            int pages = 0;
            bool err = false;
            try
            {
                // The report name becomes the file name. The character class replaces whitespace,
                // '*' and every character invalid in file names with '_', then the ticks are
                // appended. For example, "Sales Q1" becomes "Sales_Q1" plus the tick count plus
                // ".pdf".
                filename = Regex.Replace(reportViewModel.Name, @"[\s*" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]", "_") + DateTime.Now.Ticks + ".pdf";
                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(Server.MapPath("~/" + filename), FileMode.Create));
                // The PDF viewer is asked to open with the outline panel shown.
                writer.ViewerPreferences = PdfWriter.PageModeUseOutlines;

                TwoColumnHeaderFooter headerFooter = new TwoColumnHeaderFooter();
                // The header/footer handler is registered as the writer's page event before the
                // document opens, and it is given the report name and a 6-point bold Courier font.
                writer.PageEvent = headerFooter;
                headerFooter.Title = reportViewModel.Name;
                headerFooter.HeaderFont = FontFactory.GetFont("Courier-Bold", 6, Font.BOLD);
            }
            catch (Exception e)
            {
                // On a setup failure, such as a null report name, a fresh invalid-report file is
                // written containing the exception message instead.
                filename = "InvalidReport" + DateTime.Now.Ticks + ".pdf";
                PdfWriter.GetInstance(document, new FileStream(Server.MapPath("~/" + filename), FileMode.Create));
                document.Open();
                document.NewPage();
                document.Add(new Paragraph(e.Message));
                err = true;
            }

            if (err)
            {
                document.Close();
                return File(Server.MapPath("~/" + filename), "application/pdf", filename);
            }

            // Objects are rendered in the order posted in the view model, one object per page.
            foreach (ReportObjectModel ro in reportViewModel.ReportObjects)
            {
                if (string.IsNullOrEmpty(ro.SourceId))
                {
                    // Open is called here because this may be the first object and the document
                    // would not yet be open. The continue skips the page counter and page break,
                    // so the next object starts on the same page as this message.
                    document.Open();
                    document.Add(new Paragraph(ReportBuilderResource.e_InvalidReportObject));
                    continue;
                }

                Dictionary<string, string> dynamicVars = null;
                // The object's posted dynamic variables are passed to the table source or chart;
                // null means none.
                if (ro.DynamicVariables != null && ro.DynamicVariables.Count > 0)
                {
                    dynamicVars = GetDynamicVariablesFromViewModel(ro.DynamicVariables);
                }

                switch (ro.TypeId.ToUpperInvariant())
                {
                    case TableReportObject://Table
                        {
                            // After the first object, the page size is reset to A4 because a
                            // preceding chart may have resized it. In iTextSharp a new page size
                            // takes effect on the next page started.
                            if (pages > 0)
                            {
                                document.SetPageSize(PageSize.A4);
                            }
                            try
                            {
                                // Rows are requested with 0 as both the start and end arguments,
                                // together with any dynamic variables.
                                DataTable dataTable = TableSourceProxy.ExecuteSource(ro.SourceId, reportViewModel.ReportId, ro.ObjectId, TenantId, 0, 0, dynamicVars);

                                // The helper receives the document with the table, user name and
                                // object name, and its returned document is the one used from here
                                // on.
                                document = ExportUtil.GetPdfDocumentForDataTable(document, dataTable, null, UserIdentity.LoggedInUserName, ro.Name);
                                break;
                            }
                            catch (Exception e)
                            {
                                // A failing table adds its exception message to the document and
                                // skips the page counter, so the export continues with the next
                                // object.
                                document.Open();
                                document.Add(new Paragraph(e.Message));
                                continue;
                            }
                        }
                    case ChartReportObject://Chart
                        {
                            try
                            {
                                // The chart is rendered to image bytes using the object's dynamic
                                // variables.
                                byte[] chart = ChartUtility.GetChartAsBytes(ro.SourceId, TenantId, dynamicVars);
                                {
                                    Image image = Image.GetInstance(chart);
                                    image.Alignment = Element.ALIGN_CENTER;
                                    // The page is sized to the image plus margins: a 600 by 400
                                    // image gives an 800 by 650 page. This size applies when Open
                                    // starts the first page or on the next new page.
                                    document.SetPageSize(new Rectangle(image.Width + 200, image.Height + 250));
                                    document.Open();
                                    // The object name is written above the chart as a 16-point
                                    // bold Times-Roman title using the CP1252 encoding, without
                                    // embedding the font.
                                    BaseFont bfTimes = BaseFont.CreateFont("Times-Roman", BaseFont.CP1252, false);
                                    Font times = new Font(bfTimes, 16.0f, Font.BOLD);

                                    document.Add(new Paragraph(ro.Name, times));
                                    document.Add(image);
                                }

                            }
                            catch (Exception e)
                            {
                                document.Open();
                                document.Add(new Paragraph(e.Message));
                                continue;
                            }

                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // A page break is added only between objects. With three objects, NewPage runs
                // after the first and second but not after the third, so no blank last page is
                // produced.
                pages++;
                if (pages < reportViewModel.ReportObjects.Count)
                {
                    document.NewPage();
                }
            }

            // Closing finishes writing the file, which is then streamed to the client with the PDF
            // content type.
            document.Close();
            return File(Server.MapPath("~/" + filename), "application/pdf", filename);
        }

        /// <summary>
        /// Export the Report to PDF
        /// </summary>
        /// <param name="reportId">
        /// Report ID.
        /// </param>
        /// <returns>
        /// ActionResult for Report.
        /// </returns>
        public FileResult ExportReport(string reportId)
        {
            // Exports a stored report by id rather than a posted view model, so tables and charts
            // run without dynamic variables.
            Report report = null;
            Document document = new Document();
            int pages = 0;
            bool err = false;
            string filename = string.Empty;

            try
            {
                report = ReportProxy.GetReport(reportId, TenantId);

                // Spaces are replaced first, then any character invalid in file names; for
                // example, "Q1 Sales" becomes "Q1_Sales" plus the tick count plus ".pdf".
                filename = Regex.Replace(report.Name.Replace(" ", "_"), "[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]", "_") + DateTime.Now.Ticks + ".pdf";

                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(Server.MapPath("~/" + filename), FileMode.Create));
                writer.ViewerPreferences = PdfWriter.PageModeUseOutlines;

                TwoColumnHeaderFooter headerFooter = new TwoColumnHeaderFooter();
                writer.PageEvent = headerFooter;
                headerFooter.Title = report.Name;
                headerFooter.HeaderFont = FontFactory.GetFont("Courier-Bold", 6, Font.BOLD);
            }
            catch (Exception e)
            {
                // If loading or setup throws, the exception message is written. Because report
                // then stays null, the null check below also adds the invalid-report message to
                // the same file.
                filename = "InvalidReport" + DateTime.Now.Ticks + ".pdf";
                PdfWriter.GetInstance(document, new FileStream(Server.MapPath("~/" + filename), FileMode.Create));
                document.Open();
                document.NewPage();
                document.Add(new Paragraph(e.Message));
                err = true;
            }

            if(report == null)
            {
                document.Open();
                document.NewPage();
                document.Add(new Paragraph(ReportBuilderResource.e_InvalidReport));
                err = true;
            }

            // A report whose object collection is empty yields a PDF stating that there are no
            // valid report objects.
            if (report != null && report.ReportObjects.Count < 1)
            {
                document.Open();
                document.NewPage();
                document.Add(new Paragraph("No Valid ReportObjects in the Current Report"));
                err = true;
            }

            if (err)
            {
                document.Close();
                return File(Server.MapPath("~/" + filename), "application/pdf", filename);
            }
            
            // Objects are rendered in the dictionary's enumeration order. The key is used as the
            // report object id when executing the table source.
            foreach (KeyValuePair<string, ReportObject> ro in report.ReportObjects)
            {
                if (string.IsNullOrEmpty(ro.Value.SourceId))
                {
                    document.Open();
                    document.Add(new Paragraph(ReportBuilderResource.e_NoValidObject));
                    continue;
                }
                switch (ro.Value.TypeId.ToUpperInvariant())
                {
                    case TableReportObject://Table
                        {
                            if (pages > 0)
                            {
                                document.SetPageSize(PageSize.A4);
                            }
                            try
                            {
                                // Rows are requested with 0 as both the start and end arguments
                                // and no parameter dictionary.
                                DataTable dataTable = TableSourceProxy.ExecuteSource(ro.Value.SourceId,reportId, ro.Key, TenantId,0,0);

                                document = ExportUtil.GetPdfDocumentForDataTable(document, dataTable, null, UserIdentity.LoggedInUserName, ro.Value.Name);
                                break;
                            }
                            catch (Exception e)
                            {
                                document.Open();
                                document.Add(new Paragraph(e.Message));
                                continue;
                            }
                        }
                    case ChartReportObject://Chart
                        {
                            try
                            {
                                // The chart is rendered without dynamic variables, unlike the
                                // view-model export.
                                byte[] chart = ChartUtility.GetChartAsBytes(ro.Value.SourceId, TenantId);
                                {
                                    Image image = Image.GetInstance(chart);
                                    image.Alignment = Element.ALIGN_CENTER;
                                    document.SetPageSize(new Rectangle(image.Width + 200, image.Height + 250));
                                    document.Open();

                                    BaseFont bfTimes = BaseFont.CreateFont("Times-Roman", BaseFont.CP1252, false);
                                    Font times = new Font(bfTimes, 16.0f, Font.BOLD);

                                    document.Add(new Paragraph(ro.Value.Name, times));
                                    document.Add(image);
                                }

                            }
                            catch (Exception e)
                            {
                                document.Open();
                                document.Add(new Paragraph(e.Message));
                                continue;
                            }
                            
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Same page-break rule as the view-model export: a break only between objects,
                // never after the last one.
                pages++;
                if (pages < report.ReportObjects.Count)
                {
                    document.NewPage();
                }
            }

            document.Close();
            return File(Server.MapPath("~/" + filename), "application/pdf", filename);
        }
        #endregion

        /// <summary>
        /// Execution of reports for Paging purpose while searching
        /// </summary>
        /// <param name="reportBuilderSearchCondition">
        /// The report builder search condition.
        /// </param>
        /// <param name="dynamicVariablesList">Dynamic Variables</param>
        /// <returns>
        /// The JSON result of Report Builder Search Result class for paged result.
        /// </returns>
        public JsonResult ExecutePagedReport(ReportBuilderSearchCondition reportBuilderSearchCondition,  List<DynamicVariable> dynamicVariablesList)
        {
            // Dynamic variables become the parameter dictionary, or null when none were posted.
            var paramDictionary = (dynamicVariablesList != null && dynamicVariablesList.Count > 0) ? GetDynamicVariablesFromViewModel(dynamicVariablesList) : null;

            // Only table objects support paging; every other type falls through to the
            // execute-report error at the end.
            switch (reportBuilderSearchCondition.ReportObjectTypeId.ToUpperInvariant())
            {
                case TableReportObject://Table
                    {
                        // The requested page window is passed as start and start plus length. For
                        // example, iDisplayStart 20 with iDisplayLength 10 passes 20 and 30.
                        DataTable result = TableSourceProxy.ExecuteSource(
                            reportBuilderSearchCondition.ReportObjectSourceId, 
                            reportBuilderSearchCondition.ReportId,
                            reportBuilderSearchCondition.ReportObjectId, 
                            TenantId,
                            reportBuilderSearchCondition.iDisplayStart, 
                            reportBuilderSearchCondition.iDisplayStart + reportBuilderSearchCondition.iDisplayLength, 
                            paramDictionary);

                        var requireResult = new List<object>();

                        if (result != null)
                        {
                            // Each row is sent as its raw value array; column names are not
                            // included, so the client must already know the column order.
                            requireResult.AddRange(from DataRow row in result.Rows select row.ItemArray);
                        }

                        // The table source is loaded again to reach its content id for the total
                        // count. An invalid source returns a plain error string, even though the
                        // rows were already executed.
                        TableSource table = (TableSource)TableSourceProxy.GetSource(reportBuilderSearchCondition.ReportObjectSourceId, TenantId);

                        if (table == null || string.IsNullOrEmpty(table.DataSourceId) || table.DataSourceValues == null || string.IsNullOrEmpty(table.DataSourceValues.SourceContentId))
                        {
                            return Json("Error: Invaild Source", JsonRequestBehavior.AllowGet);
                        }

                        // The total row count comes from the source's content id, using the
                        // table's own tenant id and the same parameters. It is reported as both
                        // the total and the displayed total because no filtering is applied here.
                        int totalCount = QueryDetailsProxy.TotalCount(table.DataSourceValues.SourceContentId, table.TenantId, paramDictionary); 

                        var response = new
                        {
                            sEcho = reportBuilderSearchCondition.sEcho,
                            iTotalRecords = totalCount,
                            iTotalDisplayRecords = totalCount,
                            aaData = requireResult
                        };

                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
            }

            return Json(new
                {
                    err = ReportBuilderResource.e_ExecuteReport
                },  JsonRequestBehavior.AllowGet); 
        }
        #region Helper Methods

        /// <summary>
        /// Gets the mark up for data table.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportObjectId">The report object id.</param>
        /// <param name="reportObjectSourceId">The report object source id.</param>
        /// <param name="reportObjectTypeId">The report object type id.</param>
        /// <returns>
        /// String Builder
        /// </returns>
        public StringBuilder GetMarkUpForDataTable(DataTable dataTable, string reportId, string reportObjectId, string reportObjectSourceId, string reportObjectTypeId)
        {
            // Renders a DataTable as an HTML table string shared by ExecuteReport and
            // ExecuteReportObject. A null or empty table yields only the text "No Data Found",
            // without table tags.
            StringBuilder strbuilder = new StringBuilder();
            
            if (dataTable == null || dataTable.Rows.Count<1)
            {
                strbuilder.Append("No Data Found");
                return strbuilder;
            }
            // The report object id is also used as a CSS class on the table, and every inserted
            // value is HTML-encoded.
            strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<table class=\"celloTable {0}\"><thead><tr>", System.Web.HttpUtility.HtmlEncode(reportObjectId)));

            // Hidden inputs record the report, object, source and type ids inside the markup so
            // script working on the table can recover where it came from.
            strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<input type='hidden' class='ReportId' value='{0}' />", System.Web.HttpUtility.HtmlEncode(reportId)));
            strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<input type='hidden' class='ReportObjectId' value='{0}' />", System.Web.HttpUtility.HtmlEncode(reportObjectId)));
            strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<input type='hidden' class='SourceId' value='{0}' />", System.Web.HttpUtility.HtmlEncode(reportObjectSourceId)));
            strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<input type='hidden' class='TypeId' value='{0}' />", System.Web.HttpUtility.HtmlEncode(reportObjectTypeId)));

            for (int c = 0; c < dataTable.Columns.Count; c++)
            {
                // Guid-typed columns are removed from the passed DataTable itself, and the index
                // steps back so the shifted column is not skipped. For example, [Id(Guid), Name,
                // Total] removes Id at c=0, c becomes -1 and then 0 again, giving headers Name and
                // Total.
                if (dataTable.Columns[c].DataType.Equals(typeof(Guid)))
                {
                    dataTable.Columns.RemoveAt(c);
                    c--;
                    continue;
                }
                strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<th>{0}</th>", System.Web.HttpUtility.HtmlEncode(dataTable.Columns[c].ColumnName)));
            }

            strbuilder.Append("</tr></thead><tbody>");

            // Cells are written in the remaining column order; Convert.ToString uses the invariant
            // culture and turns DBNull into an empty string.
            for (int r = 0; r < dataTable.Rows.Count; r++)
            {
                strbuilder.Append("<tr>");

                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    strbuilder.Append(string.Format(CultureInfo.InvariantCulture, "<td>{0}</td>", System.Web.HttpUtility.HtmlEncode(Convert.ToString(dataTable.Rows[r][c], CultureInfo.InvariantCulture))));
                }
                strbuilder.Append("</tr>");
            }

            strbuilder.Append("</tbody></table>");

            return strbuilder;
        }
    

        /// <summary>
        /// Edit Report Object
        /// </summary>
        /// <param name="reportObject">The report object.</param>
        /// <returns>
        /// P artialViewResult for Report Object
        /// </returns>
        public PartialViewResult EditReportObject(ReportObject reportObject)
        {   
            if(reportObject == null)
            {
                // A null model returns null, which yields an empty response instead of the partial
                // view.
                return null;
            }

            // The saved object's own id is the view id, and the object itself goes into ViewData
            // for the partial to fill its fields.
            ViewData["viewObjectId"] = reportObject.ReportObjectId;
            ViewData["reportObject"] = reportObject;
            ViewData["ordinal"] = reportObject.Ordinal;
            ViewData["reportObjectTypeId"] = reportObject.TypeId;
            SetReportTypeInfo(reportObject.TypeId);

            // Only chart objects need the chart drop-down, preselected with the object's current
            // source.
            if (reportObject.TypeId.Equals(ChartReportObject, StringComparison.OrdinalIgnoreCase))
            {
                GetChartsList(reportObject.SourceId);
            }

            return PartialView("ReportObject");
        }


        /// <summary>
        /// Drag and Drop Report Object
        /// </summary>
        /// <param name="reportObjectViewModel">
        /// The report object view model.
        /// </param>
        /// <returns>
        /// PartialViewResult- The ReportObject Partial View
        /// </returns>
        public PartialViewResult ReportObject(ReportObjectViewModel reportObjectViewModel)
        {
            
            // The view id keeps several copies of an object distinct on the page. A saved object
            // without one gets ObjectId plus "_" plus Ordinal, for example "abc_3"; an unsaved
            // object without one gets a new GUID; a posted ViewId is kept as is.
            if (string.IsNullOrEmpty(reportObjectViewModel.ViewId) && !string.IsNullOrEmpty(reportObjectViewModel.ObjectId))
            {
                reportObjectViewModel.ViewId = reportObjectViewModel.ObjectId + "_" + reportObjectViewModel.Ordinal;
            }
            else if (string.IsNullOrEmpty(reportObjectViewModel.ViewId) && string.IsNullOrEmpty(reportObjectViewModel.ObjectId))
            {
                reportObjectViewModel.ViewId = Guid.NewGuid().ToString();
            }

            ViewData["viewObjectId"] = reportObjectViewModel.ViewId;
            ViewData["reportObject"] = null;
            // A ReportObject is placed in ViewData only for saved objects; for new ones the
            // partial receives null.
            if (!string.IsNullOrEmpty(reportObjectViewModel.ObjectId))
            {
                ReportObject res = new ReportObject
                                       {
                                           ReportObjectId = reportObjectViewModel.ObjectId,
                                           Ordinal = reportObjectViewModel.Ordinal,
                                           ReportId = reportObjectViewModel.ReportId,
                                           SourceId = reportObjectViewModel.SourceId,
                                           TypeId = reportObjectViewModel.TypeId,
                                       };
                ViewData["reportObject"] = res;
            }
        
            ViewData["ordinal"] = reportObjectViewModel.Ordinal;
            ViewData["reportObjectSourceId"] = reportObjectViewModel.SourceId;
            // The header and type name default to empty so the partial has values even when
            // SetReportTypeInfo finds no matching type.
            ViewData["reportheader"] = string.Empty;
            ViewData["reportObjectTypeName"] = string.Empty;
            ViewData["reportObjectId"] = reportObjectViewModel.ObjectId;
            SetReportTypeInfo(reportObjectViewModel.TypeId);

            // As in EditReportObject, only chart objects get the chart source drop-down.
            if (reportObjectViewModel.TypeId.Equals(ChartReportObject, StringComparison.OrdinalIgnoreCase))
            {
                GetChartsList(reportObjectViewModel.SourceId);
            }
            
            return PartialView("ReportObject");
        }

        /// <summary>
        /// Sets the report type information.
        /// </summary>
        /// <param name="reportObjectTypeId">The report object type id.</param>
        private void SetReportTypeInfo(string reportObjectTypeId)
        {
            // Type names are fetched from the proxy on every call. The lookup uses the upper-cased
            // id, so a type is found only if the mapping keys are stored in upper case.
            Dictionary<string, string> reportObjectTypeMappings = GetReportObjectTypeMappings();

            if (!string.IsNullOrEmpty(reportObjectTypeId) && reportObjectTypeMappings.ContainsKey(reportObjectTypeId.ToUpperInvariant()))
            {
                // A matched type sets both the header and the type name to the type's display
                // name, and stores the upper-cased id.
                ViewData["reportheader"] = reportObjectTypeMappings[reportObjectTypeId.ToUpperInvariant()];
                ViewData["reportObjectTypeName"] = reportObjectTypeMappings[reportObjectTypeId.ToUpperInvariant()];
                ViewData["reportObjectTypeId"] = reportObjectTypeId.ToUpperInvariant();
            }
            else if (!string.IsNullOrEmpty(reportObjectTypeId) && reportObjectTypeMappings.ContainsKey(reportObjectTypeId.ToUpperInvariant()))
            {
                ViewData["reportheader"] = reportObjectTypeMappings[reportObjectTypeId.ToUpperInvariant()];
                ViewData["reportObjectTypeName"] = reportObjectTypeMappings[reportObjectTypeId.ToUpperInvariant()];
                ViewData["reportObjectTypeId"] = reportObjectTypeId.ToUpperInvariant();
            }

            // The full id-to-name mapping is always stored, whether or not the given type was
            // found.
            ViewData["reportObjectTypeMapping"] = reportObjectTypeMappings;
        }

        /// <summary>
        /// Gets the Reports By Names
        /// </summary>
        /// <param name="term">
        /// The term.
        /// </param>
        /// <returns>
        /// Json Result
        /// </returns>
        public JsonResult GetReportsByName(string term)
        {
            // Reports matching the term are shaped into val, label and desc fields for a lookup
            // widget. With no matches the action returns null, which yields an empty response.
            Dictionary<string, Report> reportsDict = ReportProxy.FindReports(term, TenantId);
            if(reportsDict != null && reportsDict.Count > 0)
            {
                var reports = from st in reportsDict
                              select new
                                  {
                                      val = st.Key,
                                      label = st.Value.Name,
                                      desc = st.Value.Description
                                  };

                return Json(reports, JsonRequestBehavior.AllowGet);
            }

            return null;
        }

        /// <summary>
        /// Gets the report object type mappings.
        /// </summary>
        /// <returns>
        /// Dictionary of Report Type ObjectTypes
        /// </returns>
        private static Dictionary<string, string> GetReportObjectTypeMappings()
        {
            // Builds the type-id-to-name map used by SetReportTypeInfo from the proxy's report
            // object types. Keys are used exactly as the proxy returns them.
            Dictionary<string, ReportObjectType> reportObjectTypes = ReportProxy.GetReportObjectTypes();
            var reportObjectTypeMapping = from rot in reportObjectTypes
                                          select new
                                              {
                                                  rot.Key,
                                                  rot.Value.Name
                                              };
            return reportObjectTypeMapping.ToDictionary(t => t.Key, t => t.Name);
        }

        /// <summary>
        /// Resets the status of the Report Object
        /// </summary>
        /// <param name="reportId">
        /// The report id.
        /// </param>
        /// <param name="reportObjectId">
        /// The report object id.
        /// </param>
        /// <param name="futureState">
        /// The future state.
        /// </param>
        /// <returns>
        /// Json Result
        /// </returns>
        public JsonResult ResetReportObjectStatus(string reportId, string reportObjectId, int futureState)
        {
            // futureState must be 0 or 1; anything else, or a missing id, returns false without
            // calling the proxy.
            if (string.IsNullOrEmpty(reportId) || string.IsNullOrEmpty(reportObjectId) || futureState < 0 || futureState > 1)
            {
                return Json(false, JsonRequestBehavior.DenyGet);
            }

            // True only when the proxy reports at least one changed row.
            bool result = ReportProxy.ResetReportObjectStatus(reportId, reportObjectId, futureState, TenantId)>0;

            if (!result)
            {
                return Json(false, JsonRequestBehavior.DenyGet);
            }

            return Json(true, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Deletes the Report Object Related Sources
        /// </summary>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="reportId">
        /// The report id.
        /// </param>
        /// <param name="reportObjectTypeId">
        /// The report object type id.
        /// </param>
        /// <param name="reportObjectId">
        /// The report object id.
        /// </param>
        /// <returns>
        /// Json Result
        /// </returns>
        public JsonResult DeleteReportObjectSource(string sourceId, string reportId, string reportObjectTypeId, string reportObjectId)
        {
            // All four ids are required; when any is missing the action returns null, which yields
            // an empty response.
            if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(reportId) ||
                string.IsNullOrEmpty(reportObjectTypeId) || string.IsNullOrEmpty(reportObjectId))
            {
                return null;
            }

            int count = -1;

            // The type id is compared as passed, without upper-casing, so only ids in the
            // constants' exact case match. Table and text objects delete their source and return
            // the count only when it is above zero.
            switch (reportObjectTypeId)
            {
                case TableReportObject://Table
                    {
                        count = TableSourceProxy.DeleteSource(sourceId, TenantId);
                        return count > 0 ? Json(count) : null;
                    }
                case TextReportObject://Text
                    {
                        count = TextSourceProxy.DeleteSource(sourceId, TenantId);
                        return count > 0 ? Json(count) : null;
                    }
                // Image and chart objects have no source to delete here, so null is returned and
                // nothing is changed.
                case ImageReportObject://Image
                case ChartReportObject://Chart
                    {
                        return null;
                    }
            }

            return null;
        }

        /// <summary>
        /// Print View of the Report
        /// </summary>
        /// <param name="reportId">Report Id</param>
        /// <returns>
        /// ActionResult
        /// </returns>
        public ActionResult PrintView(string reportId)
        {
            ViewData["reportId"] = reportId;

            ReportViewModel reportViewModel = null;
            try
            {
                // Failures while building the model are shown on Index through TempData. A missing
                // report or one without objects is not an exception: the view then receives a null
                // model.
                reportViewModel = GetReportViewModelForReport(reportId, TenantId);
            }
            catch (Exception e)
            {
                TempData["Error"] = e.Message;
                return RedirectToAction("Index");
            }

            return View("PrintView", reportViewModel);
        }


        /// <summary>
        /// Prepares the Report ViewModel for the View
        /// </summary>
        /// <param name="reportId">Report Id</param>
        /// <returns>
        /// JSON result with ReportViewModel
        /// </returns>
        [HttpPost]
        public JsonResult PreExecuteReportByReportId(string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
            {
                // A missing id returns an error object. Exceptions from building the model are not
                // caught here.
                return Json(new
                   {
                       err = ReportBuilderResource.e_ReportId
                   });

            }

            ReportViewModel report = GetReportViewModelForReport(reportId, TenantId);

            // A null model, from a missing report or one without objects, returns the invalid
            // report error instead of the model.
            if (report == null || report.ReportObjects == null || report.ReportObjects.Count < 0 )
            {
                return Json(new 
                    {
                        err = ReportBuilderResource.e_InvalidReportOrObject
                    });
            }

            return Json(report);
        }

        ///<summary>
        /// Gets the Report View Model for the Current Report
        /// </summary>
        /// <param name="reportId">
        /// The report id.
        /// </param>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <returns>
        /// The Report View Model
        /// </returns>
        static ReportViewModel GetReportViewModelForReport(string reportId,string tenantId)
        {
            // Returns null when the report is missing or has no objects, which PrintView and
            // PreExecuteReportByReportId each handle in their own way.
            Report report = ReportProxy.GetReport(reportId, tenantId);

            if (report == null || report.ReportObjects == null || report.ReportObjects.Count < 1)
            {
                return null;
            }

            ReportViewModel reportViewModel = new ReportViewModel { Name = report.Name, ReportId = report.ReportId };

            foreach (ReportObject reportObject in report.ReportObjects.Values)
            {
                List<DynamicVariable> lstDynamicVariables = null;
                Dictionary<string, string> dynamicVarsDict = null;
                // Dynamic variables are looked up per object type. Text and image objects have
                // none, and unrecognized types are left without any.
                switch (reportObject.TypeId.ToUpperInvariant())
                {
                    case TextReportObject://Text
                    case ImageReportObject: //Image
                        {
                            break;
                        }
                    case ChartReportObject://Chart
                        {
                            
                            // A chart's variables come from the data source behind the chart's
                            // details, reached through ChartSourceId; a chart without one gets no
                            // variables.
                            ChartDetails chart = ChartDetailsProxy.GetChartDetails(reportObject.SourceId, tenantId);
                            
                            if (chart != null && !string.IsNullOrEmpty(chart.ChartSourceId))
                            {
                                dynamicVarsDict = DataSourceProxy.GetDynamicVariables(chart.ChartSourceId, tenantId);
                            }

                            break;
                        }
                    case TableReportObject://Table
                        {
                            // A table's variables come straight from its table source.
                            dynamicVarsDict = TableSourceProxy.GetDynamicVariables(reportObject.SourceId, tenantId);
                            break;
                        }
                }
                 

                if(dynamicVarsDict!=null && dynamicVarsDict.Count>0)
                {
                    // Each variable gets a freshly generated VariableId on every build, along with
                    // the name and value returned by the proxy, so ids are not stable between
                    // calls.
                    lstDynamicVariables = (from dynamicVariable in dynamicVarsDict
                                                   select new DynamicVariable()
                                                   {
                                                       Name = dynamicVariable.Key,
                                                       VariableId = Guid.NewGuid().ToString(),
                                                       Value = dynamicVariable.Value
                                                   }).ToList();                
                }

                // Each stored object becomes a view model entry carrying its ids, type, source,
                // ordinal, rows per page and the variables collected above; DynamicVariables stays
                // null when there are none.
                ReportObjectModel reportObjectModel = new ReportObjectModel()
                {
                    ReportId = report.ReportId,
                    ObjectId = reportObject.ReportObjectId,
                    Name = reportObject.Name,
                    TypeId = reportObject.TypeId,
                    SourceId = reportObject.SourceId,
                    Ordinal = reportObject.Ordinal,
                    DynamicVariables = lstDynamicVariables,
                    RowsPerPage = reportObject.RowsPerPage
                };

                reportViewModel.ReportObjects.Add(reportObjectModel);

            }

            return reportViewModel;
        }

        /// <summary>
        /// Prepares the Report ViewModel for the View
        /// </summary>
        /// <param name="reportViewModel">Report</param>
        /// <returns>
        /// Json Result
        /// </returns>
        [HttpPost]
        [Obsolete("No longer needed")]
        public JsonResult PreExecuteReport(ReportViewModel reportViewModel)
        {
            /*  Resets the Dynamic Values for Each Table Object.
             *  Method is no longer needed as we are now fetching the Report Template with values in PreExecuteByReportId Method
             */
            if (reportViewModel == null || reportViewModel.ReportObjects == null || reportViewModel.ReportObjects.Count < 1)
            {
                // An empty or missing view model returns the report data error without touching
                // any source.
                return Json(new
                {
                    err = ReportBuilderResource.e_ReportData
                });

            }

            foreach (ReportObjectModel ro in reportViewModel.ReportObjects)
            {

                // TypeId is compared without upper-casing, so only table objects whose id is in
                // the constant's case get variables appended; all other objects are skipped by the
                // continue.
                switch (ro.TypeId)
                {
                    case TableReportObject://Table
                        {
                            Dictionary<string, string> dynamicVariables = TableSourceProxy.GetDynamicVariables(ro.SourceId, TenantId);

                            if (dynamicVariables != null && dynamicVariables.Count >= 1)
                            {
                                foreach (KeyValuePair<string, string> dv in dynamicVariables)
                                {
                                    // Variables from the table source are appended to the object's
                                    // existing list, each with a new VariableId, and the updated
                                    // model is returned as posted.
                                    ro.DynamicVariables.Add(new DynamicVariable()
                                    {
                                        VariableId = Guid.NewGuid().ToString(),
                                        Name = dv.Key,
                                        Value  = dv.Value
                                    });   
                                }
                            }
                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }


            return Json(reportViewModel);

        }
        #endregion

    }
}
