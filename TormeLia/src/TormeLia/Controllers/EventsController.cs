/*
 * Serves the MVC screens for scheduled events. It reads and saves event metadata and the event's
 * template, links jobs to events along with workflow parameters, deletes events and jobs, and
 * builds a jsTree JSON of events grouped by category. It also pages through event audit records
 * and triggers an event by hand from posted XML. Each action calls service proxies with the
 * TenantId field, catches a chosen set of exception types, and logs them through ExceptionService
 * under one policy. The message then goes to ModelState for partial views or into a
 * JsonErrorMessage for JSON actions. The private Load helpers fill the ViewData and ViewBag select
 * lists that the views bind to, so they must run before the view result is returned.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Collections.Generic;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.View;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.WorkFlow.ServiceProxies;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Integration.ServiceProxies;
using NorbeVex.Integration;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.EventScheduler.EventPublishingEngine;
using System.Xml;
using System.Globalization;
using Resources;
using NorbeVex.Template.ServiceProxies;
using NorbeVex.Template.Model;
using NorbeVex.EventScheduler.ServiceProxies.Documention;

namespace TormeLia.Controllers
{
    /// <summary>
    /// Every action reads the two fields below, so all proxy calls for one request share the same
    /// tenant and user values.
    /// </summary>
    public class EventsController : CelloController
    {
        /// <summary>
        /// The field initializer runs once for each controller instance. LoadWorkflowDetails,
        /// DeleteEvent and TestEvent use UserIdentity.TenantID instead of this field.
        /// </summary>
        string TenantId = TenantContext.GetTenantId("_CelloEvents");
        string UserId = UserIdentity.UserId;

        /// <summary>
        /// This logging policy name is passed to every ExceptionService.HandleException call in the
        /// controller.
        /// </summary>
        const string policyName = "EventSchedulerExceptionLogger";

        /// <summary>
        /// Returns the default view with no model; the partial actions below supply its content.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        ///     Gets all event details
        /// </summary>
        /// <param name="eventId"> Event Id</param>
        /// <returns></returns>
        public PartialViewResult GetEventDetails(string eventId)
        {

            // An empty id leaves ModelState invalid, so the service call is skipped and the
            // partial view receives a null model.
            if (string.IsNullOrEmpty(eventId))
            {
                ModelState.AddModelError("Error", EventsResource.e_EventId);
            }
            EventMetadata eventDetails = null;
            if (ModelState.IsValid)
            {
                try
                {
                    // The result goes to ViewBag as well as being the model, so the view can read
                    // it either way.
                    eventDetails = EventServiceProxy.GetEventDetailsByEventId(eventId, TenantId);
                    ViewBag.EventDetails = eventDetails;
                    // When no event is found, an empty id is passed so the template dropdown has
                    // nothing preselected. LoadTemplateList can throw TemplateException, which is
                    // caught below.
                    LoadTemplateList(eventDetails != null ? eventDetails.TemplateId : string.Empty);
                }
                catch (ArgumentNullException nae)
                {

                    ExceptionService.HandleException(nae, policyName);
                    ModelState.AddModelError("Error", nae.Message);
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    ModelState.AddModelError("Error", ae.Message);
                }
                catch (UnauthorizedAccessException uae)
                {
                    ExceptionService.HandleException(uae, policyName);
                    ModelState.AddModelError("Error", uae.Message);
                }
                catch (EventActivityException ee)
                {
                    ExceptionService.HandleException(ee, policyName);
                    ModelState.AddModelError("Error", ee.Message);
                }
                catch (TemplateException ete)
                {
                    ExceptionService.HandleException(ete, policyName);
                    ModelState.AddModelError("Error", ete.Message);
                }
            }
            // After an error the model is whatever was fetched before the throw, possibly null.
            // The messages reach the view only through ModelState.
            return PartialView(eventDetails);
        }
        /// <summary>
        /// Load Template List as select List
        /// </summary>
        /// <param name="templateId">Template Id</param>
        private void LoadTemplateList(string templateId)
        {
            // Only templates in the "EventTemplate" category for the current tenant are offered.
            var templates = TemplateProxy.GetAllTemplateDetailsByCategory(TenantId, "EventTemplate");
            if (templates != null && templates.Count > 0)
            {
                // Option values are TemplateId and the shown text is TemplateName, sorted by name.
                // templateId picks the selected entry, and if it matches no template, nothing is
                // selected.
                ViewData["TemplateList"] = new SelectList(templates.Values.OrderBy(x => x.TemplateName), "TemplateId", "TemplateName", templateId);
            }
            else
            {
                // With no templates, the view still gets one selected placeholder whose value is
                // empty, so posting the form sends an empty template id.
                ViewData["TemplateList"] = new List<SelectListItem> { new SelectListItem { Text = EventsResource.opt_TemplateNotFound, Value = "", Selected = true } };
            }
        }
        /// <summary>
        ///     Add Job to Event
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="jobId">Job Id</param>
        /// <param name="wfJobParam">Job Parameter</param>
        /// <returns></returns>
        [ValidateInput(false)]
        public JsonResult AddEventJob(string eventId, string jobId, WFJobParameter wfJobParam)
        {
            // This check returns before any validation, so a missing event id gives a single fixed
            // error message instead of ModelState errors.
            if (string.IsNullOrEmpty(eventId))
            {
                return Json(new JsonErrorMessage<string>(EventsResource.e_EventIdRequest));
            }
            ViewData["eventId"] = eventId;
            ViewData["jobId"] = jobId;
            ViewData["wfJobParam"] = wfJobParam;
            // Adds field-keyed errors for a missing workflow name or map XPath; those errors make
            // the else branch below return them.
            ValidateJobParameter(wfJobParam);
            if (ModelState.IsValid)
            {
                try
                {
                    // The job is linked to the event before its parameters are stored. Nothing
                    // here undoes the link if AddJobParameter throws afterwards.
                    EventSchedulerProxy.AddEventJob(eventId, jobId, TenantId);
                    // A new parameter record records CreatedBy, and Status is set to true.
                    var jobParameter = new JobParameters
                    {
                        EventId = eventId,
                        JobId = jobId,
                        EventJobParameter = wfJobParam,
                        TenantId = TenantId,
                        CreatedBy = UserId,
                        Status=true
                    };
                    JobParameterServiceProxy.AddJobParameter(jobParameter);
                    return Json(new JsonSuccessMessage<string>(EventsResource.s_AddEventJob));
                }
                catch (ArgumentNullException nae)
                {

                    ExceptionService.HandleException(nae, policyName);
                    return Json(new JsonErrorMessage<string>(nae.Message));
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    return Json(new JsonErrorMessage<string>(ae.Message));
                }
                catch (EventScheduleException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    return Json(new JsonErrorMessage<string>(ae.Message));
                }
                catch (EventActivityException ee)
                {
                    ExceptionService.HandleException(ee, policyName);
                    return Json(new JsonErrorMessage<string>(ee.Message));
                }
            }
            else
            {
                // Flattens the errors of every ModelState key into one list. Binding errors and
                // ValidateJobParameter errors come back together.
                return Json(new JsonErrorMessage<IEnumerable<ModelError>>(ModelState.Values.SelectMany(x => x.Errors)));
            }
        }
        /// <summary>
        ///  Edit Job to Event
        /// </summary>
        /// <param name="id">Event Job Parameter Id</param>
        /// <param name="eventId">Event Id</param>
        /// <param name="jobId">Job Id</param>
        /// <param name="wfJobParam">Job Parameter</param>
        /// <returns></returns>
        [ValidateInput(false)]
        public JsonResult UpdateJobParameter(string id, string eventId, string jobId, WFJobParameter wfJobParam)
        {
            // All three ids are required because the update targets an existing parameter record
            // (id) that belongs to that event and job.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(jobId))
            {
                return Json(new JsonErrorMessage<string>(EventsResource.e_Request));
            }

            // Applies the same WFName and MapIdXPath rules as AddEventJob, so an edit cannot clear
            // those fields.
            ValidateJobParameter(wfJobParam);
            if (ModelState.IsValid)
            {
                try
                {
                    // Unlike AddEventJob, the event-job link is not touched here; only the
                    // parameter record is updated, and it is stamped with UpdatedBy.
                    var jobParameter = new JobParameters
                    {
                        JobParameterId = id,
                        EventId = eventId,
                        JobId = jobId,
                        EventJobParameter = wfJobParam,
                        TenantId = TenantId,
                        UpdatedBy = UserId,
                        Status=true
                    };
                    JobParameterServiceProxy.UpdateJobParameter(jobParameter);
                    return Json(new JsonSuccessMessage<string>(EventsResource.s_UpdateJobParameter));
                }
                catch (ArgumentNullException nae)
                {
                    ExceptionService.HandleException(nae, policyName);
                    return Json(new JsonErrorMessage<string>(nae.Message));
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    return Json(new JsonErrorMessage<string>(ae.Message));
                }
                catch (EventActivityException ee)
                {
                    ExceptionService.HandleException(ee, policyName);
                    return Json(new JsonErrorMessage<string>(ee.Message));
                }
            }
            else
            {
                return Json(new JsonErrorMessage<IEnumerable<ModelError>>(ModelState.Values.SelectMany(x => x.Errors)));
            }
        }
        /// <summary>
        /// Validate the Parameter.
        /// </summary>
        /// <param name="wfJobParam">WfJobParameter</param>
        private void ValidateJobParameter(WFJobParameter wfJobParam)
        {
            if (string.IsNullOrEmpty(wfJobParam.WFName))
            {
                ModelState.AddModelError("WFName", EventsResource.e_WFName);
            }
            if (string.IsNullOrEmpty(wfJobParam.MapIdXPath))
            {
                ModelState.AddModelError("MapIdXPath", EventsResource.e_MapIdXPath);
            }
        }
        /// <summary>
        ///     Gets Job Parameter
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="jobId">Job Id</param>
        /// <returns></returns>
        public PartialViewResult GetJobParameter(string eventId, string jobId)
        {
            // Both checks add errors under the shared "Error" key, so when both ids are missing
            // the view shows two messages.
            if (string.IsNullOrEmpty(eventId))
            {
                ModelState.AddModelError("Error", EventsResource.e_EventId);
            }
            if (string.IsNullOrEmpty(jobId))
            {
                ModelState.AddModelError("Error", EventsResource.e_JobId);
            }
            // The ids go into ViewBag before the validity check, so the form can echo them even
            // when loading fails.
            ViewBag.eventId = eventId;
            ViewBag.jobId = jobId;
            JobParameters jobParameter = null;
            WFJobParameter jobParam = null;
            if (ModelState.IsValid)
            {
                try
                {

                    jobParameter = JobParameterServiceProxy.GetJobParameterDetails(eventId, jobId, TenantId);
                    // If there is no stored record or its XML is empty, jobParam stays null and
                    // the view renders with a null model and no dropdown lists.
                    if (jobParameter != null && !string.IsNullOrEmpty(jobParameter.ParameterXML))
                    {
                        // ViewBag.id is set only when a stored record exists. The view can use it
                        // to choose between UpdateJobParameter and AddEventJob.
                        ViewBag.id = jobParameter.JobParameterId;
                        // DeserializeWithType returns an object. The "as" cast gives null when the
                        // XML holds some other type, and that skips the dropdown loading below.
                        jobParam = CelloXmlSerializer.DeserializeWithType(jobParameter.ParameterXML) as WFJobParameter;
                        if (jobParam != null)
                        {
                            // Preselects the stored endpoint id and workflow name.
                            // LoadWorkflowDetails matches on name, because its option values are
                            // workflow names.
                            LoadServiceEndpointList(jobParam.ServiceEndpointId);
                            LoadWorkflowDetails(jobParam.WFName);
                        }
                    }
                }
                catch (ArgumentNullException nae)
                {

                    ExceptionService.HandleException(nae, policyName);
                    ModelState.AddModelError("Error", nae.Message);
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    ModelState.AddModelError("Error", ae.Message);
                }
                catch (EventActivityException ee)
                {
                    ExceptionService.HandleException(ee, policyName);
                    ModelState.AddModelError("Error", ee.Message);
                }
            }
            return PartialView(jobParam);
        }
        /// <summary>
        ///     Gets Event Job Details
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <returns></returns>
        public PartialViewResult GetEventJobDetails(string eventId)
        {
            // A missing id marks ModelState invalid. The ViewData values below are still set, so
            // the view can render.
            if (string.IsNullOrEmpty(eventId))
            {
                ModelState.AddModelError("Error", EventsResource.e_EventId);
            }
            ViewData["eventId"] = eventId;
            // The job id in ViewData is a fixed identifier written in the code, not a value taken
            // from the request.
            ViewData["jobId"] = "ab860f9a-74b4-e111-98c8-000000000000";
            if (ModelState.IsValid)
            {
                try
                {
                    // Both dropdowns load with nothing selected, for the form that adds a job.
                    // Each helper catches its own service errors, so neither stops the schedule
                    // lookup.
                    LoadServiceEndpointList(null);
                    LoadWorkflowDetails(null);
                    // The keys of the returned schedule dictionary are passed to
                    // SchedulerProxy.GetJobs to fetch the jobs behind those schedules.
                    Dictionary<string, Schedule> schedules = EventSchedulerProxy.GetSchedules(eventId, TenantId);
                    if (schedules != null && schedules.Count > 0)
                    {
                        // ViewBag.EventJobs stays unset when the event has no schedules, so the
                        // view must handle a missing value.
                        ViewBag.EventJobs = SchedulerProxy.GetJobs(schedules.Select(x => x.Key).ToArray(), TenantId);
                    }
                }
                catch (CelloServiceEndpointException cee)
                {
                    ExceptionService.HandleException(cee, policyName);
                    ModelState.AddModelError("Error", cee.Message);
                }
                catch (ArgumentNullException nae)
                {

                    ExceptionService.HandleException(nae, policyName);
                    ModelState.AddModelError("Error", nae.Message);
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    ModelState.AddModelError("Error", ae.Message);
                }
                catch (ScheduleException se)
                {
                    ExceptionService.HandleException(se, policyName);
                    ModelState.AddModelError("Error", se.Message);
                }
                catch (JobException je)
                {
                    ExceptionService.HandleException(je, policyName);
                    ModelState.AddModelError("Error", je.Message);
                }
            }
            // No model is passed; the view reads everything from ViewData and ViewBag.
            return PartialView();
        }
        /// <summary>
        /// Loads Workflow detail as select list
        /// </summary>
        /// <param name="selectedId">Workflow Id</param>
        private void LoadWorkflowDetails(string selectedId = null)
        {
            // The list is built outside the try, so the view always gets at least the two fixed
            // entries, even when the workflow service fails.
            var orgWorkflows = new List<SelectListItem>();

            try
            {
                // Workflows are looked up by UserIdentity.TenantID, not by the TenantId field the
                // rest of this controller uses.
                var workflows = WorkflowServiceProxy.GetWorkflows(UserIdentity.TenantID);
                if (workflows != null && workflows.Count > 0)
                {
                    // Workflow Name is both the value and the text, so selectedId must be a
                    // workflow name, not an id.
                    orgWorkflows.AddRange(new SelectList(workflows.OrderBy(x => x.Name), "Name", "Name", selectedId));
                }
            }
            catch (WorkFlowException ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }

            // The insert runs after AddRange so the empty "--Select--" entry comes first. The "-1"
            // create-new entry is appended last. For example, workflows B and A give [--Select--,
            // A, B, --Create new--].
            orgWorkflows.Insert(0, new SelectListItem { Value = "", Text = "--Select--" });
            orgWorkflows.Add(new SelectListItem { Value = "-1", Text = "--" + EventsResource.CreateNewWorkflow + "--" });
            
            // Stored under the key "WFName", the same name as the WFJobParameter property, so a
            // helper for that property can pick the list up.
            ViewData["WFName"] = orgWorkflows;
        }
        /// <summary>
        /// Load Service End Point detail as select list
        /// </summary>
        /// <param name="selectedId">Service End point Id</param>
        private void LoadServiceEndpointList(string selectedId = null)
        {
            // Same pattern as LoadWorkflowDetails, but only one empty "--Select--" entry is added,
            // with no create-new option.
            var orgServiceEndpoints = new List<SelectListItem>();
            try
            {
                var serviceEndpoints = CelloServiceEndpointProxy.GetServiceEndpointByTenantId(TenantId);
                // There is no count check. An empty dictionary adds nothing, and the list holds
                // only the placeholder.
                if (serviceEndpoints != null)
                {
                    // Endpoint Id is the option value and Name the text, sorted by name.
                    // selectedId must match an Id.
                    orgServiceEndpoints.AddRange(new SelectList(serviceEndpoints.Values.OrderBy(x => x.Name), "Id", "Name", selectedId));
                }
            }
            catch (UnauthorizedAccessException ue)
            {
                ExceptionService.HandleException(ue, policyName);
            }
            catch (CelloServiceEndpointException ce)
            {
                ExceptionService.HandleException(ce, policyName);
            }
            orgServiceEndpoints.Insert(0, new SelectListItem { Value = "", Text = "--Select--" });

            ViewData["ServiceEndpointId"] = orgServiceEndpoints;
        }
        /// <summary>
        ///     Delete Event Job
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="jobId">Job Id</param>
        /// <returns></returns>
        public JsonResult DeleteEventJob(string eventId, string jobId)
        {
            // If either id is missing, control skips to the final return with the generic delete
            // error.
            if (!string.IsNullOrEmpty(eventId) && !string.IsNullOrEmpty(jobId))
            {
                try
                {
                    // Removes only the link between the event and the job; no job parameter record
                    // is touched here.
                    EventSchedulerProxy.DeleteEventJob(eventId, jobId, TenantId);
                    return Json(new JsonSuccessMessage<string>(EventsResource.s_DeleteEventJob));
                }
                catch (ArgumentNullException nae)
                {
                    ExceptionService.HandleException(nae, policyName);
                    return Json(new JsonErrorMessage<string>(nae.Message));
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    return Json(new JsonErrorMessage<string>(ae.Message));
                }
                catch (UnauthorizedAccessException ue)
                {
                    ExceptionService.HandleException(ue, policyName);
                    ModelState.AddModelError("Error", ue.Message);
                }
                catch (EventDetailsException ee)
                {
                    ExceptionService.HandleException(ee, policyName);
                    return Json(new JsonErrorMessage<string>(ee.Message));
                }
            }
            return Json(new JsonErrorMessage<string>(EventsResource.e_DeleteEventJob), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///     Gets Event Details 
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <returns>Partial View Result</returns>
        public PartialViewResult ManageEvent(string eventId)
        {
            // GET form for creating or editing an event. With no id, a blank EventMetadata gives
            // an empty create form.
            EventMetadata model = null;
            try
            {
                if (!string.IsNullOrEmpty(eventId))
                {
                    model = EventServiceProxy.GetEventDetailsByEventId(eventId, TenantId);
                }
                else
                {
                    model = new EventMetadata();
                }
                // A missing event leaves model null; an empty template id is then passed, so
                // nothing is preselected.
                LoadTemplateList(model != null ? model.TemplateId : string.Empty);
            }
            catch (ArgumentNullException nae)
            {
                ExceptionService.HandleException(nae, policyName);
                ModelState.AddModelError("Error", nae.Message);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, policyName);
                ModelState.AddModelError("Error", ae.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, policyName);
                ModelState.AddModelError("Error", uae.Message);
            }
            catch (EventActivityException ee)
            {
                ExceptionService.HandleException(ee, policyName);
                ModelState.AddModelError("Error", ee.Message);
            }
            catch (TemplateException te)
            {
                ExceptionService.HandleException(te, policyName);
                ModelState.AddModelError("Error", te.Message);
            }
            return PartialView(model);
        }

        /// <summary>
        ///     Manage Event
        /// </summary>
        /// <param name="formCollection">Posted event form values</param>
        /// <returns>Json Result</returns>
        [HttpPost]
        public ActionResult ManageEvent(FormCollection formCollection)
        {
            // The POST starts from a fresh model. Its EventId comes only from the posted form, and
            // that decides create or update below.
            EventMetadata model = new EventMetadata();
            try
            {
                // TryUpdateModel binds the posted values onto the model and records binding
                // failures in ModelState instead of throwing.
                TryUpdateModel(model);
                string templateId = string.Empty;
                // The template is posted through the "TemplateList" dropdown. When that field is
                // absent, the local templateId stays empty and the model keeps whatever binding
                // gave it.
                if (formCollection["TemplateList"] != null)
                {
                    model.TemplateId = templateId = formCollection["TemplateList"].ToString();
                }
                if (string.IsNullOrEmpty(model.EventName))
                {
                    ModelState.AddModelError("EventName", EventsResource.e_EventName);
                }

                // The dropdown is rebuilt before the validity check, so the partial view returned
                // after a failure still has its template list.
                LoadTemplateList(model.TemplateId);

                if (ModelState.IsValid)
                {
                    // A missing IsGlobal field counts as "false". bool.Parse accepts only "true"
                    // or "false", in any letter case.
                    bool IsGlobal=bool.Parse(formCollection["IsGlobal"]??"false");
                    // An empty TenantId marks an event as global. This is set only for the
                    // GR$Product_Admin role with IsGlobal checked; otherwise the event belongs to
                    // the current tenant. DeleteEvent relies on the same empty-tenant rule.
                    model.TenantId = (UserIdentity.IsInRole("GR$Product_Admin") && IsGlobal) ? string.Empty : TenantId;
                    // An empty EventId means a new event. The id returned by AddEventMetadata is
                    // then used to map the chosen template.
                    if (string.IsNullOrEmpty(model.EventId))
                    {
                        var eventId = EventServiceProxy.AddEventMetadata(model);
                        // Template mapping always uses the TenantId field, even when the event
                        // itself was saved as global.
                        EventTemplateServiceProxy.MapEventTemplate(eventId, templateId, TenantId);
                        return Json(new JsonSuccessMessage<string>(EventsResource.s_CreateEvent));
                    }
                    else
                    {
                        EventServiceProxy.UpdateEventMetadata(model);
                        EventTemplateServiceProxy.MapEventTemplate(model.EventId, templateId, TenantId);
                        return Json(new JsonSuccessMessage<string>(EventsResource.s_updateEvent));
                    }
                }
            }
            catch (ArgumentNullException nae)
            {
                ExceptionService.HandleException(nae, policyName);
                ModelState.AddModelError("Error", nae.Message);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, policyName);
                ModelState.AddModelError("Error", ae.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, policyName);
                ModelState.AddModelError("Error", uae.Message);
            }
            catch (TemplateException te)
            {
                ExceptionService.HandleException(te, policyName);
                ModelState.AddModelError("Error", te.Message);
            }
            catch (DuplicateEventNameException dee)
            {
                ExceptionService.HandleException(dee, policyName);
                ModelState.AddModelError("Error", dee.Message);
            }
            catch (EventActivityException ee)
            {
                ExceptionService.HandleException(ee, policyName);
                ModelState.AddModelError("Error", ee.Message);
            }
            catch (EventTemplateException ete)
            {
                ExceptionService.HandleException(ete, policyName);
                ModelState.AddModelError("Error", ete.Message);
            }
            // Reached only when validation fails or an exception is caught; the same partial view
            // shows the entered values and the ModelState messages.
            return PartialView(model);
        }
        /// <summary>
        ///  Delete Event
        /// </summary>
        /// <param name="eventId"> Event Id</param>
        /// <returns></returns>
        public JsonResult DeleteEvent(string eventId)
        {
            if (!string.IsNullOrEmpty(eventId))
            {
                try
                {
                    // Only the GR$Product_Admin role may delete; every other user gets
                    // e_DeleteAccessDenied without any service call.
                    if (UserIdentity.IsInRole("GR$Product_Admin"))
                    {
                        // The lookup uses UserIdentity.TenantID. A null result is reported as an
                        // invalid id before any delete is tried.
                        var eventDetail = EventServiceProxy.GetEventDetailsByEventId(eventId, UserIdentity.TenantID);
                        if (eventDetail == null)
                        {
                            return Json(new JsonErrorMessage<string>("Invalid EventId are passed"));
                        }
                        // Global events, the ones with an empty TenantId, are refused. Only events
                        // tied to a tenant can be deleted.
                        if (string.IsNullOrEmpty(eventDetail.TenantId))
                        {
                            return Json(new JsonErrorMessage<string>("Sorry!, global event should not be delete."));
                        }
                        EventServiceProxy.DeleteEventMetadata(eventId);
                        return Json(new JsonSuccessMessage<string>(EventsResource.s_DeleteEvent));
                    }
                    else
                    {
                        return Json(new JsonErrorMessage<string>(EventsResource.e_DeleteAccessDenied));
                    }
                }
                catch (ArgumentNullException nae)
                {
                    ExceptionService.HandleException(nae, policyName);
                    return Json(new JsonErrorMessage<string>(nae.Message));
                }
                catch (ArgumentException ae)
                {
                    ExceptionService.HandleException(ae, policyName);
                    return Json(new JsonErrorMessage<string>(ae.Message));
                }
                catch (UnauthorizedAccessException ue)
                {
                    ExceptionService.HandleException(ue, policyName);
                    return Json(new JsonErrorMessage<string>(ue.Message));
                }
                catch (EventDetailsException esee)
                {
                    ExceptionService.HandleException(esee, policyName);
                    return Json(new JsonErrorMessage<string>(esee.Message));
                }
            }
            return Json(new JsonErrorMessage<string>(EventsResource.e_DeleteEvent));
        }
        /// <summary>
        /// Get All Event Details for Tree View
        /// </summary>
        /// <returns>Tree View</returns>
        public JsonResult GetAllEventDetails()
        {
            try
            {
                // Builds a three-level tree: one "Events" root, one node per category, and one
                // leaf per event.
                Dictionary<string, EventMetadata> eventList = EventServiceProxy.GetAllEvents(TenantId);
                if (eventList != null)
                {
                    Dictionary<string, List<EventMetadata>> EventsWithCategory = new Dictionary<string, List<EventMetadata>>();
                    foreach (var eventItem in eventList.Values)
                    {
                        // A null category is grouped under "Default". An empty-string category
                        // still becomes its own node, named by the empty key.
                        string category = eventItem.Category == null ? "Default" : eventItem.Category;
                        // Categories keep the order in which each is first met while enumerating
                        // the event dictionary. For example, events A(X), B(null) and C(X) give
                        // X:[A, C] and then Default:[B].
                        if (!EventsWithCategory.ContainsKey(category))
                        {
                            EventsWithCategory.Add(category, new List<EventMetadata>());
                        }
                        EventsWithCategory[category].Add(eventItem);
                    }
                    List<object> list = new List<object>();
                    foreach (var eventCatItem in EventsWithCategory)
                    {
                        // Each category node holds its name and icon, a ("category", "category",
                        // name) triple, its event leaves and the state "opened". Each leaf holds
                        // the event name, an icon, and the pair (EventId, Description).
                        list.Add(new JsTreeNode<Pair<string, string>, DoublePair<string, string, string>, IEnumerable<JsTreeNode<Pair<string, string>, DoublePair<string, string>, string>>, string>(new Pair<string, string>(eventCatItem.Key, "/Content/images/category-ico.png"), new DoublePair<string, string, string>("category", "category", eventCatItem.Key), eventCatItem.Value.Select(x => new JsTreeNode<Pair<string, string>, DoublePair<string, string>, string>(new Pair<string, string>(x.EventName, "/Content/images/event-ico.png"), new DoublePair<string, string>(x.EventId, x.Description), "")), "opened"));
                    }
                    // The root node wraps the category list with the triple ("root", "root",
                    // "events") and is also marked "opened".
                    var treeData = new JsTreeNode<Pair<string, string>, DoublePair<string, string, string>, List<object>, string>(new Pair<string, string>("Events", "/Content/images/events-root-ico.png"), new DoublePair<string, string, string>("root", "root", "events"), list, "opened");
                    return Json(treeData, JsonRequestBehavior.AllowGet);
                }
            }
            catch (EventActivityException ee)
            {
                ExceptionService.HandleException(ee, policyName);
            }
            catch (UnauthorizedAccessException ue)
            {
                ExceptionService.HandleException(ue, policyName);
            }
            // A null event list or a caught exception both return JSON null, so the client cannot
            // tell "no data" from "error".
            return Json(null, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        ///     Gets Even Audit Search
        /// </summary>
        /// <returns>Partial View Result</returns>
        public ActionResult SearchEventAudit()
        {
            try
            {
                // The GET page loads the event filter, then the first page of audits, newest
                // first, with the default page size of 10.
                this.LoadEventList();
                EventAuditSearchResult eventAuditsearchresult = this.GetEventAudit(new EventAuditSearchCondition(), 1, "EventAudit_CreatedOn", "DESC");
                // User ids are gathered from the current page only, and duplicates are kept, so
                // LoadUserList can resolve the names the rows show.
                string[] userIds = eventAuditsearchresult != null && eventAuditsearchresult.TotalCount > 0 ? eventAuditsearchresult.Result.Select(x => x.Value.UserId).ToArray() : null;
                LoadUserList(userIds);
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, policyName);
                ModelState.AddModelError("Error", uae.Message);
            }
            catch (EventActivityException ee)
            {
                ExceptionService.HandleException(ee, policyName);
                ModelState.AddModelError("Error", ee.Message);
            }
            return View();
        }
        /// <summary>
        ///     Load Event List
        /// </summary>
        private void LoadEventList()
        {
            // Events are listed in the order the service dictionary enumerates them; they are not
            // sorted.
            var eventlist = EventServiceProxy.GetAllEvents(TenantId);
            List<SelectListItem> selectlist = new List<SelectListItem> { };
            if (eventlist != null && eventlist.Count > 0)
            {
                // "All" with an empty value is added only when events exist, so a blank EventId
                // means no filter on event.
                selectlist.Add(new SelectListItem { Text = "All", Value = "" });
                foreach (KeyValuePair<string, EventMetadata> item in eventlist)
                {
                    selectlist.Add(new SelectListItem { Text = item.Value.EventName, Value = item.Value.EventId });
                }
            }
            else
            {
                // With no events, a single placeholder with an empty value is the only option.
                selectlist.Add(new SelectListItem { Text = EventsResource.e_Event, Value = "" });
            }
            ViewData["EventId"] = selectlist;
        }
        /// <summary>
        ///     Get Event Audit Search
        /// </summary>
        /// <param name="eventAuditsearchcondition"> Event Audit Search Condition</param>
        /// <param name="page">Event Page</param>
        /// <param name="sortString"> Sort String</param>
        /// <param name="sortDirection"> Sort Direction</param>
        /// <param name="pageSize">Page Size</param>
        /// <returns>Partial View Result</returns>
        [HttpPost]
        [DisableTrackUsage]
        public PartialViewResult SearchEventAudit(EventAuditSearchCondition eventAuditsearchcondition, int? page, string sortString, string sortDirection, int pageSize = 10)
        {
            // The POST version runs each search or page change and returns only the list partial,
            // not the whole page.
            EventAuditSearchResult eventAuditsearchresult = null;
            try
            {
                // A null page is treated as page 1 inside GetEventAudit.
                eventAuditsearchresult = this.GetEventAudit(eventAuditsearchcondition, page, sortString, sortDirection, pageSize);
                string[] userIds = eventAuditsearchresult != null && eventAuditsearchresult.TotalCount > 0 ? eventAuditsearchresult.Result.Select(x => x.Value.UserId).ToArray() : null;
                LoadUserList(userIds);
            }
            catch (ArgumentNullException nae)
            {
                ExceptionService.HandleException(nae, policyName);
                ModelState.AddModelError("Error", nae.Message);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, policyName);
                ModelState.AddModelError("Error", ae.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                ExceptionService.HandleException(uae, policyName);
                ModelState.AddModelError("Error", uae.Message);
            }
            catch (EventActivityException ee)
            {
                ExceptionService.HandleException(ee, policyName);
                ModelState.AddModelError("Error", ee.Message);
            }
            // Renders "ActivityStreamView" with the audit rows as a list, or with null when the
            // search was denied, failed, or found no result.
            return PartialView("ActivityStreamView", eventAuditsearchresult != null && eventAuditsearchresult.Result != null ? eventAuditsearchresult.Result.Values.ToList() : null);
        }
        /// <summary>
        ///     Get Event Audit
        /// </summary>
        /// <param name="eventAuditsearchcondition">Event Audit Search Condition </param>
        /// <param name="page"> Event Page</param>
        /// <param name="sortString">Sort String</param>
        /// <param name="sortDirection">Sort Direction</param>
        /// <param name="pageSize">Page Size</param>
        /// <returns>Event Search Result</returns>
        private EventAuditSearchResult GetEventAudit(EventAuditSearchCondition eventAuditsearchcondition, int? page, string sortString, string sortDirection, int pageSize = 10)
        {
            // Without the View_EventAudit permission nothing is queried. The error is added to
            // ModelState and null is returned, and every caller checks for null.
            if (!AccessControlProxy.CheckPermission("View_EventAudit"))
            {
                ModelState.AddModelError("Error", EventsResource.e_ViewEventDenied);
                return null;
            }
            // An empty sort column falls back to the audit creation date.
            sortString = (string.IsNullOrEmpty(sortString)) ? "EventAudit_CreatedOn" : sortString;
            eventAuditsearchcondition.TenantId = TenantId;
            eventAuditsearchcondition.SortString = sortString;
            // Only a non-empty value other than exactly "DESC" gives ascending order, and the
            // check is case-sensitive. So null, "" and "DESC" give DESC, while "ASC" and "desc"
            // give ASC.
            eventAuditsearchcondition.SortExpression = (!string.IsNullOrEmpty(sortDirection) && !sortDirection.Equals("DESC")) ? "ASC" : "DESC";
            // Asks the service to count all matches so the view can page; the count comes back as
            // TotalCount.
            eventAuditsearchcondition.SetTotalCount = true;
            // The record range is 1-based and inclusive. For page 3 and pageSize 10, start =
            // (3-1)*10+1 = 21 and end = 3*10 = 30. For a null page the range is 1 to pageSize.
            eventAuditsearchcondition.RecordStart = (!page.HasValue || page.Equals(1)) ? 1 : (((page.Value - 1) * pageSize) + 1);
            eventAuditsearchcondition.RecordEnd = (!page.HasValue) ? pageSize : page.Value * pageSize;
            // The filled condition goes to ViewData so the view can post the same filters back
            // with the next page or sort.
            ViewData["eventAuditSearchCondition"] = eventAuditsearchcondition;
            EventAuditSearchResult eventAuditsearchresult = EventAuditServiceProxy.GetEventAuditDetails(eventAuditsearchcondition);
            // "page" and "PageNumber" hold the same value; a null page is shown as 1.
            ViewData["page"] = !page.HasValue ? 1 : page;
            ViewData["PageNumber"] = !page.HasValue ? 1 : page;
            ViewData["PageSize"] = pageSize;
            ViewData["SortString"] = sortString;
            ViewData["SortDirection"] = eventAuditsearchcondition.SortExpression;
            // A null result gives TotalCount 0, so the pager shows no pages instead of failing.
            ViewData["TotalCount"] = eventAuditsearchresult != null ? eventAuditsearchresult.TotalCount : 0;
            ViewData["EventAuditDetails"] = eventAuditsearchresult != null && eventAuditsearchresult.Result != null ? eventAuditsearchresult.Result.Values.ToList() : null;
            return eventAuditsearchresult;
        }
        /// <summary>
        ///     Load User List
        /// </summary>
        /// <param name="userIDs">User ID</param>
        public void LoadUserList(string[] userIDs)
        {
            // Names are looked up only when there are ids. The view reads ViewBag.UserList1 and
            // must handle null, which means no audit rows.
            ViewBag.UserList1 = userIDs != null && userIDs.Count() > 0 ? NorbeVex.ServiceProxies.UserManagement.UserDetailsProxy.GetUserNameForAudit(userIDs) : null;
        }        
        /// <summary>
        /// Test Event
        /// </summary>
        /// <returns></returns>
        [ValidateInput(false)]
        public ActionResult TestEvent(string eventName,string subjectXmlValue)
        {
            // Only a POST with both values triggers an event; a GET just renders the empty test
            // form.
            if (!string.IsNullOrEmpty(eventName) && !string.IsNullOrEmpty(subjectXmlValue) && Request.HttpMethod.ToUpperInvariant()=="POST")
            {
                ViewBag.eventName = eventName;
                ViewBag.subjectXmlValue = subjectXmlValue;
                try
                {
                    // XmlResolver is set to null so the parser does not fetch external resources
                    // named in the document. LoadXml then throws XmlException on malformed input
                    // before anything is registered.
                    var xmlDoc = new XmlDocument { XmlResolver = null };
                    xmlDoc.LoadXml(subjectXmlValue);

                    // The raw string, not the parsed document, is sent with the event. The user
                    // and tenant come from UserIdentity, not from the fields.
                    EventRegisterProxy.RegisterEvent(
                            new Event()
                            {
                                EventName = eventName,
                                SubjectXmlValue = subjectXmlValue,
                                UserId = UserIdentity.UserId,
                                TenantId = UserIdentity.TenantID
                            }
                        );
                    // The success text travels through ModelState under "Success", so the view
                    // shows it the same way as errors.
                    ModelState.AddModelError("Success",string.Format(CultureInfo.InvariantCulture, "'{0}' Event has been successfully triggered!", eventName));
                }
                catch (EventDetailsException ede)
                {
                    // None of the TestEvent handlers call ExceptionService; failures appear only
                    // on the form.
                    ModelState.AddModelError("Error", ede.Message);
                }
                catch (XmlException xmle)
                {
                    // The message is keyed to the subjectXmlValue field so it can appear next to
                    // the XML input.
                    ModelState.AddModelError("subjectXmlValue", "Input Xml is not valid! Error: " + xmle.Message);
                }
                catch (Exception e)
                {
                    // Any other exception is shown in full through its ToString output, stack
                    // trace included, not just its message.
                    ModelState.AddModelError("Error", e.ToString());
                }
            }
            else if(Request.HttpMethod.ToUpperInvariant()=="POST")
            {
                // On a POST with missing input, each missing value adds its own error under
                // "Error", so both can appear together.
                if (string.IsNullOrEmpty(eventName))
                {
                    ModelState.AddModelError("Error", "Event name is required!");
                }
                if (string.IsNullOrEmpty(subjectXmlValue))
                {
                    ModelState.AddModelError("Error", "Valid Input Xml is required!");
                }
            }
            return View();
        }
    }
}
