/*
 * Fills working memory before a rule set runs, using the input XML, the input objects and the
 * extended fields of those objects, and registers the variables the rule set can read.
 * PopulateFacts reads the _wfinputxml string and the _wfinputobjects array from working memory and
 * maps each object into variables. It then loads each BaseEntity's extended columns as typed
 * values through GetExtendedFields and GetFieldValue. RegisterSupportedFacts and PopulateFacts
 * both handle Output, plus ValidationResult and ValidationErrorMessage for codes containing
 * "_ValidationRule", so the names that are registered are also the names that are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model.DataManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.Configuration;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Rules.Core;


namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Represents the XML input activity.
    /// </summary>
    public class XmlInputActivity : ActivityBase
    {
        /// <summary>
        /// Gets or sets the input XML.
        /// </summary>
        /// <value>The input XML.</value>
        public string InputXml { get; private set; }

        /// <summary>
        /// Gets or sets the rule set code.
        /// </summary>
        /// <value>The rule set code.</value>
        public string RuleSetCode { get; set; }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <returns></returns>
        public override IRuleActivity CreateInstance()
        {
            // The copy carries only InputXml and RuleSetCode; no other state of this instance is
            // passed on.
            return new XmlInputActivity(this.InputXml, this.RuleSetCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlInputActivity"/> class.
        /// </summary>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        public XmlInputActivity(string inputXml, string ruleSetCode)
        {
            this.Name = this.GetType().Name;
            this.InputXml = inputXml;
            this.RuleSetCode = ruleSetCode;
        }

        /// <summary>
        /// Populates the facts.
        /// </summary>
        /// <param name="vars">The vars.</param>
        protected override void PopulateFacts(IWorkingMemory vars)
        {
            // The type test also fails for null, so an XML entry that is missing or not a string
            // is skipped.
            if (vars.ContainsKey("_wfinputxml") && vars["_wfinputxml"] is string)
            {
                this.PopulateVarsFromXml(vars, vars["_wfinputxml"].ToString());
            }

            // XmlInputRule stores inputObjects even when it is null, and this type test skips that
            // case.
            if (vars.ContainsKey("_wfinputobjects") && vars["_wfinputobjects"] is object[])
            {
                object[] objArray = vars["_wfinputobjects"] as object[];

                foreach (object obj in objArray)
                {
                    this.PopulateVarsFromModel(vars, obj);
                    // An input object that is not a BaseEntity, or a null element, becomes null
                    // and is ignored by the callee.
                    this.PopulateFactsForExtendedFields(obj as BaseEntity);
                }
            }

            // Validation rule sets start with a passing result and an empty message, overwriting
            // any values already present.
            if (this.RuleSetCode.Contains("_ValidationRule"))
            {
                vars["ValidationResult"] = true;
                vars["ValidationErrorMessage"] = string.Empty;
            }

            // Output is defaulted only when the key is absent, so a value set earlier, including
            // null, is kept.
            if (!vars.ContainsKey("Output"))
            {
                vars["Output"] = string.Empty;
            }
        }

        /// <summary>
        /// Registers the supported facts.
        /// </summary>
        /// <param name="variableRegistry">The variable registry.</param>
        protected override void RegisterSupportedFacts(IVariableRegistry variableRegistry)
        {
            variableRegistry.RegisterXml(this.InputXml, this.RuleSetCode, this);
            // Output is registered only if it is not already a String variable for this rule set,
            // which avoids registering it twice.
            if (!variableRegistry.HasVariable("Output", this.RuleSetCode, VariableType.String, this))
            {
                variableRegistry.RegisterString("Output", this.RuleSetCode, this);
            }

            if (this.RuleSetCode.Contains("_ValidationRule"))
            {
                variableRegistry.RegisterBool("ValidationResult", this.RuleSetCode, this);
                variableRegistry.RegisterString("ValidationErrorMessage", this.RuleSetCode, this);
            }
        }

        /// <summary>
        /// Populate the facts for extended fields.
        /// </summary>
        /// <param name="entity">Base entity for Extended row.</param>
        protected void PopulateFactsForExtendedFields(BaseEntity entity)
        {
            // Every extended field in the entity's metadata gets a variable, whether or not the
            // entity holds a value for it, and the value is written straight into the execution
            // context's working memory.
            if (entity == null)
            {
                return;
            }

            Dictionary<string, List<EntityFieldMetaData>> extendedFields = this.GetExtendedFields(entity.EntityIdentifier);
            
            if (extendedFields == null || !extendedFields.ContainsKey(entity.EntityIdentifier))
            {
                return;
            }

            foreach (EntityFieldMetaData extendedColumn in extendedFields[entity.EntityIdentifier])
            {
                if (entity.ExtendedRow != null && entity.ExtendedRow.ExtendedEntityColumnValues != null && entity.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(extendedColumn.EntityFieldIdentifier))
                {
                    this.ExecutionContext.WorkingMemory[extendedColumn.EntityFieldIdentifier] = GetFieldValue(extendedColumn.TypeID, entity.ExtendedRow.ExtendedEntityColumnValues[extendedColumn.EntityFieldIdentifier].Value, extendedColumn.PickupListId, Sandbox.TenantId);
                }
                else
                {
                    // A field the entity has no column for is set to string.Empty, because
                    // GetFieldValue returns that for empty input before the type is checked.
                    this.ExecutionContext.WorkingMemory[extendedColumn.EntityFieldIdentifier] = GetFieldValue(extendedColumn.TypeID, string.Empty, extendedColumn.PickupListId, Sandbox.TenantId);
                }
            }
        }

        /// <summary>
        /// Null or empty text always gives string.Empty, whatever the type. For the type ids
        /// matched below, the value is parsed in turn as a DateTime (unparsable gives
        /// string.Empty), an int (unparsable gives 0, e.g. "12a" becomes 0), a decimal (0.0m), a
        /// bool ("True" parses, while "yes" gives false), or a pickup-list item id. Any other type
        /// returns the raw string, so one variable's runtime type can depend on its content.
        /// </summary>
        private static object GetFieldValue(string typeid, string value, string pickupListId, string tenantId)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            switch (typeid)
            {
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    DateTime fieldValue;
                    if (!DateTime.TryParse(value, out fieldValue))
                    {
                        return string.Empty;
                    }

                    return fieldValue;
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    int fieldIntValue;
                    if (!int.TryParse(value, out fieldIntValue))
                    {
                        fieldIntValue = 0;
                    }

                    return fieldIntValue;
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    decimal fieldDecimalValue;
                    if (!decimal.TryParse(value, out fieldDecimalValue))
                    {
                        fieldDecimalValue = 0.0m;
                    }

                    return fieldDecimalValue;
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    bool fieldBoolValue;
                    if (!bool.TryParse(value, out fieldBoolValue))
                    {
                        fieldBoolValue = false;
                    }

                    return fieldBoolValue;
                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    // The value is already known to be non-empty here, so what matters is only
                    // whether a pickup list id is set; a failed lookup falls through to
                    // string.Empty.
                    if (!string.IsNullOrEmpty(pickupListId) && !string.IsNullOrEmpty(value))
                    {
                        IPickupListService pickupListService = (IPickupListService)ServiceLocator.GetServiceImplementation(typeof(IPickupListService));
                        PickupListValue pickupListItemValue = pickupListService.GetPickupListValue(value, pickupListId, tenantId);
                        if (pickupListItemValue != null)
                        {
                            return pickupListItemValue.ItemId;
                        }
                    }

                    return string.Empty;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Wraps the flat metadata dictionary from the data management service into one keyed by
        /// entityIdentifier. Example: metadata {f1, f2} for entity E1 becomes {"E1": [f1, f2]}. A
        /// null result from the service gives null.
        /// </summary>
        private Dictionary<string, List<EntityFieldMetaData>> GetExtendedFields(string entityIdentifier)
        {
            Dictionary<string, List<EntityFieldMetaData>> extendedFields = null;
            IDataManagementService dataManagementService =
                (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            Dictionary<string, EntityFieldMetaData> extendedFieldsMetaData = dataManagementService.GetExtendedFields(entityIdentifier, Sandbox.TenantId);

            if (extendedFieldsMetaData != null)
            {
                extendedFields = new Dictionary<string, List<EntityFieldMetaData>>();
                // The dictionary was just created, so this key is never present yet and the list
                // is always added.
                if (!extendedFields.ContainsKey(entityIdentifier))
                {
                    extendedFields.Add(entityIdentifier, new List<EntityFieldMetaData>());
                }

                foreach (KeyValuePair<string, EntityFieldMetaData> extendedColumn in extendedFieldsMetaData)
                {
                    extendedFields[entityIdentifier].Add(extendedColumn.Value);
                }
            }

            return extendedFields;
        }
    }
        
}
