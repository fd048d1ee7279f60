/*
 * Rule activity bound to an entity type and a rule name. It registers the type and its extended
 * fields as facts for the rule, and at run time fills them from the __entity object in working
 * memory. Rule names containing _ValidationRule also get a ValidationResult flag and a
 * ValidationErrorMessage, which are registered and seeded with defaults.
 */
using NorbeVex.Model;
using NorbeVex.Rules.Core;
using System;
using System.Linq;


namespace NorbeVex.Rules.Execution
{
    public class EntityRuleActivity : ActivityBase
    {
        #region Definition
        public string EntityIdentifier { get; set; }
        public string RuleName { get; set; }
        public Type EntityType { get; set; }

        public EntityRuleActivity(Type entityType,string ruleName) {
            Name = GetType().Name;
            this.EntityIdentifier = entityType.GetEntityIdentifier();
            this.RuleName = ruleName;
            this.EntityType = entityType;
        }

        #endregion

        /// <summary>
        /// Builds a fresh activity from the same type and rule name; EntityIdentifier is worked out
        /// again from the type.
        /// </summary>
        public override IRuleActivity CreateInstance()
        {
            return new EntityRuleActivity(this.EntityType, RuleName);
        }
        protected override void PopulateFacts(IWorkingMemory vars)
        {
            // Contains is ordinal and case-sensitive, so 'Order_ValidationRule' matches but
            // 'Order_validationrule' does not. The same test in RegisterSupportedFacts keeps
            // registration and seeding in step. Validation starts as passed, with no message.
            if (RuleName.Contains("_ValidationRule"))
            {
                vars["ValidationResult"] = true;
                vars["ValidationErrorMessage"] = string.Empty;
            }

            // The entity is read only when __entity holds a BaseEntity; otherwise no model or
            // extended-field facts are filled.
            if (vars["__entity"] != null && vars["__entity"] is BaseEntity)
            {
                var entity = vars["__entity"] as BaseEntity;

                PopulateVarsFromModel(vars, entity);
                PopulateFactsForExtendedFields(entity);
            }
        }

        protected override void RegisterSupportedFacts(IVariableRegistry variableRegistry)
        {
            variableRegistry.RegisterType(this.EntityType, this.RuleName, this);

            RegisterExtendedFields(variableRegistry, this.EntityIdentifier, this.RuleName);
            // These two facts are registered only for validation rules, matching the seeding in
            // PopulateFacts.
            if (RuleName.Contains("_ValidationRule"))
            {
                variableRegistry.RegisterBool("ValidationResult", RuleName, this, false);
                variableRegistry.RegisterString("ValidationErrorMessage", RuleName, this, false);
            }
        }
    }
}
