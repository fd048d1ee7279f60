/*
 * Runs tenant-specific rules against a BaseEntity, either before it is processed or to validate
 * it. The rule comes either from the names registered in RuleConfiguration or from the codes
 * returned by RuleSetMetadataHelper. Each method takes the current tenant's sandbox from
 * Rules.GetSandbox, builds a rule over the entity and executes it. Pre-processing then passes the
 * same entity to the rule's result calls; validation reads ValidationResult and
 * ValidationErrorMessage from the rule's variables. Messages are split on the literal ^#^
 * separator and appended to the shared ErrorMessage list, so one instance gathers messages from
 * every validation call made on it.
 */
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Rules.Core.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    public class EntityRuleExecutionService
    {
        private const string policyName = "GlobalExceptionLogger";
        private const string splitPattern = @"\^#\^";
        public EntityRuleExecutionService()
        {
            // The list is created once here and only appended to afterwards; nothing in this class
            // clears it, so callers that reuse an instance also see messages from earlier
            // validations.
            ErrorMessage = new List<string>();
        }

        /// <summary>
        /// Returns without doing anything when there is no entity, no identifier, no registered
        /// pre-processor rule or no tenant in the current identity; any failure while running the
        /// rule is caught here.
        /// </summary>
        public void ExecutePreProcessorRule(BaseEntity entity)
        {
            if (entity == null || string.IsNullOrEmpty(entity.EntityIdentifier) || !RuleConfiguration.HasEntityPreProcessRule(entity.EntityIdentifier))
                return;
            if (string.IsNullOrEmpty(UserIdentity.TenantID))
                return;
            try
            {
                CommanEntityRule rule = new CommanEntityRule(Rules.GetSandbox(UserIdentity.TenantID),
                    RuleConfiguration.GetPreProcessorRuleName(entity.EntityIdentifier), entity);

                // Execute must run before FillResult and UpdateExtendedFieldsValue, since those
                // two calls are handed the same entity object only after the rule has run.
                rule.Execute();
                rule.FillResult(entity);
                rule.UpdateExtendedFieldsValue(entity);
            }
            catch { }
        }

        /// <summary>
        /// Unlike ExecutePreProcessorRule, this does not check RuleConfiguration for a registered
        /// rule; it takes the rule code from RuleSetMetadataHelper and passes the entity as the
        /// single input object of an XmlInputRule.
        /// </summary>
        public void ExecuteVirtualPreProcessorRule(BaseEntity entity)
        {
            if (entity == null || string.IsNullOrEmpty(entity.EntityIdentifier))
                return;
            if (string.IsNullOrEmpty(UserIdentity.TenantID))
                return;
            try
            {
                string ruleId = RuleSetMetadataHelper.GetPreProcessorRuleCode(entity.EntityIdentifier);
                XmlInputRule rule = new XmlInputRule(Rules.GetSandbox(UserIdentity.TenantID),
                       ruleId, null, null, new object[] { entity });

                rule.Execute();
                rule.FillResult(entity);
                rule.UpdateExtendedFieldsValue(entity);
            }
            catch { }
        }



        /// <summary>
        /// Returns true when there is no entity, identifier or tenant, and also when the rule sets
        /// no ValidationResult; returns false when the result converts to false or when any
        /// exception is raised, which is logged under the GlobalExceptionLogger policy.
        /// </summary>
        public bool ExecuteVirtualValidationRule(BaseEntity entity)
        {
            if (entity == null || string.IsNullOrEmpty(entity.EntityIdentifier))
                return true;
            if (string.IsNullOrEmpty(UserIdentity.TenantID))
                return true;
            try
            {
                string ruleId = RuleSetMetadataHelper.GetValidationRuleCode(entity.EntityIdentifier);
                XmlInputRule rule = new XmlInputRule(Rules.GetSandbox(UserIdentity.TenantID),
                    ruleId, null, null, new object[] { entity });
                rule.Execute();
                object bValidate = rule.vars["ValidationResult"];

                if (rule.vars["ValidationErrorMessage"] != null
                    && !string.IsNullOrEmpty(rule.vars["ValidationErrorMessage"].ToString()))
                {
                    string errMsg = rule.vars["ValidationErrorMessage"].ToString();
                    // Example: the message "Name required^#^Age invalid" adds the two entries
                    // "Name required" and "Age invalid".
                    ErrorMessage.AddRange(errMsgSplitRegex.Split(errMsg));
                }

                // Convert.ToBoolean accepts a bool or a string such as "True" or "false"; a value
                // it cannot convert throws, is handled by the catch and yields false.
                return bValidate == null ? true : Convert.ToBoolean(bValidate);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }
            return false;
        }


       


        public List<string> ErrorMessage { get; private set; }

        /// <summary>
        /// Matches the literal three-character separator ^#^; it is created once and shared by all
        /// instances.
        /// </summary>
        private static Regex errMsgSplitRegex = new Regex(@"\^#\^");

        /// <summary>
        /// Same flow as ExecuteVirtualValidationRule, except that it returns true early when
        /// RuleConfiguration has no validation rule for the entity, and it runs the registered rule
        /// name through CommanEntityRule.
        /// </summary>
        public bool ExecuteValidationRule(BaseEntity entity)
        {
            if (entity == null || string.IsNullOrEmpty(entity.EntityIdentifier) || !RuleConfiguration.HasEntityValidationRule(entity.EntityIdentifier))
                return true;
            if (string.IsNullOrEmpty(UserIdentity.TenantID))
                return true;
            try
            {
                CommanEntityRule rule = new CommanEntityRule(Rules.GetSandbox(UserIdentity.TenantID),
                    RuleConfiguration.GetValidationRuleName(entity.EntityIdentifier), entity);
                rule.Execute();
                object bValidate = rule.vars["ValidationResult"];

                if (rule.vars["ValidationErrorMessage"] != null
                    && !string.IsNullOrEmpty(rule.vars["ValidationErrorMessage"].ToString()))
                {
                    string errMsg = rule.vars["ValidationErrorMessage"].ToString();
                    ErrorMessage.AddRange(errMsgSplitRegex.Split(errMsg));
                }

                return bValidate == null ? true : Convert.ToBoolean(bValidate);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }
            return false;
        }
    }
}
