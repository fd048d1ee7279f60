/*
 * Serves the query builder screens: it lists, creates, edits, copies, deletes, executes and
 * exports saved queries, and manages relations between queries, always scoped by the TenantId
 * field. Each action takes request values, calls static proxies such as QueryDetailsProxy,
 * FieldProxy, DataSourceProxy, ChartDetailsProxy and EntityProxy, and returns JSON, a view, a
 * partial view, exported file content or a redirect to Index. Actions that redirect leave messages
 * in TempData, and Index copies them into ModelState so the list page can show them. Execution and
 * export actions first pass the posted dynamic variables and bracketed query string keys through
 * PreprocessDynamicVaribles. Most failures are logged through ExceptionService with DefaultPolicy
 * and then reported as an Error value or a model error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;
using NorbeVex.Model.DataManagement;
using NorbeVex.QueryBuilderLibrary;
using NorbeVex.View;
using NorbeVex.Library;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Model.Reporting;
using System.IO;
using NorbeVex.Library.Helpers;
using System.Data;
using System.Web.Script.Serialization;
using NorbeVex.Reporting.DataSources.ServiceProxies;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Util.Library.Export;
using System.Text;
using System.Web;
using NorbeVex.Library.Exceptions;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ChartBuilder.ServiceProxies;
using NorbeVex.ChartBuilder.Model;
using System.Globalization;
using TormeLia.Models;
using NorbeVex.Model.UserManagement;

namespace TormeLia.Controllers
{
	/// <summary>
	/// The actions depend on TenantId, UserIdentity, ExceptionService and the proxies. None of them
	/// keeps state between requests except through TempData.
	/// </summary>
	public class QueryBuilderController : CelloController
	{
		/// <summary>
		/// This is the policy name passed to ExceptionService.HandleException in every catch block
		/// of this controller that logs.
		/// </summary>
		private const string DefaultPolicy = "ReportingExceptionLogger";
		/// <summary>
		/// This is resolved once, in the field initializer, when the controller instance is built.
		/// Every tenant-scoped proxy call and every QueryDetails built here uses this value.
		/// </summary>
		private string TenantId = TenantContext.GetTenantId("_QueryBuilder");
      
        /// <summary>
        /// This returns a JSON array made from the values of the dictionary of primary key fields.
        /// Any failure, including a null dictionary whose Values access throws, comes back as an
        /// object with an Error message, so the caller must check for Error before treating the
        /// result as an array.
        /// </summary>
        [HttpPost]
        public ActionResult GetPrimaryEntityPrimaryKey(string entityId)
        {
            try
            {
                var pkfields = FieldProxy.GetPrimaryFieldsForEntity(entityId, TenantId);
                return Json(pkfields.Values.ToList());
            }
            catch (Exception e)
            {
                
                return Json(new
                {
                    Error = e.Message
                });
            }
        }
        /// <summary>
        /// This returns the tenant field info for the entity as JSON. Any exception is turned into
        /// an object with an Error property instead of a server error.
        /// </summary>
        [HttpPost]
        public ActionResult GetPrimaryEntityTenantField(string entityId)
        {
            try
            {
                var tenantFieldInfo = FieldProxy.GetTenantFieldForEntity(entityId, TenantId);
                return Json(tenantFieldInfo);
            }
            catch (Exception e)
            {
                
                return Json(new
                {
                    Error = e.Message
                });
            }
        }

        /// <summary>
        /// Copy the selected global query.
        /// </summary>
        /// <param name="queryId">querId</param>
        /// <returns>ActionResult</returns>
        public ActionResult CopyGlobalQuery(string queryId)
        {
            try
            {
                // A result below 1 counts as a failed copy. A positive value is put into the
                // success text, so a result of 3 produces the copied message with 3 in its
                // placeholder.
                int result = QueryDetailsProxy.CopyGlobalQuery(queryId, TenantId, UserIdentity.UserId);

                if (result < 1)
                {
                    TempData["Success"] = Resources.QueryBuilderResource.e_GlobalQueryCopyFailed;
                }
                else
                {
                    TempData["Success"] = string.Format(Resources.QueryBuilderResource.m_GlobalQueryCopiedSuccessfully, result);
                }
            }
            catch (DuplicateQueryDetailsNameException ex)
            {
                TempData["Error"] = ex.Message;
            }
            catch (Exception ex)
            {
                TempData["Error"] = ex.Message;
            }

            // Every path ends here, and the message left in TempData is shown by Index through
            // TempDataToModelState.
            return RedirectToAction("Index");
        }

		public ActionResult CopyAllQueriesFromParent()
		{
			try
			{
				// The returned count decides the message. For example, 0 gives the no-queries
				// error and 4 gives the success text with 4 filled in.
				int copiedQueryCount = QueryDetailsProxy.CopyAllQueriesFromParent(TenantId);

				if (copiedQueryCount > 0)
				{
					TempData["Success"] = string.Format(Resources.QueryBuilderResource.m_QueriesCopiedSuccessfully, copiedQueryCount);
				}
				else
				{
					TempData["Error"] = Resources.QueryBuilderResource.m_NoQueriesAvailableToCopyFromParent;
				}

				return RedirectToAction("Index");
			}
			catch (Exception ex)
			{
				TempData["Error"] = ex.Message;

				return RedirectToAction("Index");
			}
		}
        /// <summary>
        /// Gets the global queries.
        /// </summary>
        /// <returns></returns>
        public PartialViewResult GlobalQueries()
        {
            // The empty dictionary lets the partial view still receive an empty list when the
            // proxy call throws, with the error recorded in ModelState.
            Dictionary<string, QueryDetails> globalqueries = new Dictionary<string, QueryDetails>();

            try
            {
                globalqueries = QueryDetailsProxy.GetAllGlobalReportQueries();
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("Error", ex.Message);
            }

            return PartialView(globalqueries.Values.ToList());
        }

		public ActionResult Index()
		{
			List<QueryDetails> queryDetailsList = null;
			try
			{
				
				// SaveQuery sets Status after a successful save. It is added here under the
				// Success key, and TempDataToModelState later adds it again under its own key.
				if (TempData["Status"] != null)
				{
					 ModelState.AddModelError("Success", TempData["Status"].ToString());
					
				}
				// Only QueryBuilderException is caught, so any other failure from this call
				// propagates out of the action.
				queryDetailsList = QueryDetailsProxy.GetAllQueryDetails(TenantId);
				ViewData["QueryList"] = queryDetailsList;
			}
			catch (QueryBuilderException ex)
			{
				ModelState.AddModelError("", ex.Message);
				ExceptionService.HandleException(ex, DefaultPolicy);
			}

			// This runs after the list is loaded, so redirect messages appear together with any
			// load error. Reading TempData here marks the entries as consumed for later requests.
			TempDataToModelState();

			return View();
		}

		/// <summary>
		/// Copies the temp data entries to ModelState to show in UI
		/// </summary>
		private void TempDataToModelState()
		{
			// Each TempData key becomes a ModelState entry with the same key, so success messages
			// travel as model errors. Views have to use the key to tell success from failure.
			foreach (var key in TempData.Keys)
			{
				ModelState.AddModelError(key, TempData[key].ToString());
			}
		}

		/// <summary>
		/// Checks the editability.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		public JsonResult CheckEditability(string queryId)
		{
			// The Style value tells the client how to display Message; "Error" blocks editing and
			// "Success" allows it.
			if (string.IsNullOrEmpty(queryId))
			{
				return Json(new { Message = Resources.QueryBuilderResource.e_Invalid_Query, Style = "Error" });
			}

			//check if there are any consumers for the query(like DataSource,Chart and Tablebuilder)
			Dictionary<string, IObjectSource> contents = DataSourceProxy.GetSourcesByContentId(queryId, TenantId);

			// A query that no data source uses has no charts or tables built on it either, so it
			// is reported as free without further lookups.
			if (contents == null || contents.Count <= 0)
			{
				return Json(new { Message = Resources.QueryBuilderResource.m_NoConsumersForThisQuery, Style = "Success" });
			}

			// The first source found with a chart, or with a table bound to this query id, ends
			// the check with the in-use error. For example, with sources A (nothing attached) and
			// B (one chart), the loop reaches B and returns Error.
			foreach (var content in contents)
			{
				Dictionary<string, ChartDetails> charts = ChartDetailsProxy.GetChartsBySourceId(content.Value.Id, content.Value.TenantId);
				Dictionary<string, IObjectSource> tables = TableSourceProxy.GetTableSourcesBySourceContentId(queryId, content.Value.TenantId);

				if ((charts != null && charts.Count > 0) || (tables != null && tables.Count > 0))
				{
					return Json(new { Message = Resources.QueryBuilderResource.e_QueryInUse, Style = "Error" });
				}
			}

			return Json(new { Message = Resources.QueryBuilderResource.m_NoConsumersForThisQuery, Style = "Success" });
		}

		/// <summary>
		/// Deletes the query.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		public ActionResult DeleteQuery(string queryId)
		{
			// An empty id returns to the list with no message.
			if (string.IsNullOrEmpty(queryId))
			{
				return RedirectToAction("Index");
			}
            try
            {
                Dictionary<string, IObjectSource> contents = DataSourceProxy.GetSourcesByContentId(queryId, TenantId);

                // With no data sources the query is deleted at once and the source cleanup below
                // is skipped.
                if (contents == null || contents.Count <= 0)
                {
                    QueryDetailsProxy.DeleteQueryDetails(queryId);
                    TempData["Success"] = Resources.QueryBuilderResource.s_deleteQuery;
                    return RedirectToAction("Index");
                }


                bool queryInUse = false;
                // Each source is handled on its own. Sources with no charts or tables are deleted
                // even when a later source turns out to be in use. For example, with A unused and
                // B charted, A is deleted, B and the query are kept, and the in-use error is
                // shown.
                foreach (var content in contents)
                {
                    Dictionary<string, ChartDetails> charts = ChartDetailsProxy.GetChartsBySourceId(content.Value.Id, content.Value.TenantId);
                    Dictionary<string, IObjectSource> tables = TableSourceProxy.GetTableSourcesBySourceContentId(queryId, content.Value.TenantId);
                    if ((charts != null && charts.Count > 0) || (tables != null && tables.Count > 0))
                    {
                        TempData["Error"] = Resources.QueryBuilderResource.e_QueryInUse;
                        queryInUse = true;
                        continue;
                    }
                    DataSourceProxy.DeleteSource(content.Value.Id, content.Value.TenantId);
                }

                // The query itself is deleted only when no source blocked the deletion.
                if (!queryInUse)
                {
                    QueryDetailsProxy.DeleteQueryDetails(queryId);
                    TempData["Success"] = Resources.QueryBuilderResource.s_deleteQuery;
                }
            }
            catch (QueryBuilderException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                TempData["Error"] = ex.Message;
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
                TempData["Error"] = ex.Message;
            }

			return RedirectToAction("Index");
		}

		/// <summary>
		/// Manages the query.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		public ActionResult ManageQuery(string queryId, QueryTypes QueryType)
		{
			 string queryModuleId = string.Empty;
			 string queryEntityId = string.Empty;
			 string qname = string.Empty;
			 string qdesc = string.Empty;
			 bool isGlobal = false;
			// Report queries may only be opened by users in the named role; anyone else is sent
			// back to the list with an access-denied message.
			if (QueryType == QueryTypes.ReportQuery && !UserIdentity.IsInRole("GR$Product_Admin"))
			{
				TempData["Error"] = Resources.QueryBuilderResource.e_accessdenied;
				return RedirectToAction("Index");
			}

			if (!string.IsNullOrEmpty(queryId))
			{
				try
				{
					// When the id matches a stored query, its module, primary entity, name,
					// description and render mode seed the editor.
					QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

					if (qd != null && qd.QueryInfo != null)
					{
						queryModuleId = qd.QueryInfo.ModuleId;
						queryEntityId = qd.QueryInfo.PrimaryEntityIdentifier;
						qname = qd.Name;
						qdesc = qd.Description;
						ViewData["renderMode"] = qd.RenderMode;
						// A query with an empty TenantId is treated as global.
						isGlobal = string.IsNullOrEmpty(qd.TenantId) == true;
					}
					else
					{
						// An unknown id is cleared, so the page falls back to Add mode instead of
						// editing a missing query.
						queryId = string.Empty;
					}
				}
				catch (QueryBuilderException qbex)
				{
					ExceptionService.HandleException(qbex, DefaultPolicy);
					ModelState.AddModelError("", qbex.Message);
					if (qbex.InnerException != null)
					{
						ModelState.AddModelError("", qbex.InnerException.Message);
					}
				}
				catch (UnauthorizedAccessException uaex)
				{
					ExceptionService.HandleException(uaex, DefaultPolicy);
					ModelState.AddModelError("", uaex.Message);
					if (uaex.InnerException != null)
					{
						ModelState.AddModelError("", uaex.InnerException.Message);
					}
				}
			}

			// This covers a query that loaded without a module, or a lookup that threw while
			// queryId was still set. In both cases the id remains but no module is known.
			if (string.IsNullOrEmpty(queryModuleId) && !string.IsNullOrEmpty(queryId))
			{
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_Invalid_Query);
			}

			// Passing the module id makes LoadModules mark the matching module as selected in the
			// dropdown.
			LoadModules(queryModuleId);

			ViewData["IsGlobalQuery"] = isGlobal;
			ViewData["moduleId"] = queryModuleId;
			ViewData["primaryEntityId"] = queryEntityId;
			ViewData["queryId"] = queryId;
			ViewData["queryName"] = qname;
			ViewData["queryDescription"] = qdesc;
			// An empty queryId means Add mode and any other value means Edit mode. This uses the
			// queryId after any clearing above.
			ViewData["FormMode"] = string.IsNullOrEmpty(queryId) ? CurrentFormMode.Add : CurrentFormMode.Edit;
			ViewData["QueryType"] = QueryType;
			return View();
		}

		/// <summary>
		/// Gets the query info.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		[HttpPost]
        public JsonResult GetQueryInfo(string queryId)
		{
			// Non-AJAX requests are rejected with an Error object instead of the query info.
			if (!Request.IsAjaxRequest())
			{
				return Json(new { Error = Resources.QueryBuilderResource.e_InvalidRequest });
			}

			try
			{
				QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

				// Only the QueryInfo part of the stored query is returned, not its name or
				// metadata.
				return qd != null ? Json(qd.QueryInfo) : Json(new { Error = Resources.QueryBuilderResource.e_NoQueryFound });
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);

				return Json(new { Error = Resources.QueryBuilderResource.e_QueryFetch });
			}
			catch (UnauthorizedAccessException uex)
			{
				ExceptionService.HandleException(uex, DefaultPolicy);

				return Json(new { Error = uex.Message });
			}
		}

		/// <summary>
		/// Gets the query details.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		[HttpPost]
        public JsonResult GetQueryDetails(string queryId)
		{
			if (!Request.IsAjaxRequest())
			{
				return Json(new { Error = Resources.QueryBuilderResource.e_InvalidRequest });
			}

			try
			{
				QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

				if (qd != null)
				{
					// The creator is shown by user name when membership details exist; otherwise
					// the raw CreatedBy value is shown.
					UserDetails ud = UserDetailsProxy.GetUserDetailsByUserId(qd.CreatedBy);
					string userName = ud != null && ud.MembershipDetails != null ? ud.MembershipDetails.UserName : qd.CreatedBy;

					// The date uses the format from DateTimeHelper with the invariant culture, so
					// the output does not vary with server culture.
					string createdDate = qd.CreatedOn.ToString(DateTimeHelper.GetDateFormat(), CultureInfo.InvariantCulture);

					// This reads QueryInfo without a null check. A stored query with no QueryInfo
					// throws here and reaches the final catch, which returns the exception
					// message.
					return Json(new
					{
						QueryId = qd.Identifier,
						Name = qd.Name,
						Description = qd.Description,
						CreatedDate = createdDate,
						CreatedBy = userName,
						ModuleId = qd.QueryInfo.ModuleId,
						PrimaryEntityId = qd.QueryInfo.PrimaryEntityIdentifier
					});
				}

				return Json(new { Error = Resources.QueryBuilderResource.e_NoQueryFound });
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);

				return Json(new { Error = Resources.QueryBuilderResource.e_QueryFetch });
			}
			catch (UnauthorizedAccessException uex)
			{
				ExceptionService.HandleException(uex, DefaultPolicy);

				return Json(new { Error = uex.Message });
			}
			catch (Exception ex)
			{
				ExceptionService.HandleException(ex, DefaultPolicy);

				return Json(new { Error = ex.Message });
			}
		}
        [HttpPost]
        public JsonResult GetAllGlobalVariables(QueryTypes queryType)
        {
            var gVariables = FieldProxy.GetAllGlobalVariables(queryType);

            // A null or empty set of variables is reported as an Error object, not as an empty
            // array.
            if (gVariables == null || gVariables.Count < 1)
            {
                return Json(new { Error = Resources.QueryBuilderResource.e_nilGlobalVariables });
            }

            // DenyGet makes the JsonResult refuse GET requests, which matches the HttpPost
            // attribute.
            return Json(gVariables, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Called when [manage Query partial].
        /// </summary>
        /// <param name="forms">The forms.</param>
        /// <returns></returns>
        [HttpPost]
		public ActionResult ManageQuery(FormCollection forms)
		{
			// No module is preselected here, and name and description start blank even in Edit
			// mode.
			LoadModules();
			ViewData["queryId"] = forms["queryId"];
			ViewData["queryName"] = string.Empty;
			ViewData["queryDescription"] = string.Empty;
			ViewData["FormMode"] = string.IsNullOrEmpty(forms["queryId"]) ? CurrentFormMode.Add : CurrentFormMode.Edit;

			// AJAX callers get only the QueryGenerator partial; a normal post gets the full view.
			if (Request.IsAjaxRequest())
			{
				return PartialView("QueryGenerator");
			}

			return View();
		}

		/// <summary>
		/// Queries the relations.
		/// </summary>
		/// <param name="parentQueryId">The parent query id.</param>
		/// <returns></returns>
		public ActionResult QueryRelations(string parentQueryId)
		{
			// An empty id only records an error. The lookup below still runs and its outcome adds
			// to the view.
			if (string.IsNullOrEmpty(parentQueryId))
			{
				ModelState.AddModelError("", "Invalid queryId!");
			}

			try
			{
				QueryDetails parentQD = QueryDetailsProxy.GetQueryDetailsByQueryId(parentQueryId);

				if (parentQD == null)
				{
					ModelState.AddModelError("", "Invalid queryId!");
				}
				else
				{
					ViewData["QueryDetails"] = parentQD;
					// Both the relation list and the related query lookup may be null; views
					// receive null rather than an empty collection.
					Dictionary<string, QueryRelation> queryRelations = QueryDetailsProxy.GetQueryRelations(parentQueryId, TenantId);

					if (queryRelations != null)
					{
						ViewData["QueryRelationList"] = queryRelations.Values;
					}
					else
					{
						ViewData["QueryRelationList"] = null;
					}

					List<QueryDetails> queryDetails = QueryDetailsProxy.GetAllQueryDetails(TenantId);

					if (queryDetails != null)
					{
						// Queries are indexed by Identifier. A repeated Identifier makes
						// ToDictionary throw ArgumentException, which the first catch turns into a
						// model error.
						ViewData["RelatedQueriesList"] = queryDetails.ToDictionary(x => x.Identifier, y => y);
					}
					else
					{
						ViewData["RelatedQueriesList"] = null;
					}
				}
			}
			catch (ArgumentException argex)
			{
				ExceptionService.HandleException(argex, DefaultPolicy);
				ModelState.AddModelError("", argex.Message);
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				ModelState.AddModelError("", qbex.Message);
			}

			// AJAX requests receive only the relation grid partial.
			if (Request.IsAjaxRequest())
			{
				return PartialView("QueryRelationGrid");
			}

			return View();
		}

		/// <summary>
		/// Manages the query relations.
		/// </summary>
		/// <param name="queryRelationId">The query relation id.</param>
		/// <param name="parentQueryId">The parent query id.</param>
		/// <returns></returns>
		public ActionResult ManageQueryRelation(string queryRelationId, string parentQueryId)
		{
			// One action serves both verbs. A GET loads the relation for editing, and a POST
			// binds, validates and saves it, returning JSON on success.
			QueryRelation queryRelation = new QueryRelation();

			try
			{
				if (Request.HttpMethod == "POST")
				{
					// Binding uses the QueryRelation prefix, so form keys look like
					// QueryRelation.Name.
					TryUpdateModel(queryRelation, "QueryRelation");

					if (string.IsNullOrEmpty(queryRelation.Name))
					{
						ModelState.AddModelError("QueryRelation.Name", "Relation name required!");
					}

					if (string.IsNullOrEmpty(queryRelation.Name))
					{
						ModelState.AddModelError("QueryRelation.Name", "Relation name required");
					}

					if (string.IsNullOrEmpty(queryRelation.RelatedQueryId))
					{
						ModelState.AddModelError("QueryRelation.RelatedQueryId", "Choose a related query");
					}

					// Validation for VariableMappings
					Request.InputStream.Position = 0;
					string json = new StreamReader(Request.InputStream).ReadToEnd();

					var deserializer = new JavaScriptSerializer();

					var postedValues = deserializer.Deserialize<IDictionary<string, object>>(json);

					if (postedValues.ContainsKey("QueryRelation.VariableMappings"))
					{
						// Mappings are only taken when the posted value is a JSON object. Each
						// entry becomes key and string value, for example {"Region":"West"} gives
						// Region mapped to West.
						if (postedValues["QueryRelation.VariableMappings"] as IDictionary<string, object> != null)
						{
							queryRelation.VariableMappings = new Dictionary<string, string>();
							foreach (KeyValuePair<string, object> vm in postedValues["QueryRelation.VariableMappings"] as IDictionary<string, object>)
							{
								queryRelation.VariableMappings.Add(vm.Key, vm.Value.ToString());
							}
						}
					}

					// TenantId and ParentQueryId come from the server side and the route, not from
					// the posted form. An empty Id means a new relation and any other Id means an
					// update.
					if (ModelState.IsValid)
					{
						queryRelation.TenantId = TenantId;
						queryRelation.ParentQueryId = parentQueryId;

						if (string.IsNullOrEmpty(queryRelation.Id))
						{
							QueryDetailsProxy.AddQueryRelation(queryRelation);

							return Json(new
							{
								Message = "Query Relation added successfully!"
							});
						}
						else
						{
							QueryDetailsProxy.UpdateQueryRelation(queryRelation);
							return Json(new
							{
								Message = "Query Relation updated successfully!"
							});
						}
					}
				}
				else
				{
					// On GET with no relation id, the view gets an empty QueryRelation for the add
					// form.
					if (!string.IsNullOrEmpty(queryRelationId))
					{
						queryRelation = QueryDetailsProxy.GetQueryRelation(queryRelationId, TenantId);
					}
				}

				// This list feeds the related query dropdown for both verbs, and after a POST that
				// failed validation, because that path also falls through to here.
				List<QueryDetails> queryDetails = QueryDetailsProxy.GetAllQueryDetails(TenantId);

				// remove the current query from the drop down
				if (queryDetails != null)
				{
					// The parent is removed from the candidates so a query cannot be related to
					// itself through the dropdown.
					queryDetails.RemoveAll(x => x.Identifier == parentQueryId);
				}

				ViewData["RelatedQueries"] = queryDetails;

				// check if the current query can be associated wih another child query
				Dictionary<string, QueryRelation> qr = QueryDetailsProxy.GetQueryRelations(parentQueryId, TenantId);

				// Adding a child is allowed unless an existing relation of this parent already has
				// the ChildQuery type. For example, relations of types other than ChildQuery keep
				// it true, and one ChildQuery relation makes it false.
				ViewData["CanAddChildQuery"] = true;

				if (qr != null && qr.Count > 0)
				{
					ViewData["CanAddChildQuery"] = !qr.Any(x => x.Value.RelationType == QueryRelationType.ChildQuery);
				}
			}
			catch (ArgumentException argex)
			{
				ExceptionService.HandleException(argex, DefaultPolicy);
				ModelState.AddModelError("", argex.Message);
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				ModelState.AddModelError("", qbex.Message);
			}

			// Validation failures and caught exceptions render the view with the bound model and
			// ModelState errors.
			return View(queryRelation);
		}

		/// <summary>
		/// Gets the variable mappings.
		/// </summary>
		/// <param name="queryRelationId">The query relation id.</param>
		/// <param name="parentQueryId">The parent query id.</param>
		/// <param name="queryId">The query id.</param>
		/// <returns></returns>
		public ActionResult GetVariableMappings(string queryRelationId, string parentQueryId, string queryId)
		{
			// Missing ids are recorded as an error, but the lookups below still run.
			if (string.IsNullOrEmpty(queryId) || string.IsNullOrEmpty(parentQueryId))
			{
				ModelState.AddModelError("", "Invalid input!");
			}

			try
			{
				if (!string.IsNullOrEmpty(queryRelationId))
				{
					// The existing relation is loaded only when editing, so the view can prefill
					// current mappings.
					ViewData["QueryRelationDetails"] = QueryDetailsProxy.GetQueryRelation(queryRelationId, TenantId);
				}

				// These are the dynamic variables of the child query, which need values mapped
				// from the parent.
				Dictionary<string, string> dynamicVariables = QueryDetailsProxy.GetDynamicVariables(queryId);

				ViewData["DynamicVariables"] = dynamicVariables;

				// Parent details are fetched only when there are variables to map, so a child with
				// none shows no parent fields.
				if (dynamicVariables != null && dynamicVariables.Count > 0)
				{
					QueryDetails parentQueryDetails = QueryDetailsProxy.GetQueryDetailsByQueryId(parentQueryId);

					ViewData["ParentQueryDetails"] = parentQueryDetails;
				}
			}
			catch (ArgumentException argex)
			{
				ExceptionService.HandleException(argex, DefaultPolicy);
				ModelState.AddModelError("", argex.Message);
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				ModelState.AddModelError("", qbex.Message);
			}

			return View();
		}

		/// <summary>
		/// Deletes the query relation.
		/// </summary>
		/// <param name="queryRelationId">The query relation id.</param>
		/// <returns></returns>
		public JsonResult DeleteQueryRelation(string queryRelationId)
		{
			// An empty id is rejected before any proxy call.
			if (string.IsNullOrEmpty(queryRelationId))
			{
				return Json(new { Error = "Invalid input!" });
			}

			try
			{
				// The delete is scoped by TenantId as well as the relation id.
				QueryDetailsProxy.DeleteQueryRelation(queryRelationId, TenantId);

				return Json(new
				{
					Message = "Query relation deleted successfully!"
				});
			}
			catch (ArgumentException argex)
			{
				ExceptionService.HandleException(argex, DefaultPolicy);

				return Json(new
				{
					Error = argex.Message
				});
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);

				return Json(new
				{
					Error = qbex.Message
				});
			}
		}

		/// <summary>
		/// Saves the saved query and return its queryId.
		/// </summary>
		/// <param name="queryName">Name of the query.</param>
		/// <param name="queryDescription">The query description.</param>
		/// <param name="queryInfo">The query info.</param>
		/// <returns></returns>
		[HttpPost]
		public JsonResult SaveQuery(string queryId, string queryName, string queryDescription, QueryRenderMode renderMode, QueryInfo queryInfo, bool isglobal, QueryTypes queryType)
		{
			// The error collects a message from whichever catch runs, and the single Error
			// response at the end returns it.
			string error = string.Empty;

			if (string.IsNullOrEmpty(queryName))
			{
				return Json(new { Error = Resources.QueryBuilderResource.e_InvalidQueryName });
			}

			if (queryInfo == null)
			{
				return Json(new { Error = Resources.QueryBuilderResource.e_NullQueryInfo });
			}

			// Creation metadata is set fresh on every save from the current user and server clock,
			// including when an existing queryId is re-saved.
			QueryDetails queryDetails = new QueryDetails
			{
				Identifier = queryId,
				Name = queryName,
				Description = queryDescription,
				QueryInfo = queryInfo,
				CreatedBy = UserIdentity.UserId,
				CreatedOn = DateTime.Now,
				RenderMode = renderMode,
				Status = true,
				IsGlobal = isglobal,
				QueryType = queryType
			};

			// The current tenant is stored even when isglobal is true.
			queryDetails.TenantId = TenantId;

			try
			{
				QueryDetailsProxy.SaveQuery(queryDetails);
				// Status is set only when Identifier is non-empty after the save call. Index then
				// shows it after the client navigates back.
				if (!String.IsNullOrEmpty(queryDetails.Identifier))
				{
					TempData["Status"] = Resources.QueryBuilderResource.s_SaveQuery;
				}
				// The identifier goes back to the client so later saves and executions can refer
				// to the stored query.
				return Json(new { QueryId = queryDetails.Identifier });
			}
			catch (ArgumentException argEx)
			{
				ExceptionService.HandleException(argEx, DefaultPolicy);
				error = argEx.Message;
			}
			catch (InvalidQueryException invalidqueryex)
			{
				ExceptionService.HandleException(invalidqueryex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_InvalidQuery;
			}
			catch (DuplicateQueryDetailsNameException durex)
			{
				ExceptionService.HandleException(durex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_DuplicateQueryName;
			}
			catch (QueryConfigurationException qcex)
			{
				ExceptionService.HandleException(qcex, DefaultPolicy);
				error = qcex.Message;
			}
			catch (UnauthorizedAccessException uaex)
			{
				ExceptionService.HandleException(uaex, DefaultPolicy);
				error = uaex.Message;
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_SaveError;
                if (qbex.InnerException != null)
                {
                    // The inner message is appended directly after the generic save error text,
                    // without a separator.
                    error += qbex.InnerException.Message;
                }
			}

			return Json(new { Error = error });
		}


        /// <summary>
        /// Copies a Query.
        /// </summary>
        /// <param name="QueryId">The Query's Id that needs to be copied.</param>
        /// <param name="QueryName">The name of the new Query.</param>
        /// <param name="QueryDescription">The description of the new Query.</param>
        /// <returns>The result of the copy operation containing success or failure with message.</returns>
        public JsonResult CopyQuery(string queryId, string queryName, string queryDescription)
        {
            // Both a source id and a new name are required before the source is loaded.
            if (string.IsNullOrEmpty(queryId))
            {
                return Json(new { Error = "Select a valid Query!" });
            }

            if (string.IsNullOrEmpty(queryName))
            {
				return Json(new { Error = "Enter a valid Query Name!" });
            }

            try
            {
                QueryDetails currentQueryDetails = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

                if (currentQueryDetails == null)
                {
                    return Json(new { Error = "Query details not found! Invalid queryId!" });
                }

                // The loaded record is reused with only Identifier blanked and Name and
                // Description replaced. QueryInfo, TenantId, CreatedBy and the other fields are
                // saved as loaded.
                currentQueryDetails.Identifier = string.Empty;
                currentQueryDetails.Name = queryName;
                currentQueryDetails.Description = queryDescription;

                QueryDetailsProxy.SaveQuery(currentQueryDetails);
            }
            catch (ArgumentException argEx)
            {
                ExceptionService.HandleException(argEx, DefaultPolicy);
				return Json(new { Error = argEx.Message });
            }
            catch (UnauthorizedAccessException uaex)
            {
                ExceptionService.HandleException(uaex, DefaultPolicy);
				return Json(new { Error = uaex.Message });
            }
            catch (DuplicateQueryDetailsNameException duplicateNameException)
            {
                ExceptionService.HandleException(duplicateNameException, DefaultPolicy);
				return Json(new { Error = duplicateNameException.Message });
            }
            catch (QueryBuilderException qbex)
            {
                ExceptionService.HandleException(qbex, DefaultPolicy);
				return Json(new { Error = qbex.Message });
            }

            // This success message is returned only when the save did not throw one of the caught
            // exceptions.
            return Json(new { Message = "Query copied successfully!" });
        }

		/// <summary>
		/// Gets the entities for the given module id.
		/// </summary>
		/// <param name="moduleId">The module id.</param>
		/// <returns></returns>
		public JsonResult GetEntitiesForModuleId(string moduleId)
		{
			try
			{
				//Retrieve Accessible Entities based on the permissions
				List<string> entities = QueryDetailsProxy.GetAllViewableEntities(moduleId, TenantId);

				// Entity names are sorted with the default string comparer before being returned.
				// An empty list falls through to the Error response, just as a caught exception
				// does.
				if (entities != null && entities.Count > 0)
				{
					entities.Sort();

					return Json(entities);
				}
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
			}

			return Json(new
			{
				Error = string.Format(Resources.QueryBuilderResource.e_NoModuleForEntity, moduleId)
			});
		}
		
		/// <summary>
		/// Gets the field info for the given EntityId
		/// </summary>
		/// <param name="entityId">The EntityId</param>
		/// <returns></returns>
		public JsonResult GetFieldInfoForEntityId(string queryId, string entityId)
		{
			try
			{
				Dictionary<string, EntityFieldInfo> fields = null;

				// Without a queryId, fields come from the entity alone. With one, the query-aware
				// overload is used.
				if (string.IsNullOrEmpty(queryId))
				{
					fields = QueryDetailsProxy.GetFieldInfoForEntityId(entityId, TenantId);
				}
				else
				{
					fields = QueryDetailsProxy.GetFieldInfoForEntityId(queryId, entityId, TenantId);
				}
				

				if (fields != null && fields.Count > 0)
				{
					// Only the listed properties are projected into the JSON. Each element carries
					// display, type, visibility and privilege flags for the editor.
					return Json(fields.Values.Select(c => new
					{
						DisplayName = c.DisplayName,
						EntityName = c.EntityName,
						FieldIdentifier = c.FieldIdentifier,
						MappedFieldName = c.MappedFieldName,
						IsExtensionField = c.IsExtensionField,
						IsReferenceField = c.IsReferenceField,
						IsNullable = c.IsNullable,
						MaxLength = c.MaxLength,
						Type = c.Type,
						IsExpressionColumn = c.IsExpressionColumn,
						IsVisible = c.IsVisible,
						HasPrivilege = c.HasPrivilege
					}));
				}
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
			}

			return Json(new
			{
				Error = string.Format(Resources.QueryBuilderResource.e_NoEntityFields, entityId)
			});
		}

        /// <summary>
        /// Exports the saved query.
        /// </summary>
        /// <param name="QueryId">Query Id</param>
        /// <returns></returns>
        public ContentResult ExportSavedQuery(string type, string QueryList, ExportFormat exportType, List<DynamicVariable> dynamicVariables)
        {
            // This text is returned if an early check fails. Catch blocks may replace it with
            // their own message.
            string error = Resources.QueryBuilderResource.e_ExportError;

            // QueryList is used as a single query id for the lookup below.
            if (string.IsNullOrEmpty(QueryList))
            {
                return Content(error);
            }

            try
            {
                QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(QueryList);
                // Global queries are executed under the current tenant by overwriting TenantId on
                // the loaded copy.
                if (qd.IsGlobal)
                    qd.TenantId = TenantId;
                Dictionary<string, string> variables = PreprocessDynamicVaribles(dynamicVariables);

                DataTable data = QueryDetailsProxy.ExecuteQueryDetails(qd, variables: variables);

                // Clear Response 
                Response.Clear();
                Response.Buffer = true;
                Response.Charset = "";

                // Spaces become underscores for the download file name. For example, "Sales
                // Report" exported as PDF gives a name starting with "Sales_Report_", then the
                // short date, then ".pdf".
                qd.Name = qd.Name.Replace(' ', '_');

                if (exportType == ExportFormat.PDF)
                {
                    Response.AddHeader("content-disposition", "attachment;filename=" + qd.Name + "_" + DateTime.Now.ToShortDateString() + ".pdf");
                    Response.ContentType = "application/pdf";

                    ExportUtil.ExportPDF(data, Response.OutputStream, UserIdentity.Name);
                }
                else if (exportType == ExportFormat.CSVCode)
                {
                    Response.AddHeader("content-disposition", "attachment;filename=" + qd.Name + "_" + DateTime.Now.ToShortDateString() + ".csv");
                    Response.ContentType = "application/vnd.ms-excel";

                    CSVConverter.ToCSV(data);
                    // The CSV text is encoded as ISO-8859-1 bytes and written straight to the
                    // output stream.
                    byte[] buffer = Encoding.GetEncoding("iso-8859-1").GetBytes(CSVConverter.ToCSV(data));

                    Response.OutputStream.Write(buffer, 0, buffer.Length);
                }
                else if (exportType == ExportFormat.CSVNative)
                {
                    Response.AddHeader("content-disposition", "attachment;filename=" + qd.Name + "_" + DateTime.Now.ToShortDateString() + ".csv");
                    Response.ContentType = "text/csv";
                    ExportUtil.ExportCSV(data, Response.OutputStream);
                }


                // Flushing, suppressing further content and completing the request end the
                // pipeline after the file is written. The Content returned below is therefore not
                // sent on success.
                Response.Flush();
                Response.SuppressContent = true;
                System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            catch (ArgumentException argEx)
            {
                ExceptionService.HandleException(argEx, DefaultPolicy);
                error = argEx.Message;
            }
            catch (InvalidQueryException invalidqueryex)
            {
                ExceptionService.HandleException(invalidqueryex, DefaultPolicy);
                error = Resources.QueryBuilderResource.e_InvalidQuery;
            }
            catch (QueryConfigurationException qcex)
            {
                ExceptionService.HandleException(qcex, DefaultPolicy);
                error = qcex.Message;
            }
            catch (UnauthorizedAccessException uaex)
            {
                ExceptionService.HandleException(uaex, DefaultPolicy);
                error = uaex.Message;
            }
            catch (QueryBuilderException qbex)
            {
                ExceptionService.HandleException(qbex, DefaultPolicy);
                error = Resources.QueryBuilderResource.e_ExportError;
            }
            catch (ExportException exportEx)
            {
                ExceptionService.HandleException(exportEx, DefaultPolicy);
                error = exportEx.Message;
            }

            // This is reached on success and on caught failures. Only after a failure does the
            // error text become the response body.
            return Content(error);
        }


		/// <summary>
		/// Exports the query
		/// </summary>
		/// <param name="queryId">The queryId</param>
		/// <param name="queryName">The queryName</param>
		/// <param name="queryDescription">The queryDescription</param>
		/// <param name="queryInfo">The queryInfo</param>
		/// <returns></returns>
		[HttpPost]
        public ContentResult Export(ExportFormat exportType, string queryId, string queryName, string queryDescription, QueryInfo queryInfo)
		{
			// Unlike ExportSavedQuery, this builds the query from the posted QueryInfo without
			// loading a stored query and passes no dynamic variables.
			string error = Resources.QueryBuilderResource.e_ExportError;

			QueryDetails queryDetails = new QueryDetails
			{
				Identifier = queryId,
				Name = queryName,
				Description = queryDescription,
				QueryInfo = queryInfo,
				TenantId = TenantId,
				CreatedBy = UserIdentity.UserId,
				CreatedOn = DateTime.Now,
				Status = true
			};

			try
			{
				DataTable data = QueryDetailsProxy.ExecuteQueryDetails(queryDetails);

				// An unsaved query with no name is exported as Un_Saved_Query; otherwise spaces in
				// the name become underscores.
				queryDetails.Name = string.IsNullOrEmpty(queryDetails.Name) ? "Un_Saved_Query" : queryDetails.Name.Replace(' ', '_');

				// Clear Response 
				Response.Clear();
				Response.Buffer = true;
				Response.Charset = "";

				if (exportType == ExportFormat.PDF)
				{
					Response.AddHeader("content-disposition", "attachment;filename=" + queryDetails.Name + "_" + DateTime.Now.ToShortDateString() + ".pdf");
                    Response.ContentType = "application/pdf";
					ExportUtil.ExportPDF(data, Response.OutputStream, UserIdentity.Name);
				}
				else if (exportType == ExportFormat.CSVCode)
				{
					Response.AddHeader("content-disposition", "attachment;filename=" + queryDetails.Name + "_" + DateTime.Now.ToShortDateString() + ".csv");
					Response.ContentType = "application/vnd.ms-excel";

					byte[] buffer = Encoding.GetEncoding("iso-8859-1").GetBytes(CSVConverter.ToCSV(data));

					Response.OutputStream.Write(buffer, 0, buffer.Length);
				}
				else if (exportType == ExportFormat.CSVNative)
				{
					Response.AddHeader("content-disposition", "attachment;filename=" + queryDetails.Name + "_" + DateTime.Now.ToShortDateString() + ".csv");
					Response.ContentType = "text/csv";
					ExportUtil.ExportCSV(data, Response.OutputStream);
				}

				Response.Flush();
				Response.SuppressContent = true;
				System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
			}
			catch (ArgumentException argEx)
			{
				ExceptionService.HandleException(argEx, DefaultPolicy);
				error = argEx.Message;
			}
            catch (InvalidQueryException invalidqueryex)
			{
				ExceptionService.HandleException(invalidqueryex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_InvalidQuery;
			}
			catch (UnauthorizedAccessException uaex)
			{
				// An access failure is reported with the invalid-query message, not the exception
				// text.
				ExceptionService.HandleException(uaex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_InvalidQuery;
			}
            catch (QueryConfigurationException qcex)
            {
                ExceptionService.HandleException(qcex, DefaultPolicy);
                error = qcex.Message;
            }
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				error = Resources.QueryBuilderResource.e_QueryExport;
			}
			catch (ExportException exportEx)
			{
				ExceptionService.HandleException(exportEx, DefaultPolicy);
				error = exportEx.Message;
			}

			return Content(error);
		}

        /// <summary>
        /// This serves server-side paging in the legacy DataTables protocol: sEcho is echoed back
        /// and rows are returned in aaData.
        /// </summary>
        public JsonResult ExcecutePagedQuery(QueryBuilderSearchCondition queryBuilderSearchCondition, List<DynamicVariable> dynamicVariables)
        {
            // Without paging values, only the total count is requested, with no record range.
            QuerySearchCondition querySearchCondition = new QuerySearchCondition
            {
                SetTotalCount = true
            };
            // iDisplayStart is zero-based, while RecordStart and RecordEnd are one-based and
            // inclusive. For example, start 20 and length 10 give records 21 to 30.
            if (queryBuilderSearchCondition.iDisplayStart != null && queryBuilderSearchCondition.iDisplayLength != null)
            {
                // A negative length resets both values to 0, which gives RecordStart 1 and
                // RecordEnd 0.
                if (queryBuilderSearchCondition.iDisplayLength < 0)
                {
                    //To Fix some server wrong configuration and query string exists issue
                    queryBuilderSearchCondition.iDisplayLength = queryBuilderSearchCondition.iDisplayStart = 0;
                }
                querySearchCondition = new QuerySearchCondition
                {
                    RecordStart = queryBuilderSearchCondition.iDisplayStart.Value + 1,
                    RecordEnd = queryBuilderSearchCondition.iDisplayStart.Value + queryBuilderSearchCondition.iDisplayLength.Value,
                    SetTotalCount = true
                };
            }

            DataTable dT = null;
            int totalRecordCount;

            var variables = PreprocessDynamicVaribles(dynamicVariables);
            //Execute with queryId if Query Id is available
            if (!string.IsNullOrEmpty(queryBuilderSearchCondition.queryId) && queryBuilderSearchCondition.queryInfo == null)
            {
                dT = QueryDetailsProxy.ExecuteQueryById(queryBuilderSearchCondition.queryId, TenantId, querySearchCondition, variables);
                // TotalCount is read back from the same condition object after execution.
                totalRecordCount = querySearchCondition.TotalCount;
            }
            //Execute with queryInfo 
            else
            {
                QueryDetails qd = new QueryDetails
                {
                    Identifier = queryBuilderSearchCondition.queryId,
                    Name = queryBuilderSearchCondition.queryName,
                    Description = queryBuilderSearchCondition.queryDescription,
                    QueryInfo = queryBuilderSearchCondition.queryInfo,
                    TenantId = TenantId,
                    CreatedBy = UserIdentity.UserId,
                    CreatedOn = DateTime.Now,
                    Status = true,
                    QueryType = queryBuilderSearchCondition.queryType,
                };
                dT = QueryDetailsProxy.ExecuteQueryDetails(qd, querySearchCondition, variables);
                totalRecordCount = querySearchCondition.TotalCount;
            }

            // A null table is answered with a JSON null, not with the DataTables envelope.
            if (dT == null)
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }

            // Each row becomes its ItemArray, so aaData is an array of arrays in column order.
            var rows = dT.Rows.Cast<DataRow>().Select(dr => dr.ItemArray).Cast<dynamic>().ToList();
            ViewData["totalRecords"] = totalRecordCount;
            // iTotalDisplayRecords equals iTotalRecords, so the client is told that no separate
            // filtered count exists.
            var jsonData = new
            {
                sEcho = queryBuilderSearchCondition.sEcho,
                iTotalRecords = totalRecordCount,
                iTotalDisplayRecords = totalRecordCount,
                aaData = rows,
            };

            return Json(jsonData, JsonRequestBehavior.AllowGet);
        }

		/// <summary>
		/// Executes the query with provided query string variables.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <param name="querySearchCondition">The query search condition.</param>
		/// <param name="renderMode">The render mode.</param>
		/// <param name="hideSettings">if set to <c>true</c> [hide settings].</param>
		/// <returns></returns>
		public ActionResult PreviewQueryResult(string queryId, QuerySearchCondition querySearchCondition, List<DynamicVariable> dynamicVariables, Dictionary<string, string> dynvars, QueryRenderMode renderMode = QueryRenderMode.Default, bool hideSettings = false)
		{
			// An empty id makes ModelState invalid, which skips execution but still renders the
			// view with a null result.
			if (string.IsNullOrEmpty(queryId))
			{
				ModelState.AddModelError("Error", "Invalid input!");
			}

			ViewData["queryId"] = queryId;
			ViewData["hideSettings"] = hideSettings;
			ViewData["renderMode"] = renderMode;

			DataTable result = null;

			if (ModelState.IsValid)
			{
				try
				{
					QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

					if (qd == null)
					{
						ModelState.AddModelError("Error", "Query details not available!");
					}
					else
					{
                        // Queries stored without a tenant run under the current tenant.
                        if (string.IsNullOrEmpty(qd.TenantId))
                        {
                            qd.TenantId = TenantId;
                        }
						ViewData["queryDetails"] = qd;

						// A stored render mode other than Default must match the requested mode
						// exactly. A query stored as Default can be previewed in any mode.
						if (qd.RenderMode != renderMode && qd.RenderMode != QueryRenderMode.Default)
						{
							ModelState.AddModelError("Error", string.Format("Cannot render this query in {0} mode.", renderMode));
						}
						else
						{
							ViewData["dynamicVariables"] = QueryDetailsProxy.GetDynamicVariables(queryId);

							// Without a posted condition, the preview fetches rows 0 to 50. A
							// posted condition with RecordEnd 0 is also capped at 50.
							if (querySearchCondition == null)
							{
								querySearchCondition = new QuerySearchCondition
								{
									RecordStart = 0,
									RecordEnd = 50
								};
							}

							if (querySearchCondition.RecordEnd == 0)
							{
								querySearchCondition.RecordEnd = 50;
							}

							querySearchCondition.SetTotalCount = true;
							// The call runs after hideSettings was set above, so bracketed query
							// string variables switch hideSettings to true.
							var variables = PreprocessDynamicVaribles(dynamicVariables);
							result = QueryDetailsProxy.ExecuteQueryDetails(qd, querySearchCondition, variables);
							ViewData["totalRecords"] = querySearchCondition.TotalCount;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionService.HandleException(ex, DefaultPolicy);
					// The inner exception message is preferred when present, since it usually
					// carries the detail.
					ModelState.AddModelError("Error", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
				}
			}

			if (Request.IsAjaxRequest())
			{
				return PartialView("QueryResult", result);
			}

			return View(result);
		}

		/// <summary>
		/// Executes the query.
		/// </summary>
		/// <param name="queryName">Name of the query.</param>
		/// <param name="queryDescription">The query description.</param>
		/// <param name="queryInfo">The query info.</param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult ExecuteQuery(string queryId, string queryName, string queryDescription, QueryInfo queryInfo, bool isglobal, QueryTypes queryType, List<DynamicVariable> dynamicVariables = null, QuerySearchCondition querySearchCondition = null, QueryRenderMode renderMode = QueryRenderMode.Default)
		{
			// A missing QueryInfo returns JSON, while every other path returns the QueryResult
			// partial, so callers must handle both shapes.
			if (queryInfo == null)
			{
				return Json(new { Error = Resources.QueryBuilderResource.e_NullQueryInfo });
			}

			ViewData["renderMode"] = renderMode;

			// The query is run from the posted definition, not from storage, so unsaved edits can
			// be tried out.
			QueryDetails queryDetails = new QueryDetails
			{
				Identifier = queryId,
				Name = queryName,
				Description = queryDescription,
				RenderMode = renderMode,
				QueryInfo = queryInfo,
				TenantId = TenantId,
				CreatedBy = UserIdentity.UserId,
				CreatedOn = DateTime.Now,
				Status = true,
				IsGlobal = isglobal,
				QueryType = queryType
			};

			ViewData["queryDetails"] = queryDetails;
			DataTable results = null;

			try
			{
				// With no condition the first page is rows 0 to 50. A posted condition with
				// RecordEnd 0 gets the same cap of 50 and keeps its RecordStart.
				if (querySearchCondition == null)
				{
					querySearchCondition = new QuerySearchCondition
					{
						RecordStart = 0,
						RecordEnd = 50,
						SetTotalCount = true
					};
				}
				else if (querySearchCondition.RecordEnd == 0)
				{
					querySearchCondition.RecordEnd = 50;
				}

				querySearchCondition.SetTotalCount = true;

				var variables = PreprocessDynamicVaribles(dynamicVariables);
				results = QueryDetailsProxy.ExecuteQueryDetails(queryDetails, querySearchCondition, variables);
				ViewData["totalRecords"] = querySearchCondition.TotalCount;
			}
			catch (ArgumentException argEx)
			{
				ExceptionService.HandleException(argEx, DefaultPolicy);
				ModelState.AddModelError("", argEx.Message);
			}
			catch (UnauthorizedAccessException uaex)
			{
				ExceptionService.HandleException(uaex, DefaultPolicy);
				ModelState.AddModelError("", uaex.Message);
			}
            catch (InvalidQueryException invalidqueryex)
			{
				ExceptionService.HandleException(invalidqueryex, DefaultPolicy);
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_InvalidQuery);
			}
			catch (DuplicateQueryDetailsNameException durex)
			{
				ExceptionService.HandleException(durex, DefaultPolicy);
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_DuplicateQueryName);
			}
			catch (QueryConfigurationException qcex)
			{
				ExceptionService.HandleException(qcex, DefaultPolicy);
				ModelState.AddModelError("", qcex.Message);
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				ModelState.AddModelError("", qbex.InnerException != null ? qbex.InnerException.Message : qbex.Message);
			}
            catch (NorbeVex.Model.GlobalVariables.GlobalVariablesException gvEx)
            {
                ExceptionService.HandleException(gvEx, DefaultPolicy);
                ModelState.AddModelError("", gvEx.InnerException != null ? gvEx.InnerException.Message : gvEx.Message);
            }
			catch (Exception ex)
			{
				ExceptionService.HandleException(ex, DefaultPolicy);
				ModelState.AddModelError("", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
			}

			// On failure the result is null, and the errors travel in ModelState to the partial
			// view.
			return PartialView("QueryResult", results);
		}

		/// <summary>
		/// Executes the query by id.
		/// </summary>
		/// <param name="queryId">The query id.</param>
		/// <param name="querySearchCondition">The query search condition.</param>
		/// <param name="renderMode">The render mode.</param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult ExecuteQueryById(string queryId, List<DynamicVariable> dynamicVariables, QuerySearchCondition querySearchCondition, QueryRenderMode renderMode = QueryRenderMode.Default)
		{
			// An empty id makes ModelState invalid. The stored query is still looked up before
			// that check.
			if (string.IsNullOrEmpty(queryId))
			{
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_InvalidQueryId);
			}

			ViewData["renderMode"] = renderMode;

			DataTable result = null;

			try
			{
				QueryDetails qd = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);
				ViewData["queryDetails"] = qd;

				if (ModelState.IsValid)
				{
					if (querySearchCondition == null)
					{
						querySearchCondition = new QuerySearchCondition();
					}
					// Any posted range is overridden, so this always returns the first page of
					// rows 0 to 50.
					querySearchCondition.SetTotalCount = true;
					querySearchCondition.RecordStart = 0;
					querySearchCondition.RecordEnd = 50;

					var variables = PreprocessDynamicVaribles(dynamicVariables);

					// An empty variable dictionary selects the overload without variables.
					// PreprocessDynamicVaribles returns an empty dictionary, never null.
					if (variables != null && variables.Count > 0)
					{

						result = QueryDetailsProxy.ExecuteQueryById(queryId, TenantId, querySearchCondition, variables);
					}
					else
					{
						result = QueryDetailsProxy.ExecuteQueryById(queryId, TenantId, querySearchCondition);
					}

					ViewData["totalRecords"] = querySearchCondition.TotalCount;
				}
			}
			catch (ArgumentException argEx)
			{
				ExceptionService.HandleException(argEx, DefaultPolicy);
				ModelState.AddModelError("", argEx.Message);
			}
			catch (InvalidQueryException invalidqueryex)
			{
				ExceptionService.HandleException(invalidqueryex, DefaultPolicy);
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_InvalidQuery);
			}
			catch (UnauthorizedAccessException uaex)
			{
				ExceptionService.HandleException(uaex, DefaultPolicy);
				ModelState.AddModelError("", Resources.QueryBuilderResource.e_InvalidQuery);
			}
			catch (QueryConfigurationException qcex)
			{
				ExceptionService.HandleException(qcex, DefaultPolicy);
				ModelState.AddModelError("", qcex.Message);
			}
			catch (QueryBuilderException qbex)
			{
				ExceptionService.HandleException(qbex, DefaultPolicy);
				ModelState.AddModelError("", qbex.Message);
			}

			return PartialView("QueryResult", result);
		}

        /// <summary>
        /// Prepoocesses the Dynamic Variables
        /// </summary>
        /// <param name="dynamicVariables"></param>
        /// <returns></returns>
        private Dictionary<string, string> PreprocessDynamicVaribles(List<DynamicVariable> dynamicVariables)
        {
            // Posted variables are added first, so for a repeated name the first posted value wins
            // over later ones and over query string values. Empty or null values become an empty
            // string, and the rest are URL-decoded.
            Dictionary<string, string> variables = new Dictionary<string, string>();

            if (dynamicVariables != null && dynamicVariables.Count > 0)
            {
                foreach (var dv in dynamicVariables)
                {
                    if (!variables.ContainsKey(dv.Name))
                    {
                        variables.Add(dv.Name, string.IsNullOrEmpty(dv.Value) ? string.Empty : HttpUtility.UrlDecode(dv.Value));
                    }
                }
            }

            // Query string keys with brackets also supply variables. For example,
            // dynvars[Region]=West gives Region mapped to West. A key with '[' but no later ']'
            // gives Substring a negative length, which throws ArgumentOutOfRangeException.
            foreach (var key in Request.QueryString.Keys)
            {
                if (key.ToString().Contains("["))
                {
                    var strKey = key.ToString().Substring(key.ToString().IndexOf('[') + 1, key.ToString().IndexOf(']') - key.ToString().IndexOf('[') - 1);

                    if (!variables.ContainsKey(strKey))
                    {
                        variables.Add(strKey, Request.QueryString[key.ToString()]);
                    }

                    // Any bracketed key hides the settings panel, and this overrides a
                    // hideSettings value the action set earlier.
                    ViewData["hideSettings"] = true;
                }
            }

            return variables;
        }
        /// <summary>
        /// Gets the related entities for given entityId.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public JsonResult GetRelatedEntitiesForEntityId(string moduleId, string entityId)
        {
            try
            {
                List<EntityMetaData> relatedEntitiesMD = QueryDetailsProxy.GetViewableRelatedEntities(moduleId, entityId, TenantId);

                // An empty list and any caught exception both fall through to the same Error
                // response naming the entity.
                if (relatedEntitiesMD != null && relatedEntitiesMD.Count > 0)
                {
                    return Json(relatedEntitiesMD);
                }
            }
            catch (ArgumentException argex)
            {
                ExceptionService.HandleException(argex, DefaultPolicy);
            }
            catch (QueryBuilderException qbex)
            {
                ExceptionService.HandleException(qbex, DefaultPolicy);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
            }

            return Json(new { Error = string.Format(Resources.QueryBuilderResource.e_NilRelatedEntity, entityId) });
        }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="q">The query string for lookup search.</param>
        /// <returns></returns>
        public JsonResult GetFieldValue(EntityFieldInfo fieldInfo, string q)
        {
            try
            {
                // The q text is passed to the lookup along with the field and tenant.
                List<string> fieldValues = FieldProxy.GetFieldValues(fieldInfo, q, TenantId);

                if (fieldValues != null && fieldValues.Count > 0)
                {
                    return Json(fieldValues);
                }
            }
            catch (ArgumentException argex)
            {
                ExceptionService.HandleException(argex, DefaultPolicy);
            }
            catch (QueryBuilderException qbex)
            {
                ExceptionService.HandleException(qbex, DefaultPolicy);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);
            }

            // With no values, or after any exception, the client gets a one-item list holding the
            // no-values text, with the same shape as a real result.
            List<string> fieldValues1 = new List<string> { Resources.QueryBuilderResource.e_NoValues };

            return Json(fieldValues1);
        }

        [HttpPost]
        public JsonResult GetDynamicVariables(string queryId)
        {
            try
            {
                var dynamicVariables = QueryDetailsProxy.GetDynamicVariables(queryId);

                if (dynamicVariables == null || dynamicVariables.Count < 1)
                {
                    return Json(new { Error = Resources.QueryBuilderResource.e_NoDynamicVariables });
                }

                // Each variable gets a new GUID as VariableId on every call, so ids differ between
                // requests. Type comes from the dictionary value.
                List<DynamicVariable> dynamicVars = new List<DynamicVariable>();
                DynamicVariable dynvar;
                foreach (var variable in dynamicVariables)
                {
                    dynvar = new DynamicVariable
                    {
                        VariableId = Guid.NewGuid().ToString(),
                        Name = variable.Key,
                        Type = variable.Value
                    };

                    dynamicVars.Add(dynvar);
                }

                return Json(dynamicVars);
            }
            catch (QueryBuilderException ex)
            {
                ExceptionService.HandleException(ex, DefaultPolicy);

                return Json(new { Error = ex.Message });
            }
        }

        /// <summary>
        /// Updates the field privileges.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <returns></returns>
        public JsonResult UpdateFieldPrivileges(List<EntityFieldInfo> fields)
        {
            // This empty-input response uses a lowercase error key, unlike the Error key used by
            // the other actions.
            if (fields == null || fields.Count < 1)
            {
                return Json(new { error = Resources.QueryBuilderResource.e_NoFields });
            }

            return Json(QueryDetailsProxy.UpdateFieldPrivileges(fields));
        }

        /// <summary>
        /// Saves the query as chart.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="chartName">Name of the chart.</param>
        /// <param name="chartOptions">The chart options.</param>
        /// <returns></returns>
        public JsonResult SaveAsChart(string queryId, string chartName, string chartOptions)
        {
            // All three inputs must be non-empty before the chart is saved for the current tenant
            // and user.
            if (string.IsNullOrEmpty(queryId) || string.IsNullOrEmpty(chartName) || string.IsNullOrEmpty(chartOptions))
            {
                return Json(new { Error = "Invalid input!" });
            }

            try
            {
                ChartDetailsProxy.SaveQueryAsChart(queryId, chartName, chartOptions, TenantId, UserIdentity.UserId);
            }
            catch (NorbeVex.ChartBuilder.ServiceContracts.DuplicateChartNameException dupex)
            {
                ExceptionService.HandleException(dupex, DefaultPolicy);

                return Json(new { Error = "Duplicate chart name! Please give another name." });
            }
            catch (NorbeVex.ChartBuilder.ServiceContracts.ChartBuilderException qbex)
            {
                ExceptionService.HandleException(qbex, DefaultPolicy);

                return Json(new { Error = qbex.Message });
            }

            // Success is signalled with Message set to true, not with a text.
            return Json(new { Message = true });
        }

        /// <summary>
        /// The chart type and theme default to "line" and "default" when the request omits them.
        /// </summary>
        public ActionResult PreviewRenderChart(string queryId, string type = "line", string theme = "default")
        {
            ViewData["queryId"] = queryId;
            ViewData["chart.type"] = type;
            ViewData["chart.theme"] = theme;

            return View();
        }

		private void LoadModules(string moduleId = null)
		{
			List<SelectListItem> moduleList = new List<SelectListItem>();

			try
			{
				// Only modules in the tenant's license package are offered. An empty or null
				// result leaves just the placeholder and adds an error.
				Dictionary<string, Module> licModules = EntityProxy.GetLicensePackageModulesForTenant(TenantId);

				if (licModules == null || licModules.Count == 0)
				{
					ModelState.AddModelError("Error", Resources.QueryBuilderResource.e_LicenseModules);
				}
				else
				{
					List<Module> modules = licModules.Values.ToList();

					// Modules are ordered by ModuleName using CompareTo, and the item whose
					// ModuleCode equals moduleId is marked selected.
					modules.Sort(delegate(Module p1, Module p2)
					{
						return p1.ModuleName.CompareTo(p2.ModuleName);
					});

					foreach (Module module in modules)
					{
						moduleList.Add(new SelectListItem
						{
							Text = module.ModuleName,
							Value = module.ModuleCode,
							Selected = !string.IsNullOrEmpty(moduleId) && moduleId.Equals(module.ModuleCode)
						});
					}
				}
			}
			catch (Exception ex)
			{
				ModelState.AddModelError("Error", ex.Message);
				ExceptionService.HandleException(ex, DefaultPolicy);
			}

			// The placeholder with value -1 is always inserted first, even after an error, so the
			// dropdown is never empty.
			moduleList.Insert(0, new SelectListItem
			{
				Value = "-1",
				Text = "--Select a module--"
			});

			ViewData["ModuleList"] = moduleList;
		}
	}
}
