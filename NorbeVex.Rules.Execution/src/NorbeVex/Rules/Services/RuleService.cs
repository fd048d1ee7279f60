/*
 * Implements the rule service operations: reading, creating, saving and deleting rulesets, listing
 * variables, copying rulesets from a parent tenant and executing an XML rule. Most operations go
 * through the tenant's RuleSandbox from Execution.Rules.GetSandbox. Delete and the parent copies
 * write through IRulesetDAL directly and then update RuleCacheService and WFRulesetExecutor. The
 * ruleset and variable operations report failures as a typed FaultException through
 * ThrowFaultContract. The copy and execute operations pass the error to ExceptionService under
 * policyName and rethrow it as BusinessRuleException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Net;
using System.ServiceModel.Activation;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Execution;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Execution.DefaultActivities;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Rules.Services
{
    /// <summary>
    /// Allowed lets the host run this service with or without ASP.NET compatibility mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class RuleService : IRuleService
    {
        public const string policyName = "GlobalExceptionLogger";

        #region constructor
        public RuleService()
        {
            // Under a web binding WebOperationContext.Current is set, and the response status is
            // forced to 200 OK. Under other hosts it is null and the status is left alone.
            if (WebOperationContext.Current != null)
                WebOperationContext.Current.OutgoingResponse.StatusCode =
                    HttpStatusCode.OK;
        }
        #endregion

        #region IRuleService Members

        /// <summary>
        /// Reload All Rules
        /// </summary>
        public void ReLoadRules()
        {
            // There is no try block here, so any failure while reinitialising reaches the caller
            // unwrapped.
            Execution.Rules.ReInitialise();
        }

        /// <summary>
        /// To Get Ruleset
        /// </summary>
        /// <param name="context">Rule Context</param>
        /// <returns>Ruleset xml</returns>
        [FaultContract(typeof(ServiceFaultContract))]
        public string GetRuleset(RuleContext context)
        {
            // An invalid tenant id is only logged and answered with an empty string, not a fault.
            // This check sits outside the try, so a null context throws NullReferenceException
            // straight to the caller.
            if (context.TenantId.IsInValid())
            {
                RuleAudit.GlobalLog.Exception("TenantId is invalid");
                return String.Empty;
            }

            try
            {
                RuleSandbox sandBox = Execution.Rules.GetSandbox(context.TenantId);


                if (sandBox == null)
                {
                    RuleAudit.GlobalLog.Exception("Cannot find sandbox for Tenant: {0}", context.TenantId);
                    return String.Empty;
                }

                Ruleset ruleset = null;

                ruleset = sandBox.GetRuleset(context);

                // A missing ruleset is answered with the XML of an empty Ruleset. Callers
                // therefore get a document even when nothing is stored, unlike the empty string
                // returned for a bad tenant or a missing sandbox.
                if (ruleset == null)
                    ruleset = new Ruleset();

                return ruleset.ToXML();
            }
            catch (Exception ex)
            {
                RuleAudit.GlobalLog.Exception(ex, "while getting ruleset [Code: {0}, groupcode: {1}, level: {2}, tenant: {3}]", context.RulesetCode,
                      context.RuleSetGroupCode, context.RulesetLevel, context.TenantId);

                // The fault detail repeats the logged message, then appends two newlines and
                // ex.ToString(), which includes the exception type, message and stack trace.
                String error = String.Format("while getting ruleset [Code: {0}, groupcode: {1}, level: {2}, tenant: {3}]", context.RulesetCode,
                       context.RuleSetGroupCode, context.RulesetLevel, context.TenantId)
                       + Environment.NewLine + Environment.NewLine + ex.ToString();

                this.ThrowFaultContract("Error while Getting Ruleset", error, "");
            }

           
            // C# requires a return on every path and cannot see that ThrowFaultContract always
            // throws. Since the try returns and the catch throws, this line is not reached at run
            // time.
            return string.Empty;
        }

        /// <summary>
        /// To Create Ruleset
        /// </summary>
        /// <param name="ruleName">Ruleset code</param>
        /// <param name="category">Ruleset group code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="userId">User Identifier</param>
        [FaultContract(typeof(ServiceFaultContract))]
        public void CreateRuleset(string ruleName, string category, string tenantId, string userId)
        {
            try
            {
                // Unlike GetRuleset, a missing sandbox gets no empty result here: the null causes
                // NullReferenceException at SaveRuleset, and the catch reports that as a fault.
                RuleSandbox sandBox = Execution.Rules.GetSandbox(tenantId);
                // The new ruleset carries only code, group code and tenant id and holds no rules.
                // Its level is whatever Ruleset's constructor gives it.
                Ruleset ruleset = new Ruleset();
                ruleset.Identifier.Code = ruleName;
                ruleset.Identifier.GroupCode = category;
                ruleset.Identifier.TenantId = tenantId;

                sandBox.SaveRuleset(ruleset, tenantId, userId);
            }
            catch (Exception ex)
            {
                RuleAudit.GlobalLog.Exception(ex, "while creating ruleset [Code: {0}, categroy: {1}, tenant: {2}]", ruleName, category, tenantId);

                String error = String.Format("while creating ruleset [Code: {0}, categroy: {1}, tenant: {2}]", ruleName, category, tenantId)
                    + Environment.NewLine + Environment.NewLine + ex.ToString();

                this.ThrowFaultContract("Error while creating Ruleset", error, "");
            }


        }

        /// <summary>
        /// To Save Ruleset
        /// </summary>
        /// <param name="context">Rule Context</param>
        /// <param name="xmlRuleSet">Ruleset in Xml</param>
        [FaultContract(typeof(ServiceFaultContract))]
        public void SaveRuleset(RuleContext context, string xmlRuleSet)
        {

            try
            {
                RuleSandbox sandBox = Execution.Rules.GetSandbox(context.TenantId);

                // The code, group and level that are saved come from the parsed XML, not from
                // context. Here context supplies only the tenant id and the values shown in the
                // error message.
                Ruleset ruleset = Ruleset.FromXML(xmlRuleSet);

                // Saves as the product admin user, since this operation takes no user id.
                sandBox.SaveRuleset(ruleset, context.TenantId, ProductAdminConstants.ProductAdminUserId);
            }
            catch (Exception ex)
            {
                RuleAudit.GlobalLog.Exception(ex, "while saving ruleset [Code: {0}, groupcode: {1}, level: {2}, tenant: {3}]", context.RulesetCode,
                  context.RuleSetGroupCode, context.RulesetLevel, context.TenantId);

                String error = String.Format("while saving ruleset [Code: {0}, groupcode: {1}, level: {2}, tenant: {3}]", context.RulesetCode,
                       context.RuleSetGroupCode, context.RulesetLevel, context.TenantId)
                       + Environment.NewLine + Environment.NewLine + ex.ToString();

                this.ThrowFaultContract("Error while Saving Ruleset", error, "");
            }
        }

        /// <summary>
        /// To Get Variables
        /// </summary>
        /// <param name="screenContext">Screen Context</param>
        /// <returns>List of Variables</returns>
        public string GetVariablesList(ScreenContext screenContext)
        {
            try
            {
                // Chains sandbox lookup, variable retrieval and XML rendering. A null screen
                // context, RuleContext or sandbox surfaces as NullReferenceException and becomes a
                // fault. Unlike the ruleset operations, nothing is logged before the fault is
                // thrown.
                return Execution.Rules.GetSandbox(screenContext.RuleContext.TenantId).GetVariablesFor(screenContext).ToXML();
            }
            catch (Exception ex)
            {
                this.ThrowFaultContract("Error while getting variable list.", ex.ToString(), string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// To Get Rule Variables
        /// </summary>
        /// <param name="ruleSetCode">Ruleset code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Xml representation of variables</returns>
        public string GetRuleVariablesXml(string ruleSetCode, string tenantId)
        {
            try
            {
                // Follows the same pattern as GetVariablesList but is keyed by ruleset code; it
                // also throws the fault without logging first.
                return Execution.Rules.GetSandbox(tenantId).GetVariablesForRuleSet(ruleSetCode).ToXml(null);
            }
            catch (Exception ex)
            {
                this.ThrowFaultContract("Error while getting variable list.", ex.ToString(), string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// To Delete Ruleset
        /// </summary>
        /// <param name="ruleSetCode">Ruleset code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        public void DeleteRuleset(string ruleSetCode, string tenantId)
        {
            // These argument checks run before the try, so they reach the caller as
            // ArgumentNullException, not as a fault.
            if (string.IsNullOrEmpty(ruleSetCode))
            {
                throw new ArgumentNullException("ruleSetCode");
            }

            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentNullException("tenantId");
            }

            try
            {

                // Looks the ruleset up by code and tenant only. If none is found, nothing is
                // deleted and the call returns without error.
                Ruleset ruleset = Execution.Rules.GetSandbox(tenantId).GetRuleset(new RuleContext { RulesetCode = ruleSetCode, TenantId = tenantId });

                if (ruleset != null && ruleset.Identifier != null)
                {
                    // The caches are updated only after the store delete returns. If the delete
                    // throws, the catch runs and neither RuleCacheService nor WFRulesetExecutor is
                    // touched.
                    DALImplementationFactory.Resolve<IRulesetDAL>().DeleteRuleset(ruleset.Identifier);

                    RuleCacheService.Remove(ruleset.Identifier);
                    WFRulesetExecutor.ClearCache(tenantId, ruleset.Identifier.Code);
                }
            }
            catch (Exception ex)
            {
                RuleAudit.GlobalLog.Exception(ex, "while deleting ruleset [Code: {0}, tenant: {1}]", ruleSetCode, tenantId);

                String error = String.Format("while deleting ruleset [Code: {0}, tenant: {1}]", ruleSetCode, tenantId)
                    + Environment.NewLine + Environment.NewLine + ex.ToString();

                this.ThrowFaultContract("Error while deleting Ruleset", error, "");
            }
        }

        /// <summary>
        /// To throw Fault Contract
        /// </summary>
        /// <exception cref="FaultException{ServiceFaultContract}"></exception>
        public void ThrowFaultContract(string error, string errorDetail, string errorReason)
        {

            // error and errorDetail travel in the typed fault detail, while errorReason becomes
            // the FaultReason text. The method never returns normally.
            ServiceFaultContract faultContract = new ServiceFaultContract();
            faultContract.Error = error;
            faultContract.ErrorDetail = errorDetail;
            FaultReason reason = new FaultReason(errorReason);
            throw new FaultException<ServiceFaultContract>(faultContract, reason);
        }


        /// <summary>
        /// Copies one ruleset from the tenant's parent into the tenant, returning false when the
        /// parent has no ruleset with that code. An existing tenant ruleset keeps its own
        /// identifier and only has its contents replaced. Otherwise a new ruleset is created with
        /// the tenant id and the parent's code, group code and level. Only DbException is caught
        /// and rewrapped; other exceptions reach the caller unchanged.
        /// </summary>
        public bool CopyRulesetFromParent(string ruleSetCode, string tenantId, string userId)
        {
            try
            {
                // The parent tenant id comes from ITenantAccessService, called with a fixed second
                // argument. The same id serves as the identifier's tenant and as the DAL call's
                // tenant argument.
                String parentId = ((ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService))).GetParentTenantId(tenantId, "3188084d-939e-e111-98c8-000000000000");

                IRulesetDAL rulesetDAL = DALImplementationFactory.Resolve<IRulesetDAL>();

                Ruleset ruleSet = rulesetDAL.GetRuleset(new RulesetIdentifier { Code = ruleSetCode, TenantId = parentId }, parentId);

                if (ruleSet != null)
                {
                    Ruleset existingRuleSet = rulesetDAL.GetRuleset(new RulesetIdentifier { Code = ruleSetCode, TenantId = tenantId }, tenantId);
                    if (existingRuleSet != null)
                    {
                        // Clear followed by AddRange replaces the rules wholesale, so rules that
                        // exist only in the tenant's copy are dropped.
                        existingRuleSet.Clear();
                        existingRuleSet.AddRange(ruleSet);
                        rulesetDAL.UpdateRuleset(existingRuleSet, userId);
                    }
                    else
                    {
                        existingRuleSet = new Ruleset();
                        existingRuleSet.Identifier.TenantId = tenantId;
                        existingRuleSet.Identifier.Code = ruleSet.Identifier.Code;
                        existingRuleSet.Identifier.GroupCode = ruleSet.Identifier.GroupCode;
                        existingRuleSet.Identifier.RulesetLevel = ruleSet.Identifier.RulesetLevel;
                        existingRuleSet.AddRange(ruleSet);
                        rulesetDAL.CreateRuleset(existingRuleSet, userId);
                    }

                    // Both the create and update paths end here: the tenant's copy goes into
                    // RuleCacheService and the executor cache for its code is cleared before
                    // success is reported.
                    RuleCacheService.Add(existingRuleSet);
                    WFRulesetExecutor.ClearCache(tenantId, existingRuleSet.Identifier.Code);
                    return true;
                }
                return false;
            }
            catch (System.Data.Common.DbException dbException)
            {
                // The DbException is first handed to ExceptionService under policyName, then
                // rethrown as BusinessRuleException with the original as the inner exception.
                ExceptionService.HandleException(dbException, policyName);
                throw new BusinessRuleException("Error while copying rule details.", dbException);
            }
        }

        /// <summary>
        /// Returns how many rulesets were copied. The codes come from the tenant's own metadata,
        /// not the parent's, so a parent ruleset with no metadata entry for this tenant is never
        /// copied. For example, three metadata entries whose codes exist at the parent for only two
        /// give 2.
        /// </summary>
        public int CopyAllRulesFromParent(string tenantId, string userId)
        {
            Library.Guard.NullOrEmpty("tenantId", tenantId, false);
            Library.Guard.NullOrEmpty("userId", userId, false);

            try
            {
                Dictionary<string, RuleSetMetadata> metaBag = ((IRuleSetMetadataService)ServiceLocator.GetServiceImplementation(typeof(IRuleSetMetadataService))).GetAllRuleSetMetadata(tenantId);
                int result = 0;

                if ((metaBag != null) && (metaBag.Count > 0))
                {
                    foreach (KeyValuePair<string, RuleSetMetadata> ruleMetaData in metaBag)
                    {
                        // A failure inside CopyRulesetFromParent stops the loop, and copies
                        // already made stay in place. A DbException from that method arrives here
                        // already wrapped as BusinessRuleException.
                        if (CopyRulesetFromParent(ruleMetaData.Value.Code, tenantId, userId))
                        {
                            result++;
                        }
                    }
                }
                return result;
            }
            catch (System.Data.Common.DbException dbException)
            {
                ExceptionService.HandleException(dbException, policyName);
                throw new BusinessRuleException("Error while copying rule details.", dbException);
            }
        }

        /// <summary>
        /// To Exeute Rule
        /// </summary>
        /// <param name="ruleSetCode">Ruleset code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="inputXml">Input Xml</param>
        /// <returns>Rule Execution Result</returns>
        public string ExecuteXmlRule(string ruleSetCode, string tenantId, string inputXml)
        {
            // These guards run outside the try, so their exceptions are neither passed to
            // ExceptionService nor wrapped.
            Library.Guard.NullOrEmpty("ruleSetCode", ruleSetCode, false);
            Library.Guard.NullOrEmpty("tenantId", tenantId, false);
            Library.Guard.NullOrEmpty("inputXml", inputXml, false);

            try
            {
                GenericXmlRule genericXmlRule = new GenericXmlRule(Execution.Rules.GetSandbox(tenantId), ruleSetCode, inputXml);
                return genericXmlRule.Execute();
            }
            catch (Exception exception)
            {
                // Unlike GetRuleset, failures here become BusinessRuleException rather than a
                // FaultException carrying ServiceFaultContract detail.
                ExceptionService.HandleException(exception, policyName);
                throw new BusinessRuleException("Error while executing the given Rule", exception);
            }
        }
        #endregion

    }

    /// <summary>
    /// Detail object sent with FaultException&lt;ServiceFaultContract&gt;. Both properties are data
    /// members, so both are serialized to the client.
    /// </summary>
    [DataContract]
    public class ServiceFaultContract
    {
        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public string ErrorDetail { get; set; }
    }

   
}
