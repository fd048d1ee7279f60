/*
 * Serves the partial views for listing, creating, editing and deleting a tenant's data sources,
 * and for finding the parameters a source's content uses. Each action fills ViewData with
 * drop-down lists built by the private helpers GetSourceContentTypes, GetPreBuiltQueries and
 * FillDataSources. It then renders the ManageDataSources, Index or SourceContentParameters
 * partial. Saving turns the posted SourceContentViewModel into a DataSource: a built-in query type
 * keeps only the chosen query id, while the other types store the whole view model serialized as
 * content. Reads, saves and deletes go through DataSourceProxy, scoped by the current user's
 * tenant id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.View;
using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.ServiceProxies;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;

namespace TormeLia.Controllers
{
    /// <summary>
    /// Every action returns a partial view, and every lookup or change is scoped by
    /// UserIdentity.TenantID.
    /// </summary>
    public class DataSourcesController : CelloController
    {
        /// <summary>
        /// Prepares the manage form. With an id, the stored source is loaded and its saved content
        /// is deserialized back into the view model. Without one, the form opens with the
        /// placeholder entries selected.
        /// </summary>
        [HttpGet]
        public PartialViewResult ManageDataSources(string editDataSourceId, string viewObjectId)
        {
            //open edit mode for the selected view
            if (!string.IsNullOrEmpty(editDataSourceId))
            {
                // The proxy returns an object source, and the cast assumes the stored item is a
                // DataSource.
                DataSource editDataSource = (DataSource)DataSourceProxy.GetSource(editDataSourceId, UserIdentity.TenantID);
                this.ViewData["dataSource"] = editDataSource;
                SourceContentViewModel sourceContentModel = null;
                // Built-in query sources are saved with null content, so for them no
                // sourceContentModel is put in ViewData.
                if (editDataSource.DataSourceContent != null && !string.IsNullOrEmpty(editDataSource.DataSourceContent.Content))
                {
                    sourceContentModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(editDataSource.DataSourceContent.Content);
                    ViewData["sourceContentModel"] = sourceContentModel;
                }
                GetSourceContentTypes(editDataSource.SourceTypeId);
                // For the type labeled Built-In Query Source, SourceContentId holds the chosen
                // query id, so it becomes the preselected query; other types show the query
                // placeholder.
                if (editDataSource.SourceTypeId.Equals("35782E2D-8FE9-4444-8C8D-D5F77855BE29", StringComparison.OrdinalIgnoreCase))
                {
                    GetPreBuiltQueries(editDataSource.SourceContentId);
                }
                else
                {
                    GetPreBuiltQueries(null);
                }
            }
            //new mode
            else
            {
                GetSourceContentTypes(null);
                GetPreBuiltQueries(null);
            }
            this.ViewData["viewObjectId"] = viewObjectId;
            return PartialView("ManageDataSources");
        }

        /// <summary>
        /// The three drop-downs are filled first, so every early return can re-render the form with
        /// its lists. An empty type selection skips the save and falls through to the Index view.
        /// </summary>
        [HttpPost]
        public PartialViewResult ManageDataSources(SourceContentViewModel scvm)
        {
            GetSourceContentTypes();
            GetPreBuiltQueries();
            FillDataSources();
            if (scvm != null && !string.IsNullOrEmpty(scvm.SourceContentTypes))
            {
                // -1 is the placeholder key added by GetSourceContentTypes, meaning no type was
                // chosen.
                if (scvm.SourceContentTypes.Equals("-1"))
                {
                    this.ViewData["statusMessage"] = Resources.DataSourcesResource.e_InvalidSourceContentType;
                    return PartialView("ManageDataSources");
                }

                DataSource dataSource = new DataSource();
                dataSource.Id = scvm.DataSource_Id;
                dataSource.Name = scvm.DataSource_Name;
                dataSource.SourceTypeId = scvm.SourceContentTypes;
                dataSource.TenantId = UserIdentity.TenantID;
                // A built-in query source stores no content of its own and only references the
                // selected query by id.
                if (scvm.SourceContentTypes.Equals("35782E2D-8FE9-4444-8C8D-D5F77855BE29", StringComparison.OrdinalIgnoreCase))
                {
                    dataSource.DataSourceContent = null;
                    // Both the placeholder -1 and the text undefined are rejected. This throw sits
                    // outside the try below, so it leaves the action instead of showing as a
                    // status message.
                    if (scvm.BuiltInQuerySources.Equals("-1") || scvm.BuiltInQuerySources.Equals("undefined", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new DataSourceException(Resources.DataSourcesResource.e_InvalidSource);
                    }
                    dataSource.SourceContentId = scvm.BuiltInQuerySources;
                }
                else
                {
                    // Other types keep the whole view model serialized as content, which is what
                    // the GET action deserializes for editing. Created and updated stamps on the
                    // content are both set to now on every save.
                    dataSource.DataSourceContent = new SourceContent { ContentId = scvm.SourceContent_Id, Content = SerializationHelper.SerializeObject(scvm) };
                    dataSource.SourceContentId = scvm.SourceContent_Id;
                    dataSource.DataSourceContent.UpdatedBy = dataSource.DataSourceContent.CreatedBy = NorbeVex.Library.UserIdentity.UserId;
                    dataSource.DataSourceContent.UpdatedOn = dataSource.DataSourceContent.CreatedOn = DateTime.Now;
                    dataSource.DataSourceContent.Status = true;
                }
                string dataSourceId;
                try
                {
                    //insert
                    if (string.IsNullOrEmpty(scvm.DataSource_Id))
                    {
                        dataSource.CreatedBy = UserIdentity.UserId;
                        dataSource.CreatedOn = DateTime.Now;
                        dataSource.Status = true;
                        dataSourceId = DataSourceProxy.AddSource(dataSource);
                        // The new id is written back so FillDataSources at the end preselects the
                        // saved source.
                        scvm.DataSource_Id = dataSourceId;
                        // An empty id from AddSource counts as a failed save.
                        if (!string.IsNullOrEmpty(dataSourceId))
                        {
                            this.ViewData["statusMessage"] = Resources.DataSourcesResource.m_SaveSuccess;
                        }
                        else
                        {
                            this.ViewData["statusMessage"] = Resources.DataSourcesResource.e_SaveError;
                        }
                    }
                    else
                    {
                        dataSource.UpdatedBy = UserIdentity.UserId;
                        dataSource.UpdatedOn = DateTime.Now;
                        // Only a result above zero counts as success; for example, 0 reports the
                        // save error.
                        int result = DataSourceProxy.UpdateSource(dataSource);
                        if (result > 0)
                        {
                            this.ViewData["statusMessage"] = Resources.DataSourcesResource.m_SaveSuccess;
                        }
                        else
                        {
                            this.ViewData["statusMessage"] = Resources.DataSourcesResource.e_SaveError;
                        }
                    }
                }
                catch (InvalidSourceContentException ee)
                {
                    ModelState.AddModelError("statusMessage", ee.Message);
                    ViewData["statusMessage"] = ee.Message;
                    return PartialView("ManageDataSources");
                }
                catch (Exception ex)
                {
                    ModelState.AddModelError("statusMessage", ex.Message);
                    ViewData["statusMessage"] = ex.Message;
                    return PartialView("ManageDataSources");
                }
            }
            // This second call rebuilds the list filled at the start, now with the saved id
            // selected.
            FillDataSources(scvm.DataSource_Id);
            return PartialView("Index");
        }

        /// <summary>
        /// A missing viewObjectId is replaced by a fresh GUID, so the view always gets one.
        /// </summary>
        public PartialViewResult Index(string viewObjectId, string dataSourceId)
        {
            FillDataSources(dataSourceId);
            this.ViewData["viewObjectId"] = string.IsNullOrEmpty(viewObjectId) ? Guid.NewGuid().ToString() : viewObjectId;
            return PartialView("Index");
        }

        /// <summary>
        /// Builds the list of a source's parameter names, each with a null value, for the
        /// SourceContentParameters view. For the type labeled Stored Procedure, the names come from
        /// the metadata service using the named connection string. Returns null when no names are
        /// found.
        /// </summary>
        public PartialViewResult FetchSourceParameters(string viewObjectId, string paramSourceContent, string ContentType)
        {
            List<string> parametersList = null;
            if (ContentType.Equals("56B8A747-C55D-42A8-A801-2C66E9EC2AAC", StringComparison.OrdinalIgnoreCase))
            {
                parametersList = QueryMetaDataProxy.DiscoverSqlSpParameters(paramSourceContent, DBHelpers.GetNorbeVexConnectionStringName);
            }
            else
            {
                // Any other content is scanned for @ followed by word characters, e.g. "where
                // a=@Id and b=@Id or c=@Name" yields @Id, @Id, @Name.
                System.Text.RegularExpressions.MatchCollection matchs = System.Text.RegularExpressions.Regex.Matches(paramSourceContent, @"@[\w]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (matchs == null || matchs.Count < 1)
                {
                    return null;
                }
                parametersList = new List<string>();
                foreach (var match in matchs)
                {
                    parametersList.Add(match.ToString());
                }
            }
            if (parametersList == null || parametersList.Count < 1)
            {
                return null;
            }
            List<Parameters> paramsDictionary = new List<Parameters>();
            // Distinct drops repeats with case-sensitive comparison, so @Id and @id would both
            // stay.
            foreach (string key in parametersList.Distinct())
            {
                paramsDictionary.Add(new Parameters { ParamName = key, ParamValue = null });
            }
            this.ViewData["parameters"] = paramsDictionary;
            return PartialView("SourceContentParameters");
        }

        /// <summary>
        /// The data source list is filled from the service before the delete call runs.
        /// </summary>
        [HttpPost]
        public PartialViewResult DeleteSource(string viewObjectId, string deleteDataSourceId)
        {
            FillDataSources();
            // An empty id returns the list without calling the service.
            if (string.IsNullOrEmpty(deleteDataSourceId))
            {
                return PartialView("Index");
            }
            int result = DataSourceProxy.DeleteSource(deleteDataSourceId, UserIdentity.TenantID);
            if (result > 0)
            {
                this.ViewData["successMessage"] = Resources.DataSourcesResource.m_DeleteSuccess;
                // The success message also goes to TempData, which lasts into the next request; a
                // failure message is only set in ViewData.
                this.TempData["statusMessage"] = Resources.DataSourcesResource.m_DeleteSuccess;
            }
            else
            {
                this.ViewData["successMessage"] = Resources.DataSourcesResource.e_DeleteError;
            }
            return PartialView("Index");
        }

        /// <summary>
        /// Builds the built-in query drop-down from the tenant's id-to-name pairs, led by the -1
        /// placeholder, which is preselected when no id is given. A returned query keyed -1 would
        /// make Add throw for the duplicate key.
        /// </summary>
        private void GetPreBuiltQueries(string selectedQueryId = null)
        {
            Dictionary<string, string> prebuiltQueries = QueryDetailsProxy.GetShallowQueryDetails(UserIdentity.TenantID);
            Dictionary<string, string> selectionList = new Dictionary<string, string>();
            selectionList.Add("-1", "--Choose A BuiltInQuery--");
            foreach (KeyValuePair<string, string> item in prebuiltQueries)
            {
                selectionList.Add(item.Key, item.Value);
            }
            if (string.IsNullOrEmpty(selectedQueryId))
            {
                selectedQueryId = "-1";
            }
            this.ViewData["BuiltInQuerySources"] = new SelectList(selectionList, "Key", "Value", selectedQueryId);
        }

        /// <summary>
        /// Builds the data source drop-down keyed by id and showing each source's Name, with the -1
        /// placeholder first. The placeholder is selected when no id is passed, as in the calls at
        /// the start of the POST and delete actions.
        /// </summary>
        private void FillDataSources(string dataSourceId = null)
        {
            Dictionary<string, IObjectSource> dataSources = DataSourceProxy.GetAllSources(UserIdentity.TenantID);
            //build drop-down list
            Dictionary<string, string> selectionList = new Dictionary<string, string>();
            selectionList.Add("-1", "--Choose A DataSource--");
            foreach (KeyValuePair<string, IObjectSource> item in dataSources)
            {
                selectionList.Add(item.Key, item.Value.Name);
            }
            dataSourceId = string.IsNullOrEmpty(dataSourceId) ? "-1" : dataSourceId;
            this.ViewData["dataSources"] = new SelectList(selectionList, "Key", "Value", dataSourceId);
        }

        /// <summary>
        /// Fixed list of the three content types plus a -1 placeholder. Its keys are the type ids
        /// the other actions compare against case-insensitively.
        /// </summary>
        private void GetSourceContentTypes(string selectedTypeId = null)
        {
            Dictionary<string, string> types = new Dictionary<string, string>
            {
                { "-1", "--Choose A SourceContent--" },
                { "295CE098-8B9B-454C-B65C-1FEC6F7B69EA", "Text" },
                { "56B8A747-C55D-42A8-A801-2C66E9EC2AAC", "Stored Procedure" },
                { "35782E2D-8FE9-4444-8C8D-D5F77855BE29", "Built-In Query Source" }
            };
            if (string.IsNullOrEmpty(selectedTypeId))
            {
                selectedTypeId = "-1";
            }
            this.ViewData["SourceContentTypes"] = new SelectList(types, "Key", "Value", selectedTypeId);
        }
    }
}
