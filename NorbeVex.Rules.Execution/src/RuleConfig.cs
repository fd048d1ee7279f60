using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.ServiceContracts;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts.DataManagement;
using System.Reflection;
using NorbeVex.Model;
using NorbeVex.Rules.Core.Model;


namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Rule configuration entry points
    /// </summary>
    public class RuleConfig
    {
        /// <summary>
        /// Gets the rule activity mappings.
        /// </summary>
        /// <value>
        /// The rule activity mappings.
        /// </value>
        public RuleActivityMapper RuleActivityMappings { get { return RuleConfiguration.RuleActivityMappings; } }

        /// <summary>
        /// Gets the entity rules.
        /// </summary>
        /// <value>
        /// The entity rules.
        /// </value>
        public EntityRules EntityRules { get { return RuleConfiguration.EntityRules; } }
    }

    /// <summary>
    /// Rules configuration helper
    /// </summary>
    public static class RuleConfigurationHelper
    {
        /// <summary>
        /// Dynamically configures the specified file names.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        public static void DynamicConfigure(params string[] fileNames)
        {
            DynamicCompilerService compiler = new DynamicCompilerService();
            // Compilation must succeed before types can be searched; every type found implementing
            // IRuleConfigurator is then instantiated.
            compiler.Compile(fileNames);

            var types = compiler.GetTypesImplementingInterface(typeof(IRuleConfigurator));
            if (types != null && types.Length > 0)
            {
                RuleConfig config = new RuleConfig();
                foreach (Type type in types)
                {
                    // Each configurator needs a public parameterless constructor for
                    // Activator.CreateInstance to succeed.
                    IRuleConfigurator ruleConfigurator = (IRuleConfigurator)Activator.CreateInstance(type);
                    // All configurators share one RuleConfig, whose properties point at the static
                    // RuleConfiguration, so their registrations accumulate globally.
                    ruleConfigurator.Configure(config);
                }
            }
        }
    }

    /// <summary>
    /// Mapper for map the rule activities
    /// </summary>
    public class RuleActivityMapper
    {
        /// <summary>
        /// Holds the rule set that the With... calls that follow apply to; it is null until Add is
        /// called, and a With... call before then throws on the dictionary lookup.
        /// </summary>
        private string CurrentRuleSetCode { get; set; }

        internal Dictionary<string, RuleSetMetadata> RuleDetails = new Dictionary<string, RuleSetMetadata>();
        internal Dictionary<string, List<RuleActivityDefinition>> RuleActivityDefinitions = new Dictionary<string, List<RuleActivityDefinition>>();

        /// <summary>
        /// Adds the specified rulesetcodeorClass .
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public RuleActivityMapper Add<T>() where T : CelloRuleBase
        {
            return Add(typeof(T));
        }

        /// <summary>
        /// Adds the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public RuleActivityMapper Add(Type type)
        {
            object[] attribs = type.GetCustomAttributes(typeof(RuleSetAttribute), true);
            if (attribs != null && attribs.Length > 0)
            {
                RuleSetAttribute att = (RuleSetAttribute)attribs[0];
                // Missing attribute values fall back to the type name, so a bare RuleSet attribute
                // registers the class under its own name.
                this.Add(att.RuleSetCode ?? type.Name);
                this.WithName(att.Name ?? type.Name);
                this.WithDescription(att.Description);
                this.WithScreenType(att.ScreenType);
            }
            // A type with no RuleSet attribute is silently ignored and the current rule set code
            // stays unchanged.
            return this;
        }

        /// <summary>
        /// Adds the ruleset code or class.
        /// </summary>
        /// <param name="rulesetCode">The rulesetCode"class.</param>
        /// <returns></returns>
        public RuleActivityMapper Add(string rulesetCode)
        {
            // A rule set code that is already registered throws instead of merging, so each code
            // can be added only once.
            if (RuleConfiguration.CheckDuplicateRulesetCode(rulesetCode))
            {
                throw new BusinessRuleException(String.Format("Duplicate rule set code '{0}' found!", rulesetCode));
            }
            this.CurrentRuleSetCode = rulesetCode;
            if (!this.RuleActivityDefinitions.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleActivityDefinitions.Add(this.CurrentRuleSetCode, new List<RuleActivityDefinition>());
            }
            if (!this.RuleDetails.ContainsKey(this.CurrentRuleSetCode))
            {
                // New rule sets start with the code as their name and with a fresh id each run, so
                // the ids differ from one process to the next.
                this.RuleDetails.Add(this.CurrentRuleSetCode, new RuleSetMetadata
                {
                    Id = Guid.NewGuid().ToString(),
                    Code = this.CurrentRuleSetCode,
                    Name = this.CurrentRuleSetCode,
                    IsFixed = true,
                    Status = true
                });
            }
            return this;
        }

        /// <summary>
        /// Withes the name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public RuleActivityMapper WithName(string name)
        {
            if (this.RuleDetails.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleDetails[this.CurrentRuleSetCode].Name = name;
            }
            return this;
        }

        /// <summary>
        /// Withes the category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public RuleActivityMapper WithCategory(string category)
        {
            if (this.RuleDetails.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleDetails[this.CurrentRuleSetCode].Category = category;
            }
            return this;
        }

        /// <summary>
        /// Withes the description.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        public RuleActivityMapper WithDescription(string description)
        {
            if (this.RuleDetails.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleDetails[this.CurrentRuleSetCode].Description = description;
            }
            return this;
        }

        /// <summary>
        /// Withes the type of the screen.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public RuleActivityMapper WithScreenType(ScreenType type)
        {
            if (this.RuleDetails.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleDetails[this.CurrentRuleSetCode].ScreenType = type;
            }
            return this;
        }

        /// <summary>
        /// Withes the activity.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public RuleActivityMapper WithActivity<T>() where T : ActivityBase, new()
        {
            AddActivity(typeof(T), ActivityType.OpenRuleActivity, null, null);
            return this;
        }

        /// <summary>
        /// Withes the entity activity.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public RuleActivityMapper WithEntityActivity<T>() where T : BaseEntity
        {
            return WithEntityActivity(typeof(T));
        }

        /// <summary>
        /// Withes the entity activity.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns></returns>
        public RuleActivityMapper WithEntityActivity(Type entityType)
        {
            if (!typeof(BaseEntity).IsAssignableFrom(entityType))
            {
                throw new ArgumentException("The given type should inherit from NorbeVex.Model.BaseEntity.");
            }
            AddActivity(entityType, ActivityType.EntityRuleActivity, null, null);
            return this;
        }

        /// <summary>
        /// Withes the service call activity.
        /// </summary>
        /// <param name="serviceEndpointId">The service endpoint id.</param>
        /// <returns></returns>
        public RuleActivityMapper WithServiceCallActivity(string serviceEndpointId)
        {
            AddActivity(null, ActivityType.ServiceCallRuleActivity, null, serviceEndpointId);
            return this;
        }

        public RuleActivityMapper WithXmlInputActivity(string xmlString)
        {
            AddActivity(null, ActivityType.XMLRuleActivity, xmlString, null);
            return this;
        }

        private void AddActivity(Type type, ActivityType activitytType, string xmlString, string serviceEndpointId)
        {
            if (this.RuleActivityDefinitions.ContainsKey(this.CurrentRuleSetCode))
            {
                this.RuleActivityDefinitions[this.CurrentRuleSetCode].Add(new RuleActivityDefinition
                {
                    Id = Guid.NewGuid().ToString(),
                    RulesetCode = this.CurrentRuleSetCode,
                    ActivityType = activitytType,
                    AssemblyType = type != null ? type.FullName + "," + type.Assembly.GetName().Name : null,
                    ServiceEndpointId = serviceEndpointId,
                    ServiceOutputXML = xmlString,
                    IsFixed = true,
                    CreatedOn = DateTime.Now,
                    CreatedBy = "Admin",
                    Status = true
                });
            }
        }
    }

    /// <summary>
    /// Mapper for map the Entity related rules
    /// </summary>
    public class EntityRules
    {
        private string CurrentEntityId { get; set; }

        internal Dictionary<string, string> ValidationRules = new Dictionary<string, string>();
        internal Dictionary<string, string> PreprocessorRules = new Dictionary<string, string>();
        public Type CurrentEntityType { get; set; }

        /// <summary>
        /// Adds the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public EntityRules Add<T>() where T : BaseEntity
        {
            this.CurrentEntityType = typeof(T);
            // Validation and pre-processor rule codes are derived from this entity identifier, so
            // Add must come before the With... calls.
            this.CurrentEntityId = this.CurrentEntityType.GetEntityIdentifier();
            return this;
        }

        /// <summary>
        /// Withes the validation rule.
        /// </summary>
        /// <returns></returns>
        public EntityRules WithValidationRule()
        {
            this.AddValidationRule(RuleSetMetadataHelper.GetValidationRuleCode(this.CurrentEntityId), RuleSetMetadataHelper.GetValidationRuleName(this.CurrentEntityId));
            return this;
        }

        /// <summary>
        /// Withes the validation rule.
        /// </summary>
        /// <param name="ruleName">Name of the rule.</param>
        /// <returns></returns>
        public EntityRules WithValidationRule(string ruleName)
        {
            this.AddValidationRule(RuleSetMetadataHelper.GetValidationRuleCode(this.CurrentEntityId), ruleName);
            return this;
        }

        /// <summary>
        /// Withes the preprocessor rule.
        /// </summary>
        /// <returns></returns>
        public EntityRules WithPreprocessorRule()
        {
            AddPreProcessorRule(RuleSetMetadataHelper.GetPreProcessorRuleCode(this.CurrentEntityId), RuleSetMetadataHelper.GetPreProcessorRuleName(this.CurrentEntityId));
            return this;
        }

        /// <summary>
        /// Withes the preprocessor rule.
        /// </summary>
        /// <param name="ruleName">Name of the rule.</param>
        /// <returns></returns>
        public EntityRules WithPreprocessorRule(string ruleName)
        {
            AddPreProcessorRule(RuleSetMetadataHelper.GetPreProcessorRuleCode(this.CurrentEntityId), ruleName);
            return this;
        }

        /// <summary>
        /// Adds the validation rule.
        /// </summary>
        /// <param name="rulesetCode">The ruleset code.</param>
        /// <param name="ruleName">Name of the rule.</param>
        private void AddValidationRule(string rulesetCode, string ruleName)
        {
            // Only the first validation rule per entity is registered; later calls, even with
            // another name, are ignored.
            if (!this.ValidationRules.ContainsKey(this.CurrentEntityId))
            {
                this.ValidationRules.Add(this.CurrentEntityId, rulesetCode);
                // Registers through the shared static mapper, which throws if the derived code has
                // already been registered.
                RuleConfiguration.RuleActivityMappings.Add(rulesetCode).WithName(ruleName).WithCategory("Entity Validation Rules").WithDescription("Before saving the entity this rule will be automatically executed. If the output is true then saving process proceeds else execption is thrown.").WithScreenType(ScreenType.ResultOnly).WithEntityActivity(this.CurrentEntityType);
            }
        }

        /// <summary>
        /// Adds the pre process rule.
        /// </summary>
        /// <param name="rulesetCode">The ruleset code.</param>
        /// <param name="ruleName">Name of the rule.</param>
        private void AddPreProcessorRule(string rulesetCode, string ruleName)
        {
            // Only the first pre-processor rule per entity is registered; later calls are ignored.
            if (!this.PreprocessorRules.ContainsKey(this.CurrentEntityId))
            {
                this.PreprocessorRules.Add(this.CurrentEntityId, rulesetCode);
                RuleConfiguration.RuleActivityMappings.Add(rulesetCode).WithName(ruleName).WithCategory("Entity Pre-processor Rules").WithDescription("Before saving the entity this rule will be automatically executed. This gives a changes to override the property values or calcuate computed columns, etc.").WithScreenType(ScreenType.ResultOnly).WithEntityActivity(this.CurrentEntityType);
            }
        }
    }
}
