/*
 * An ASP.NET MVC controller for browsing, creating, editing, deleting, resetting, copying and
 * test-running business rulesets and their activities for the current tenant. Most actions first
 * load the ruleset metadata by code and tenant id, report a null result as missing, and treat
 * metadata with an empty tenant id as global, which only users in the GR$Product_Admin role may
 * change. Page actions report through ViewData and ModelState. Reset and copy actions put their
 * message in TempData and redirect to Manage or Index. The AJAX actions return JSON carrying
 * either an Error or a Success message. Tenant and user ids are read into fields when the
 * controller is constructed and reused by the actions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using NorbeVex.Integration;
using NorbeVex.Integration.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.ServiceProxies;
using NorbeVex.View;
using NorbeVex.Reporting.DataSources;
using TormeLia.Models;
using ProjectManagement;

namespace TormeLia.Controllers
{
    public class RulesController : CelloController
    {
        /// <summary>
        /// Exception policy passed to ExceptionService.HandleException by the catch blocks that
        /// log.
        /// </summary>
        private const string policyName = "RulesExceptionLogger";

        /// <summary>
        /// Captured once per controller instance. Metadata whose own TenantId is empty counts as
        /// global, so many checks compare against this value or test for emptiness.
        /// </summary>
        private string TenantId = TenantContext.GetTenantId("_BusinessRule");
        /// <summary>
        /// Stamped as CreatedBy or UpdatedBy on saved records and passed to the copy-from-parent
        /// calls.
        /// </summary>
        private string UserId = UserIdentity.UserId;

        /// <summary>
        /// Makes no service call. It only hands the requested code to the view so that ruleset can
        /// be preselected.
        /// </summary>
        public ActionResult Index(string ruleSetCode)
        {
            this.ViewData["SelectRuleSetCode"] = ruleSetCode;
            return this.View();
        }

        /// <summary>
        /// The ViewData defaults are set before the try, so the view still has them when the lookup
        /// throws. Only ModuleConfigurationSettingException is caught here, and any other exception
        /// propagates.
        /// </summary>
        public ActionResult Manage(string ruleSetCode, string screenType)
        {
            this.ViewData["RuleName"] = ruleSetCode;
            this.ViewData["ScreenType"] = screenType;
            this.ViewData["TenantId"] = this.TenantId;
            this.ViewData["CanCopyFromParent"] = false;
            try
            {
               // Stored even when null, so the view can tell that the ruleset is absent.
               RuleSetMetadata ruleSetMetadata = RuleSetMetadataProxy.GetRuleSetMetadata(ruleSetCode, this.TenantId);
                this.ViewData["RuleMetadata"] = ruleSetMetadata;
                // Copying from the parent is offered only for a global ruleset, and only when the
                // conditions below also hold.
                if (ruleSetMetadata != null && string.IsNullOrEmpty(ruleSetMetadata.TenantId))
                {
                    // Reads a tenant module setting by a fixed id. Only its exact value matters
                    // below.
                    string LayoutSetting = ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(this.TenantId, "3188084d-939e-e111-98c8-000000000000");
                    // The tenant check ignores case, but the setting must equal "OwnSetting"
                    // exactly. For example, "ownsetting" leaves CanCopyFromParent false. The
                    // product admin tenant itself is never offered the copy.
                    if (!TenantId.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(LayoutSetting) && LayoutSetting.Equals("OwnSetting"))
                    {
                        this.ViewData["CanCopyFromParent"] = true;
                    }
                }
                else if (ruleSetMetadata == null)
                {
                    // Reached only when the lookup returned null. A tenant-scoped ruleset that was
                    // found adds no error and keeps CanCopyFromParent false.
                    this.ModelState.AddModelError("Error", Resources.RulesResource.e_RulesNotAvailable);
                }
            }
            catch (ModuleConfigurationSettingException exp)
            {
                ExceptionService.HandleException((BaseException)exp, policyName);
                // The empty key makes this a model-level error rather than one tied to a field.
                this.ModelState.AddModelError("", exp.Message);
            }
            return this.View();
        }

        /// <summary>
        /// Messages go into TempData rather than ViewData because they must survive the redirect
        /// back to Manage. Every path, including failure, ends with that redirect and keeps the
        /// same parameters.
        /// </summary>
        public ActionResult Reset(string ruleSetCode, string screenType)
        {
            if (!string.IsNullOrEmpty(ruleSetCode))
            {
                try
                {
                    // Checked first so that a missing ruleset reports e_RulesNotAvailable instead
                    // of reaching the delete call.
                    RuleSetMetadata ruleSetMetadata = RuleSetMetadataProxy.GetRuleSetMetadata(ruleSetCode, this.TenantId);
                    if (ruleSetMetadata == null)
                    {
                        TempData["Error"] = Resources.RulesResource.e_RulesNotAvailable;
                    }
                    else
                    {
                        RuleServiceProxy.DeleteRuleset(ruleSetCode, this.TenantId);
                        // The code fills the resource template's first placeholder.
                        // InvariantCulture keeps the formatting independent of the request
                        // culture.
                        TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.RulesResource.s_Reset, ruleSetCode);
                    }
                }
                catch (Exception exp)
                {
                    TempData["Error"] = exp.Message;

                }
            }
            else
            {
                // A literal English message, unlike the resource strings used elsewhere.
                TempData["Error"] = "Invalid RuleSetCode provided!";
            }

            return RedirectToAction("Manage", new { ruleSetCode = ruleSetCode, screenType = screenType });
        }

        /// <summary>
        /// The code is not checked before the proxy call. A false result becomes an error built
        /// from e_RuleSetCode, and a true result a success message. Only BusinessRuleException is
        /// caught.
        /// </summary>
        public ActionResult CopyRulesetFromParent(string ruleSetCode, string screenType)
        {
            try
            {
              bool success =   RuleServiceProxy.CopyRulesetFromParent(ruleSetCode,this.TenantId,this.UserId);
              if (success)
                  TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.ConfigurationResource.s_CopyRuleset, ruleSetCode);
              else
                  TempData["Error"] = string.Format(CultureInfo.InvariantCulture, Resources.ConfigurationResource.e_RuleSetCode, ruleSetCode);
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                TempData["Error"] =  exp.Message;

            }
            return RedirectToAction("Manage", new { ruleSetCode = ruleSetCode, screenType = screenType });
        }

        /// <summary>
        /// Copies every ruleset from the parent for this tenant and redirects to Index without a
        /// ruleset code.
        /// </summary>
        public ActionResult CopyAllRulesFromParent()
        {
            try
            {
              int rulesCopied =  RuleServiceProxy.CopyAllRulesFromParent(this.TenantId, this.UserId);               
                // The same s_CopyRuleset template as the single copy, but here its placeholder
                // receives the number copied. For example, 4 rulesets copied puts "4" where a code
                // would go.
                TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.ConfigurationResource.s_CopyRuleset, rulesCopied);
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                TempData["Error"] = exp.Message;

            }
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Returns the partial view even for an empty code. In that case no ViewData is set and no
        /// error is added.
        /// </summary>
        public PartialViewResult GetRuleDefinition(string rulesetCode)
        {
            if (!string.IsNullOrEmpty(rulesetCode))
            {
                try
                {
                    RuleSetMetadata ruleSetMetadata = RuleSetMetadataProxy.GetRuleSetMetadata(rulesetCode, this.TenantId);
                    this.ViewData["RuleMetadata"] = ruleSetMetadata;
                    if (ruleSetMetadata != null)
                    {
                        // Unlike Manage, these values come from the stored metadata, not the
                        // request.
                        this.ViewData["RuleName"] = ruleSetMetadata.Code;
                        this.ViewData["ScreenType"] = ruleSetMetadata.ScreenType.ToString();
                        // This is the ruleset's own tenant id, so it is empty for a global
                        // ruleset. Manage instead passes the current tenant.
                        this.ViewData["TenantId"] = ruleSetMetadata.TenantId;
                    }
                }
                catch (BusinessRuleException exp)
                {
                    ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                    this.ModelState.AddModelError("Error", exp.Message);
                }
            }
            return this.PartialView();
        }

        public PartialViewResult GetRuleActivity(string rulesetCode)
        {
            if (!string.IsNullOrEmpty(rulesetCode))
            {
                this.ViewData["rulesetCode"] = rulesetCode;
                // Set before the lookup, so the view still allows adding when the lookup throws or
                // finds nothing.
                this.ViewData["CanAddActivity"] = true;
                try
                {
                    RuleSetMetadata ruleSetMetadata = RuleSetMetadataProxy.GetRuleSetMetadata(rulesetCode, this.TenantId);
                    if (ruleSetMetadata == null)
                    {
                        this.ModelState.AddModelError("Error", Resources.RulesResource.e_RulesetCode);
                    }
                    else
                    {
                        this.ViewData["RuleMetadata"] = ruleSetMetadata;
                        // Adding is allowed for any non-fixed ruleset, and for a fixed one only
                        // when it is global and the user is a product admin. For example, a fixed
                        // tenant-owned ruleset gives false even for an admin.
                        this.ViewData["CanAddActivity"] = !ruleSetMetadata.IsFixed || (string.IsNullOrEmpty(ruleSetMetadata.TenantId) && UserIdentity.IsInRole("GR$Product_Admin"));
                       // Keyed by activity id, the same key that DeleteRuleActivity checks.
                       Dictionary<string, RuleActivityDefinition> ruleActivityDefinitions =  RuleSetMetadataProxy.GetRuleActivityDefinitions(rulesetCode,this.TenantId);
                       this.ViewData["RuleActivityDefs"] = ruleActivityDefinitions;
                       // Service endpoints are fetched only when at least one existing activity is
                       // a service call, because only those need them in the view.
                       if (ruleActivityDefinitions != null && ruleActivityDefinitions.Any(x => x.Value.ActivityType == ActivityType.ServiceCallRuleActivity))
                        {
                            this.ViewData["ServiceEndpoints"] = CelloServiceEndpointProxy.GetServiceEndpointByTenantId(this.TenantId);

                        }                        


                    }
                }
                catch (ArgumentException exp)
                {
                    // The cast selects the HandleException overload for plain exceptions, since
                    // ArgumentException is not a BaseException.
                    ExceptionService.HandleException((Exception)exp, RulesController.policyName);
                    this.ModelState.AddModelError("Error", exp.Message);
                }
                catch (BusinessRuleException exp)
                {
                    ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                    this.ModelState.AddModelError("Error", exp.Message);
                }
            }
            PartialViewResult view = this.PartialView();
           
            return view;
        }

        /// <summary>
        /// Prepares the add-activity form. Only the service call type needs extra data: a list of
        /// the tenant's endpoints.
        /// </summary>
        public PartialViewResult AddRuleActivity(string rulesetCode,ActivityType activityType)
        {                    
            this.ViewData["rulesetCode"] = rulesetCode;
            this.ViewData["activityType"] = activityType;
            if (activityType == ActivityType.ServiceCallRuleActivity)
            {
                List<SelectListItem> list = new List<SelectListItem>();
                Dictionary<string, CelloServiceEndpoint> endpoints = CelloServiceEndpointProxy.GetServiceEndpointByTenantId(this.TenantId);
                if (endpoints != null)
                {
                    // SelectList maps each endpoint's Id to the option value and its Name to the
                    // shown text.
                    list.AddRange(new SelectList(endpoints.Values, "Id", "Name"));
                }
                // Inserted at index 0 after the endpoints are added, so the placeholder is first
                // even when there are none. Its empty value fails the ServiceEndpointId check on
                // post.
                list.Insert(0, new SelectListItem { Value = "", Text = "Select" });

                this.ViewData["ServiceEndpointId"] = list;
            }
            return this.PartialView();
        }

        /// <summary>
        /// ValidateInput(false) lets the posted fields carry markup, such as ServiceOutputXML, past
        /// ASP.NET request validation. The XML is parsed instead in ValidateActivityDefinition.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult AddRuleActivity(RuleActivityDefinition activityDefinition)
        {
            // Validation comes before any service call, so a malformed definition never reaches
            // the proxy.
            string errorString = ValidateActivityDefinition(activityDefinition);
            if (!string.IsNullOrEmpty(errorString))
                return this.Json(new
                {
                    Error = errorString
                });

            try
            {
                RuleSetMetadata ruleSetMetadata = RuleSetMetadataProxy.GetRuleSetMetadata(activityDefinition.RulesetCode, this.TenantId);
                if (ruleSetMetadata == null)
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_RulesetCode
                    });
                }
                
                // The activity is always owned by the current tenant, even when it is added to a
                // global ruleset.
                activityDefinition.TenantId = this.TenantId;
               
                activityDefinition.CreatedBy = this.UserId;
                // Status true marks the new activity as active.
                activityDefinition.Status = true;
                RuleSetMetadataProxy.AddRuleActivity(activityDefinition);              
                return Json(new
                {
                    Success = Resources.RulesResource.s_AddActivity
                });
            }
            catch (ArgumentException exp)
            {
                ExceptionService.HandleException((Exception)exp, RulesController.policyName);
                return Json(new
                {
                    Error = exp.Message
                });
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                return Json(new
                {
                    Error = exp.Message
                });
            }
        }

        /// <summary>
        /// Returns null when the definition is acceptable, otherwise the message for the first
        /// failed check. Activity types not listed in the switch pass without checks.
        /// </summary>
        private static string ValidateActivityDefinition(RuleActivityDefinition activityDefinition)
        {
            string output = null;
            if (activityDefinition == null)
                return Resources.RulesResource.e_InvalidInput;

            switch (activityDefinition.ActivityType)
            {
                case ActivityType.XMLRuleActivity:
                    if (string.IsNullOrEmpty(activityDefinition.ServiceOutputXML))
                    {
                        output = Resources.RulesResource.e_ValidXml;
                    }
                    else
                    {
                        try
                        {
                            // Parsing only proves the XML is well formed, and the document is then
                            // discarded. With XmlResolver set to null, no external DTD or entity
                            // is fetched while loading.
                            XmlDocument output1 = new XmlDocument(); output1.XmlResolver = null; output1.LoadXml(activityDefinition.ServiceOutputXML);
                        }
                        catch (XmlException ex)
                        {
                            // The parser's own message, which describes where parsing failed, is
                            // returned.
                            output = ex.Message;
                        }
                    }
                    break;
                case ActivityType.ServiceCallRuleActivity:
                    if (string.IsNullOrEmpty(activityDefinition.ServiceEndpointId))
                    {
                        output = Resources.RulesResource.e_ServiceEndpoindInvalid;
                    }
                    break;
                case ActivityType.EntityRuleActivity:
                case ActivityType.OpenRuleActivity:
                    if (string.IsNullOrEmpty(activityDefinition.AssemblyType))
                    {
                        output = Resources.RulesResource.e_AssemblyTypeName;
                    }
                    else if (activityDefinition.AssemblyType.Split(',').Length != 2)
                    {
                        output = Resources.RulesResource.e_ValueFormat;
                    }
                    break;
            }
            return output;

        }

        /// <summary>
        /// Each check returns an Error object straight away, so the delete call runs only after all
        /// of them pass.
        /// </summary>
        public JsonResult DeleteRuleActivity(string rulesetCode, string activityId)
        {
            if (string.IsNullOrEmpty(rulesetCode))
            {
                return this.Json(new
                {
                    Error = Resources.RulesResource.e_RulesetCodeEmpty
                });
            }
            if (string.IsNullOrEmpty(activityId))
            {
                return this.Json(new
                {
                    Error = Resources.RulesResource.e_RuleActivityIdEmpty
                });
            }
            try
            {
                Dictionary<string, RuleActivityDefinition> activityDef = RuleSetMetadataProxy.GetRuleActivityDefinitions(rulesetCode, this.TenantId);
                // A null dictionary and an unknown id both report the same e_RuleActivityInvalid
                // message.
                if (activityDef == null)
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_RuleActivityInvalid
                    });
                }
                if (!activityDef.ContainsKey(activityId))
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_RuleActivityInvalid
                    });
                }
                // An activity with an empty tenant id is global and may only be deleted by a
                // product admin.
                if (string.IsNullOrEmpty(activityDef[activityId].TenantId) && !UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_DeleteRuleActivityAccessDenied
                    });
                }
                // Passes the activity's own tenant id, not the current tenant, so a global
                // activity is deleted at global scope.
                RuleSetMetadataProxy.DeleteRuleActivity(activityId, rulesetCode, activityDef[activityId].TenantId);
                return this.Json(new
                {
                    Success = Resources.RulesResource.s_DeleteRuleActivity
                });
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                return this.Json(new
                {
                    Error = exp.Message
                });
            }
        }

        /// <summary>
        /// Code and Name are required before any other work. The global flag is read from the raw
        /// request rather than from the bound model.
        /// </summary>
        public JsonResult AddRuleset(RuleSetMetadata ruleSetMetadata)
        {
            if (ruleSetMetadata == null || string.IsNullOrEmpty(ruleSetMetadata.Code) || string.IsNullOrEmpty(ruleSetMetadata.Name))
            {
                return this.Json(new
                {
                    Error = Resources.RulesResource.e_RulesetCodeOrNameEmpty
                });
            }
            try
            {

                // "on" is what a checked HTML checkbox without a value attribute submits. An
                // unchecked box sends nothing, which gives a tenant ruleset.
                bool isGlobalRule = !string.IsNullOrEmpty(Request["isGlobal"]) && Request["isGlobal"] == "on";
                if (isGlobalRule && !UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_AddGlobalRuleAccessDenied
                    });
                }
                // Null makes the ruleset global. Otherwise it belongs to the current tenant.
                ruleSetMetadata.TenantId = isGlobalRule ? null : this.TenantId;
                
                ruleSetMetadata.CreatedBy = this.UserId;
                // Status true marks the new ruleset as active.
                ruleSetMetadata.Status = true;
                ruleSetMetadata.Id = RuleSetMetadataProxy.CreateRuleSetMetadata(ruleSetMetadata);
                return this.Json(new
                {
                    Success = Resources.RulesResource.s_CreateRule,
                });
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                return this.Json(new
                {
                    Error = exp.Message
                });
            }
        }

        /// <summary>
        /// Only Code and Name from the client locate and describe the record. The scope and id are
        /// overwritten from the stored copy.
        /// </summary>
        public JsonResult UpdateRuleset(RuleSetMetadata ruleSetMetadata)
        {
            if (ruleSetMetadata == null || string.IsNullOrEmpty(ruleSetMetadata.Code) || string.IsNullOrEmpty(ruleSetMetadata.Name))
            {
                return this.Json(new
                {
                    Error = Resources.RulesResource.e_RulesetCodeOrNameEmpty
                });
            }
            try
            {
                // The lookup by current tenant may return a global ruleset. That case is then
                // gated by the admin check below.
                RuleSetMetadata existing = RuleSetMetadataProxy.GetRuleSetMetadata(ruleSetMetadata.Code, this.TenantId);
                if (existing == null)
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_RuleSet
                    });
                }
                // Copying TenantId and Id from the existing record means the posted data cannot
                // move the ruleset to another tenant or retarget another id.
                ruleSetMetadata.TenantId = existing.TenantId;
                ruleSetMetadata.Id = existing.Id;
                if (string.IsNullOrEmpty(ruleSetMetadata.TenantId) && !UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_UpdateGlobalRuleAccessDenied
                    });
                }                
                ruleSetMetadata.UpdatedBy = this.UserId;
                ruleSetMetadata.Status = true;
                RuleSetMetadataProxy.UpdateRuleSetMetadata(ruleSetMetadata);
                // On success the updated metadata itself is returned, with no Success field.
                // Callers tell success from failure by the absence of Error.
                return this.Json(ruleSetMetadata);
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                return this.Json(new
                {
                    Error = exp.Message
                });
            }
        }

        [HttpPost]
        public JsonResult DeleteRuleset(string rulesetCode)
        {
            if (string.IsNullOrEmpty(rulesetCode))
            {
                return Json(new
                {
                    Error = Resources.RulesResource.e_RulesetCodeEmpty
                });
            }

            try
            {
                RuleSetMetadata data = RuleSetMetadataProxy.GetRuleSetMetadata(rulesetCode, this.TenantId);
                if (data == null)
                {
                    return Json(new
                    {
                        Error = Resources.RulesResource.e_RuleSet
                    });
                }
                // Product admin rights are needed when the ruleset is fixed or global. A non-fixed
                // ruleset owned by the tenant can be deleted by anyone reaching this action.
                if ((data.IsFixed || string.IsNullOrEmpty(data.TenantId)) && !UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    return this.Json(new
                    {
                        Error = Resources.RulesResource.e_DeleteGlobalRuleDenied
                    });
                }

                // Deletes at the record's own scope, with an empty tenant id for a global ruleset.
                RuleSetMetadataProxy.DeleteRuleSetMetadata(rulesetCode, data.TenantId);
                return Json(new
                {
                    Success = Resources.RulesResource.s_DeleteRuleset
                });
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                return Json(new
                {
                    Error = exp.Message
                });
            }
        }

        /// <summary>
        /// Builds a three-level tree of root, categories and rulesets, where each node has data,
        /// attr, state and optional children. A service failure or a null result returns JSON null.
        /// </summary>
        public JsonResult GetAllRuleMetadata(string categoryid)
        {
            Dictionary<string, RuleSetMetadata> metadata = null;
            try
            {
                metadata = RuleSetMetadataProxy.GetAllRuleSetMetadata(this.TenantId);
            }
            catch (BusinessRuleException exp)
            {
                ExceptionService.HandleException((BaseException)exp, RulesController.policyName);
                // AllowGet is needed because MVC refuses to serve a JsonResult on a GET request by
                // default.
                return Json(null, JsonRequestBehavior.AllowGet);
            }
            
            if (metadata != null)
            {
                Dictionary<string, List<RuleSetMetadata>> cats = new Dictionary<string, List<RuleSetMetadata>>();
                foreach (RuleSetMetadata data in metadata.Values)
                {
                    // Rulesets without a category are grouped under "Default". For example, two
                    // rulesets in category "A" and one without a category give nodes "A" with 2
                    // children and "Default" with 1.
                    string cat = data.Category == null ? "Default" : data.Category;

                    if (!cats.ContainsKey(cat))
                    {
                        cats.Add(cat, new List<RuleSetMetadata>());
                    }

                    cats[cat].Add(data);
                }

                List<object> returnData = new List<object>();

                foreach (KeyValuePair<string, List<RuleSetMetadata>> kvp in cats)
                {
                    // Casting to object before ToString gives the enum member's name. A fixed
                    // ruleset whose screen type is named S gets class "S fixed" and icon
                    // "/Content/images/S.png". rel is true for a global ruleset.
                    var all = kvp.Value.Select(x => new { x, classVal = ((object)x.ScreenType).ToString() + (x.IsFixed ? " fixed" : string.Empty) }).Select(a => new
                    {
                        data = new { title = a.x.Name, icon = "/Content/images/" + ((object)a.x.ScreenType).ToString() + ".png" },
                        attr = new { @class = a.classVal, id = a.x.Code, title = a.x.Description, rel = string.IsNullOrEmpty(a.x.TenantId) },
                        metadata = new { Ruleid = a.x.Id, ScreenType = ((object)a.x.ScreenType).ToString() },
                        state = string.Empty
                    });

                    // Each category node uses the category name as rel and is shown expanded.
                    returnData.Add(new {
                        data = new { title = kvp.Key, icon = "/Content/images/category-ico.png"},
                        attr = new { @class = "category", id = "category", rel = kvp.Key},                       
                        children = all,
                        state = "opened"
                    });
                }

                var res = new
                {
                    data = new { title = "Rulesets", icon = "/Content/images/rules-root-ico.png"},
                    attr = new { @class = "root", id = "root", rel = "rules" },                   
                    children = returnData,
                    state = "opened"
                };

                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(null, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A GET request shows the form. A POST request also validates the XML and runs the ruleset
        /// against it, but only when ModelState has no errors. ValidateInput(false) lets the XML
        /// through request validation.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult TestRule(string ruleSetCode, string inputXml)
        {
            ViewBag.ruleSetCode = ruleSetCode;
            ViewBag.inputXml = inputXml;
            // Only records an error. The rest of the method still runs, including the variables
            // lookup.
            if (string.IsNullOrEmpty(ruleSetCode))
            {
                this.ModelState.AddModelError("ruleSetCode", Resources.RulesResource.e_RulesetCode);
            }
            if (this.Request.HttpMethod == "POST")
            {
                if (string.IsNullOrEmpty(inputXml))
                {
                    this.ModelState.AddModelError("inputXml", Resources.RulesResource.e_ValidXml);
                }
                else
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading only checks well-formedness and fetches no
                        // external DTD or entity.
                        doc.XmlResolver = null;
                        doc.LoadXml(inputXml);
                    }
                    catch (XmlException exp)
                    {
                        // The whole exception text is appended to the resource message shown to
                        // the user.
                        this.ModelState.AddModelError("Error", Resources.RulesResource.e_XmlInvalid + exp.ToString());
                    }
                }
            }
            try
            {
                // Fetched on every request, GET or POST, so the form can show the ruleset's
                // variables XML alongside the input.
                ViewBag.ruleVariableXml = RuleServiceProxy.GetRuleVariablesXml(ruleSetCode, this.TenantId);
                if (this.ModelState.IsValid && this.Request.HttpMethod == "POST")
                {
                    ViewBag.outputXml = RuleServiceProxy.ExecuteXmlRule(ruleSetCode, this.TenantId, inputXml);
                }
            }
            catch (Exception exp)
            {
                this.ModelState.AddModelError("Error", exp.ToString());
            }
            return this.View();
        }
    }
}
