/*
 * Gives rule activities a two-phase life: loading, where the public RegisterSupportedFacts stores
 * the LoadingContext and its Sandbox and then calls the protected override with the sandbox's
 * variable registry, and execution, where the public PopulateFacts stores the ExecutionContext and
 * calls the override with its working memory. Derived activities use the protected helpers inside
 * those overrides. They can register or fill variables from the properties of a model type by
 * reflection, or copy values parsed from XML. They can also register tenant-specific extended
 * fields from the data management service. RegisterExtendedFields records each field in
 * ExtendedFieldIds, so it must run on the same instance before PopulateFactsForExtendedFields can
 * write values for that entity. Both helpers read Sandbox.TenantId, so one of the public entry
 * points must have set Sandbox first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using System.Reflection;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.ServiceContracts;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Implements the base class for all rule set code activities.
    /// </summary>
    public abstract class ActivityBase : IRuleActivity
    {
        /// <summary>
        /// Creates the instance. Should return different instances per method call (otherwise it will block).
        /// </summary>
        /// <returns></returns>
        public abstract IRuleActivity CreateInstance();

        /// <summary>
        /// Gets or sets the name. Defaults to ActivityBase.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the rule set code.
        /// </summary>
        /// <value>
        /// The rule set code.
        /// </value>
        public virtual string RuleSetCode { get; set; }

        /// <summary>
        /// Gets or sets the loading context.
        /// </summary>
        /// <value>
        /// The loading context.
        /// </value>
        protected LoadingContext LoadingContext { get; set; }

        /// <summary>
        /// Gets or sets the execution context.
        /// </summary>
        /// <value>
        /// The execution context.
        /// </value>
        protected ExecutionContext ExecutionContext { get; set; }

        /// <summary>
        /// Gets or sets the sandbox.
        /// </summary>
        /// <value>
        /// The sandbox.
        /// </value>
        internal RuleSandbox Sandbox { get; set; }

        /// <summary>
        /// Extended Field Ids
        /// </summary>
        protected Dictionary<string, List<EntityFieldMetaData>> ExtendedFieldIds = new Dictionary<string, List<EntityFieldMetaData>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityBase"/> class. 
        /// </summary>
        public ActivityBase()
        {
            // Derived constructors run after this one, so a subclass can replace this default name
            // in its own constructor.
            this.Name = "ActivityBase";
        }

        /// <summary>
        /// Populates the facts.
        /// </summary>
        /// <param name="context">The context.</param>
        public void PopulateFacts(ExecutionContext context)
        {
            // The context is stored before the override runs because
            // PopulateFactsForExtendedFields writes into ExecutionContext.WorkingMemory and reads
            // Sandbox.
            this.ExecutionContext = context;
            this.Sandbox = context.Sandbox;
            PopulateFacts(this.ExecutionContext.WorkingMemory);
        }

        /// <summary>
        /// Registers the supported facts.
        /// </summary>
        /// <param name="context">The context.</param>
        public void RegisterSupportedFacts(LoadingContext context)
        {
            // Resetting ExtendedFieldIds on each load means Reload starts from an empty map
            // instead of appending the same field metadata a second time.
            this.LoadingContext = context;
            this.Sandbox = context.Sandbox;
            this.ExtendedFieldIds = new Dictionary<string, List<EntityFieldMetaData>>();
            RegisterSupportedFacts(this.Sandbox.Variables);
        }

        /// <summary>
        /// Registers the facts.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        public void RegisterFacts(IVariableRegistry variableRegistry)
        {
            // Unlike the LoadingContext overload, this keeps whatever LoadingContext and Sandbox
            // an earlier call stored, and the override sees those values.
            this.ExtendedFieldIds = new Dictionary<string, List<EntityFieldMetaData>>();
            RegisterSupportedFacts(variableRegistry);
        }

        /// <summary>
        /// Reloads this instance.
        /// </summary>
        public void Reload()
        {
            // Replays the loading phase with the stored context, which clears ExtendedFieldIds and
            // registers everything again.
            RegisterSupportedFacts(this.LoadingContext);
        }

        /// <summary>
        /// Registers the supported facts.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        protected virtual void RegisterSupportedFacts(IVariableRegistry variableRegistry)
        {
        }

        /// <summary>
        /// Populates the facts.
        /// </summary>
        /// <param name="vars">The vars.</param>
        protected virtual void PopulateFacts(IWorkingMemory vars)
        {
        }

        /// <summary>
        /// Populates the vars from model.
        /// </summary>
        /// <param name="vars">The vars.</param>
        /// <param name="model">The model.</param>
        protected void PopulateVarsFromModel(IWorkingMemory vars, object model)
        {
            // A null model adds nothing; this also ends the recursion when an expandable property
            // holds null.
            if (model == null)
            {
                return;
            }

            // DeclaredOnly skips inherited properties, so only properties declared on the model's
            // runtime type become variables.
            PropertyInfo[] properties = model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (properties != null)
            {
                foreach (var propertyInfo in properties)
                {
                    // If the property is an expandable entity
                    if (!propertyInfo.PropertyType.IsFrameWorkType() && Attribute.IsDefined(propertyInfo, typeof(ExpandAttribute)))
                    {
                        // Recursion flattens nested objects into the same working memory by
                        // property name. A nested property that shares a name with one written
                        // earlier overwrites it.
                        PopulateVarsFromModel(vars, propertyInfo.GetValue(model, null));
                    }
                    else if (!Attribute.IsDefined(propertyInfo, typeof(IgnoreAttribute)) && propertyInfo.MemberType == MemberTypes.Property && !propertyInfo.PropertyType.IsArray && propertyInfo.PropertyType.IsPublic)
                    {
                        // Only value types (Nullable<T> included), enums and types whose name
                        // contains "String" are copied. Other reference types are skipped without
                        // error.
                        if (propertyInfo.PropertyType.IsValueType || propertyInfo.PropertyType.IsEnum || propertyInfo.PropertyType.Name.Contains("String")){
                            object val = propertyInfo.GetValue(model, null);
                            // String null to be replaced by empty String
                            if (val == null && propertyInfo.PropertyType.Name.Equals("String", StringComparison.OrdinalIgnoreCase))
                            {
                                // A null string is stored as an empty string so rules compare
                                // against "" instead of null. Other null values, such as an empty
                                // Nullable<int>, stay null.
                                val = string.Empty;
                            }
                            // The indexer replaces any existing value, unlike PopulateVarsFromXml,
                            // which keeps existing keys.
                            vars[propertyInfo.Name] = val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates the vars from XML.
        /// </summary>
        /// <param name="vars">The vars.</param>
        /// <param name="xml">The XML.</param>
        protected void PopulateVarsFromXml(IWorkingMemory vars, string xml)
        {
            // A null or empty result from XmlHelper adds nothing.
            Dictionary<string, object> values = XmlHelper.GetVariableAndValuesFromXml(xml);
            if (values != null && values.Count > 0)
            {
                foreach (var kv in values)
                {
                    // Keys already in working memory win. For example, if the model set Amount to
                    // 5 and the XML also carries Amount, the value stays 5.
                    if (!vars.ContainsKey(kv.Key))
                    {
                        vars[kv.Key] = kv.Value;
                    }
                }
            }
        }   

        /// <summary>
        /// Registers the variables from type.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        /// <param name="type">The type.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        [Obsolete("Use the one available in variableRegistery")]
        protected void RegisterVariablesFromType(IVariableRegistry variableRegistry, Type type, string ruleSetCode)
        {
            // Walks the declared type instead of an instance, so nested expandable properties are
            // followed by their declared property type, not by any runtime value.
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (properties != null)
            {
                foreach (var propertyInfo in properties)
                {
                    // If the property is an expandable entity
                    if (!propertyInfo.PropertyType.IsFrameWorkType() && Attribute.IsDefined(propertyInfo, typeof(ExpandAttribute)))
                    {
                        RegisterVariablesFromType(variableRegistry, propertyInfo.PropertyType, ruleSetCode);
                    }
                    else if (!Attribute.IsDefined(propertyInfo, typeof(IgnoreAttribute)))
                    {
                        // Enums fail this test on purpose and are handled by the lookup branch
                        // below.
                        if (propertyInfo.MemberType == MemberTypes.Property && !propertyInfo.PropertyType.IsArray && !propertyInfo.PropertyType.IsEnum && propertyInfo.PropertyType.IsPublic)
                        {
                            string propType = propertyInfo.PropertyType.Name;
                            // This handles Nullable types
                            if (propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                            {
                                // Unwraps Nullable<T>, so a Nullable<int> property is matched as
                                // "Int32" and registered as an int.
                                propType = Nullable.GetUnderlyingType(propertyInfo.PropertyType).Name;
                            }
                            // Type names not listed, for example "Guid", register no variable.
                            switch (propType)
                            {
                                case "String":
                                case "Char":
                                    variableRegistry.RegisterString(propertyInfo.Name, ruleSetCode, this, false);
                                    break;
                                case "Int":
                                case "Int16":
                                case "Int32":
                                case "Int64":
                                    variableRegistry.RegisterInt(propertyInfo.Name, ruleSetCode, this, false);
                                    break;
                                case "Decimal":
                                case "Float":
                                case "Single":
                                case "Double":
                                    variableRegistry.RegisterDouble(propertyInfo.Name, ruleSetCode, this, false);
                                    break;
                                case "Bool":
                                case "Boolean":
                                    variableRegistry.RegisterBool(propertyInfo.Name, ruleSetCode, this, false);
                                    break;
                                case "DateTime":
                                case "TimeSpan":
                                    // DateTime and TimeSpan properties are both registered as date
                                    // variables.
                                    variableRegistry.RegisterDate(propertyInfo.Name, ruleSetCode, this, false);
                                    break;
                            }
                        }
                        else if (propertyInfo.PropertyType.IsEnum)
                        {
                            // For an enum member with a unique value, value.ToString() already
                            // returns the member name, so each item's key and text are both that
                            // name, as in Red/Red.
                            LookupList lookup = new LookupList();
                            foreach (var value in propertyInfo.PropertyType.GetEnumValues())
                            {
                                lookup.Add(value.ToString(), propertyInfo.PropertyType.GetEnumName(value));
                            }
                            variableRegistry.RegisterLookup(propertyInfo.Name, lookup, ruleSetCode, this, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Registers the extended fields.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        protected void RegisterExtendedFields(IVariableRegistry variableRegistry, string entityIdentifier, string ruleSetCode)
        {
            // The service is resolved from ServiceLocator on every call. The fields are fetched
            // for this entity and the sandbox tenant, so Sandbox must already be set.
            IDataManagementService dataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            var efms = dataManagementService.GetExtendedFields(entityIdentifier, this.Sandbox.TenantId);

            if (efms != null)
            {
                // One list is kept per entity identifier and is cleared only when a public
                // registration entry point replaces the dictionary.
                if (!ExtendedFieldIds.ContainsKey(entityIdentifier))
                {
                    ExtendedFieldIds.Add(entityIdentifier, new List<EntityFieldMetaData>());
                }

                foreach (var efm in efms)
                {
                    // Each field is recorded before the type switch, so a field whose TypeID
                    // matches no case is still populated later even though no variable is
                    // registered for it.
                    ExtendedFieldIds[entityIdentifier].Add(efm.Value);
                    // The registered variable name is the field's EntityFieldIdentifier, which is
                    // also the key PopulateFactsForExtendedFields writes under.
                    switch (efm.Value.TypeID)
                    {
                        case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                            variableRegistry.RegisterInt(efm.Value.EntityFieldIdentifier, ruleSetCode, this, false);
                            break;
                        case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                            variableRegistry.RegisterDouble(efm.Value.EntityFieldIdentifier, ruleSetCode, this, false);
                            break;
                        case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                            variableRegistry.RegisterBool(efm.Value.EntityFieldIdentifier, ruleSetCode, this, false);
                            break;
                        case "904da674-2436-43c3-be5e-422b46d73c84":
                            variableRegistry.RegisterDate(efm.Value.EntityFieldIdentifier, ruleSetCode, this, false);
                            break;
                        case "0886b5c3-ac29-495b-891f-a3518080f119":
                            variableRegistry.RegisterString(efm.Value.EntityFieldIdentifier, ruleSetCode, this, false);
                            break;
                        case "0419e788-0182-4f85-a91c-5b13fc71de85":
                            // A lookup field without a pickup list id is still recorded, but no
                            // variable is registered for it.
                            if (!string.IsNullOrEmpty(efm.Value.PickupListId))
                            {
                                LookupList lookup = new LookupList();
                                try
                                {
                                    // Any exception while loading pickup values is swallowed. The
                                    // variable is then registered with whatever items were added
                                    // before the failure, possibly none.
                                    IPickupListService pickupListService = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
                                    var lookupValues = pickupListService.GetPickupListValues(efm.Value.PickupListId, this.Sandbox.TenantId);
                                    foreach (var lookupValue in lookupValues)
                                    {
                                        lookup.Add(lookupValue.ItemId, lookupValue.ItemName);
                                    }
                                }
                                catch { }
                                variableRegistry.RegisterLookup(efm.Value.EntityFieldIdentifier, lookup, ruleSetCode, this, false);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Populates the facts for extended fields.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected void PopulateFactsForExtendedFields(BaseEntity entity)
        {
            // Nothing is written for a null entity or for one whose identifier was never passed to
            // RegisterExtendedFields on this instance.
            if (entity == null || !this.ExtendedFieldIds.ContainsKey(entity.EntityIdentifier))
            {
                return;
            }
            foreach (var efm in this.ExtendedFieldIds[entity.EntityIdentifier])
            {
                // The value is read only when the extended row, its value map and this field's key
                // all exist.
                if (entity.ExtendedRow != null && entity.ExtendedRow.ExtendedEntityColumnValues != null && entity.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(efm.EntityFieldIdentifier))
                {
                    this.ExecutionContext.WorkingMemory[efm.EntityFieldIdentifier] = GetFieldValue(efm.TypeID, entity.ExtendedRow.ExtendedEntityColumnValues[efm.EntityFieldIdentifier].Value, efm.PickupListId, this.Sandbox.TenantId);
                }
                else
                {
                    // A missing column is run through GetFieldValue with an empty string, which
                    // returns string.Empty, so every recorded field still gets an entry in working
                    // memory.
                    this.ExecutionContext.WorkingMemory[efm.EntityFieldIdentifier] = GetFieldValue(efm.TypeID, string.Empty, efm.PickupListId, this.Sandbox.TenantId);
                }
            }
        }

        /// <summary>
        /// Gets the field value.
        /// </summary>
        /// <param name="typeid">The type id.</param>
        /// <param name="value">The value.</param>
        /// <param name="pickupListId">The pickup list id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        private static object GetFieldValue(string typeid, string value, string pickupListId, string tenantId)
        {
            // An empty value returns string.Empty whatever the type, so an int field with no
            // stored value holds "" rather than 0.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            switch (typeid)
            {
                // This is the type ID that RegisterExtendedFields registers as an int. For
                // example, "12" becomes 12, while "abc" or an out-of-range value becomes 0.
                // Parsing uses the current culture.
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    int iOut;
                    if (!int.TryParse(value, out iOut))
                    {
                        iOut = 0;
                    }
                    return iOut;
                // This is the ID registered as a double, but the value is returned as a decimal.
                // Unparsable text gives 0.0M, and separators follow the current culture.
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    decimal dOut;
                    if (!decimal.TryParse(value, out dOut))
                    {
                        dOut = 0.0M;
                    }
                    return dOut;
                // Only text that bool.TryParse accepts, such as "true" or "False", parses;
                // anything else gives false.
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    bool bOut;
                    if (!bool.TryParse(value, out bOut))
                    {
                        bOut = false;
                    }
                    return bOut;
                // Unlike the numeric cases, an unparsable date returns an empty string instead of
                // a default DateTime.
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    DateTime dtOut;
                    if (!DateTime.TryParse(value, out dtOut))
                    {
                        return string.Empty;
                    }
                    return dtOut;
                // The stored value is looked up in the field's pickup list for the tenant. If a
                // match is found, its ItemId is returned.
                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    if (!string.IsNullOrEmpty(pickupListId) && !string.IsNullOrEmpty(value))
                    {
                        IPickupListService pickupListService = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
                        PickupListValue lookupValue = pickupListService.GetPickupListValue(value, pickupListId, tenantId);
                        if (lookupValue != null)
                        {
                            return lookupValue.ItemId;
                        }
                    }
                    // Reached when there is no pickup list id or no matching entry, and ends at
                    // the empty-string return below.
                    break;
                default:
                    // Any other type ID, including the one registered as a string, returns the raw
                    // stored text unchanged.
                    return value;
            }
            // Only the lookup case reaches this line, when it could not resolve a value.
            return string.Empty;
        }
    }
}
