/*
 * Gives callers static entry points to the rule service without their holding a reference to it.
 * Each method resolves IRuleService from ServiceLocator on every call, forwards its arguments
 * unchanged and returns whatever the resolved service returns. The class keeps no state, so calls
 * need no particular order, and exceptions or faults from the service reach the caller as they
 * are.
 */
using System.ServiceModel;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.Rules.ServiceProxies
{
    /// <summary>
    /// Contains methods to recieve and persist service requests
    /// </summary>
    public static class RuleServiceProxy
    {
        /// <summary>
        /// Because the service is resolved per call, whatever registration ServiceLocator holds at
        /// that moment handles the request.
        /// </summary>
        public static void DeleteRuleset(string ruleSetCode, string tenantId)
        {
            ServiceLocator.Resolve<IRuleService>().DeleteRuleset(ruleSetCode, tenantId);
        }

        public static void SaveRuleset(RuleContext context, string xmlRuleSet)
        {
            ServiceLocator.Resolve<IRuleService>().SaveRuleset(context, xmlRuleSet);
        }

        public static string GetVariablesList(ScreenContext screenContext)
        {
            return ServiceLocator.Resolve<IRuleService>().GetVariablesList(screenContext);
        }

        public static string GetRuleset(RuleContext context)
        {
            return ServiceLocator.Resolve<IRuleService>().GetRuleset(context);
        }

        public static void CreateRuleset(string ruleName, string category, string tenantId, string userId)
        {
            ServiceLocator.Resolve<IRuleService>().CreateRuleset(ruleName, category, tenantId, userId);
        }

        /// <summary>
        /// The flag comes from the service. In RuleService it is true when the parent tenant holds
        /// a ruleset with this code and that ruleset was copied.
        /// </summary>
        public static bool CopyRulesetFromParent(string ruleSetCode, string tenantId, string userId)
        {
            return ServiceLocator.Resolve<IRuleService>().CopyRulesetFromParent(ruleSetCode, tenantId, userId);
        }

        /// <summary>
        /// Returns the count the service reports; with RuleService, two of a tenant's rulesets
        /// found at its parent give 2.
        /// </summary>
        public static int CopyAllRulesFromParent(string tenantId, string userId)
        {
            return ServiceLocator.Resolve<IRuleService>().CopyAllRulesFromParent(tenantId, userId);
        }

        /// <summary>
        /// To Exeute Rule
        /// </summary>
        /// <param name="ruleSetCode">Ruleset code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="inputXml">Input Xml</param>
        /// <returns>Rule Execution Result</returns>
        public static string ExecuteXmlRule(string ruleSetCode, string tenantId, string inputXml)
        {
            return ServiceLocator.Resolve<IRuleService>().ExecuteXmlRule(ruleSetCode, tenantId, inputXml);
        }

        /// <summary>
        /// To Get Rule Variables
        /// </summary>
        /// <param name="ruleSetCode">Ruleset code</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Xml representation of variables</returns>
        public static string GetRuleVariablesXml(string ruleSetCode, string tenantId)
        {
            return ServiceLocator.Resolve<IRuleService>().GetRuleVariablesXml(ruleSetCode, tenantId);
        }

    }
}
