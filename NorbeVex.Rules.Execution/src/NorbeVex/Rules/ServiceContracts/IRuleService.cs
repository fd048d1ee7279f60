using System.Linq;
using System.ServiceModel;
using NorbeVex.Rules.Core;
using System.ServiceModel.Web;

namespace NorbeVex.Rules.ServiceContracts
{
    /// <summary>
    /// Defines the Rule Service interaction contract
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IRuleService
    {
        /// <summary>
        /// Returns the Copy all rules from parent.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        [OperationContract]
        int CopyAllRulesFromParent(string tenantId, string userId);

        /// <summary>
        /// Copies rule set with the tenant hierachy from the parent tenant.
        /// </summary>
        /// <param name="ruleSetCode">The rule set code.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>status</returns>
        [OperationContract]
        bool CopyRulesetFromParent(string ruleSetCode, string tenantId, string userId);

        /// <summary>
        /// Creates the rule set for the specified tenant
        /// </summary>
        /// <param name="ruleName">Name of the rule.</param>
        /// <param name="category">The category.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        [OperationContract]
        void CreateRuleset(string ruleName, string category, string tenantId, string userId);

        /// <summary>
        /// Deletes the rule set.
        /// </summary>
        /// <param name="ruleSetCode">The rule set code.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [FaultContract(typeof(NorbeVex.Rules.Services.ServiceFaultContract))]
        void DeleteRuleset(string ruleSetCode, string tenantId);

        /// <summary>
        /// Gets the rule set.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The Ruleset XML</returns>
        [OperationContract]
        [FaultContract(typeof(NorbeVex.Rules.Services.ServiceFaultContract))]
        string GetRuleset(RuleContext context);

        /// <summary>
        /// Gets the variables list.
        /// </summary>
        /// <param name="screenContext">The screen context.</param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(NorbeVex.Rules.Services.ServiceFaultContract))]
        string GetVariablesList(ScreenContext screenContext);

        /// <summary>
        /// Reloads the rules.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NorbeVex.Rules.Services.ServiceFaultContract))]
        void ReLoadRules();

        /// <summary>
        /// Saves the rule set.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="xmlRuleSet">Ruleset XML</param>
        [OperationContract]
        [FaultContract(typeof(NorbeVex.Rules.Services.ServiceFaultContract))]
        void SaveRuleset(RuleContext context, string xmlRuleSet);

        /// <summary>
        /// Executes the xml rule.
        /// </summary>
        /// <param name="ruleSetCode">The rule set code.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns></returns>
        [OperationContract]
        string ExecuteXmlRule(string ruleSetCode, string tenantId, string inputXml);

        /// <summary>
        /// Gets the rule variables XML.
        /// </summary>
        /// <param name="ruleSetCode">The rule set code.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        string GetRuleVariablesXml(string ruleSetCode, string tenantId);
    }
}
