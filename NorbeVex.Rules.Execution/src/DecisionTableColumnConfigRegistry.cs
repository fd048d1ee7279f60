using System.Xml;

namespace NorbeVex.Rules.Execution {
	using System;
	using System.Linq;
	using Core;
	using Utils;
	using NorbeVex.ServiceContracts.DataManagement;
	using Library;
	using Model.DataManagement;

	/// <summary>
	/// Decision Table column configuration registry.
	/// </summary>
	public partial class DecisionTableColumnConfigRegistry : 
        Utils.RegistryBase<Utils.StringIdentifier, DTColumnConfigBase>, IDecisionTableColumnConfigRegistry
    {
        #region Registry Operations

	    /// <summary>
	    /// Adds a collection of DecisionTableColumnConfigs to the registry.
	    /// </summary>
	    public void Add(DTColumnConfigList configs)
	    {
	        // Extended configs are expanded into per-field columns and are never stored under
	        // their own column code.
	        foreach(DTColumnConfigBase config in configs)
	        {
	            if(config is ExtendedColumnConfig)
	            {
	                // Extended column config will contain conditions and actions for the extended fields.
	                RegisterExendedColumns(config as ExtendedColumnConfig);
	                // Skipping the plain Add keeps the extended config itself out of the registry,
	                // so CreateColumn cannot be asked to build it.
	                continue;
	            }

	            Add(config.ColumnCode, config);
	        }
	    }

        /// <summary>
        /// Registers the config column for all the extended fields of the entity
        /// </summary>
        /// <param name="config">Extended Configuration Column</param>
        private void RegisterExendedColumns(ExtendedColumnConfig config)
        {
            // Extended columns are tenant-specific, so nothing is registered without a sandbox,
            // tenant id and entity identifier; the config is silently ignored in that case.
            if (Sandbox == null || config == null || string.IsNullOrEmpty(config.EntityIdentifier) ||
                string.IsNullOrEmpty(Sandbox.TenantId))
                return;

            // Any failure while reading extended fields is logged and swallowed, so one tenant's
            // bad metadata does not stop the rest of the configs in the list from registering.
            try
            {
                var datams = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

                // get the extended fields of the entity
                var extFieldList = datams.GetExtendedFields(config.EntityIdentifier, Sandbox.TenantId);

                // An entity with no extended fields adds no columns.
                if (extFieldList == null || extFieldList.Count <= 0)
                    return;

                // A single document acts only as the element factory; the created elements are
                // never appended to it.
                var doc = new XmlDocument();
                // Each field yields two entries, "ConditionExtn_" plus its identifier and
                // "ActionExtn_" plus its identifier, so the same identifier cannot clash between
                // condition and action columns.
                foreach (var field in extFieldList)
                {
                    // add condition, action column for each extended field.

                    AddExtnConditionColumn(doc, config, field.Value);

                    AddExtnActionColumn(doc, config, field.Value);
                }
                
            }
            catch (Exception ex)
            {
                if (Log != null)
                    Log.Exception(ex);
            }
            
        }

        /// <summary>
        /// Creates the action column configuration for the extended field and registers them.
        /// This action has the default condition field and uses the value of the condition field 
        /// on assignment.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="config"></param>
        /// <param name="field"></param>
        private void AddExtnActionColumn(XmlDocument doc, ExtendedColumnConfig config, EntityFieldMetaData field)
        {
   			var actionColumnconfig = doc.CreateElement("ActionColumn");

			// Column code and registry key must match, since ToList rebuilds columns by looking up
			// config.ColumnCode.
			actionColumnconfig.SetAttribute("ColumnCode", "ActionExtn_" + field.EntityFieldIdentifier);
			actionColumnconfig.SetAttribute("ColumnCategoryCode", config.ColumnCategoryCode);
			actionColumnconfig.SetAttribute("DisplayName", field.Name);
			actionColumnconfig.SetAttribute("Description", "Action Column Extended Field for the entity " + config.EntityIdentifier);
            // The variable name is the field identifier, so GetVariableForColumn resolves it from
            // the sandbox's variables under that identifier.
            actionColumnconfig.SetAttribute("VariableName", field.EntityFieldIdentifier);
            // An unrecognised type id gives an empty cell type name.
            actionColumnconfig.SetAttribute("DefaultCellTypeName", GetExtnFieldCellTypeName(field.TypeID));
            actionColumnconfig.SetAttribute("ValueDumpModeAction", "LetRuleValueAssignActionString");
            
			actionColumnconfig.SetAttribute("ActionMode", "LetRuleValueAssignActionString");
			actionColumnconfig.SetAttribute("DisplayVariable", field.Name);

            var actionColumn = new ActionColumnConfig(new Utils.XmlData(actionColumnconfig));

            // Registering the same field twice goes through RegistryBase.Add, whose handling of a
            // duplicate key decides what happens.
            this.Add("ActionExtn_" + field.EntityFieldIdentifier, actionColumn);

        }

        /// <summary>
        /// Creates the condition column configuration for the extended fields and registers them
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="config"></param>
        /// <param name="field"></param>
        private void AddExtnConditionColumn(XmlDocument doc, ExtendedColumnConfig config, EntityFieldMetaData field)
        {
            var conditionColumnConfig = doc.CreateElement("ConditionColumn");

			conditionColumnConfig.SetAttribute("ColumnCode", "ConditionExtn_" + field.EntityFieldIdentifier);
			conditionColumnConfig.SetAttribute("ColumnCategoryCode", config.ColumnCategoryCode);
			conditionColumnConfig.SetAttribute("DisplayName", field.Name);
			conditionColumnConfig.SetAttribute("Description", "Condition Column Extended Field for the entity " + config.EntityIdentifier);
			conditionColumnConfig.SetAttribute("VariableName", field.EntityFieldIdentifier);
            conditionColumnConfig.SetAttribute("DefaultCellTypeName", GetExtnFieldCellTypeName(field.TypeID));
			// The condition text is the field identifier followed by the "@va" token, e.g. field
			// "Amount" gives "Amount @va".
			conditionColumnConfig.SetAttribute("Condition", field.EntityFieldIdentifier + " @va");
            conditionColumnConfig.SetAttribute("IsRequired", "true");
            conditionColumnConfig.SetAttribute("ShowOperator", "true");
			conditionColumnConfig.SetAttribute("DisplayVariable", field.Name);

            var conditionColumn = new ConditionColumnConfig(new Utils.XmlData(conditionColumnConfig));

            this.Add("ConditionExtn_" + field.EntityFieldIdentifier, conditionColumn);
        }

        /// <summary>
        /// Returns the cell type for the type id.
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        private string GetExtnFieldCellTypeName(string typeID)
        {
            // Type ids are compared as exact strings, so case or brace differences fall through to
            // the empty result.
            switch (typeID)
            { 
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    return "IntValue";

                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    return "DecimalValue";

                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    return "BoolValue";

                case "904da674-2436-43c3-be5e-422b46d73c84":
                    return "DateValue";

                case "0886b5c3-ac29-495b-891f-a3518080f119":
                    return "StringValue";

                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    return "LookupValue";

            }

            // Empty means no default cell type for the column.
            return string.Empty;
            
        }

        /// <summary>
        /// return the list of decision table columns.
        /// </summary>
        /// <returns></returns>
        public DecisionTableColumnList ToList(ScreenContext context, RuleSandbox tenantSandbox)
	    {  	
            var list = new DecisionTableColumnList();
	        // Columns come out in the registry's order; a code that fails to build adds a null
	        // entry because CreateColumn returns null.
	        foreach(var config in GetAllValues())
	        {
	            list.Add(CreateColumn(config.ColumnCode, tenantSandbox));
	        }
	        return list;
	    }

        /// <summary>
        /// Gets the variable for a column
        /// </summary>
        /// <param name="columnCode"></param>
        /// <param name="tenantSandbox"></param>
        /// <returns></returns>
        public IRuleVariable GetVariableForColumn(string columnCode, RuleSandbox tenantSandbox)
        {
            // Only single columns carry a variable name; other config kinds, and codes that give
            // no config, return null.
            var config = this[columnCode] as SingleColumnConfigBase;

            // Populating the column and variable for column
            if (config != null)
            {
                string variableName = config.VariableName;

                // A blank variable name means the column is bound to no variable.
                if (variableName.IsValid())
                {
                    return tenantSandbox.Variables[variableName];
                }
            }

            return null;
        }

        #endregion

        #region Create Column Instance
	    /// <summary>
	    /// Creates the column with the code specified.
	    /// </summary>
	    /// <param name="columnCode">The code of Decision table column</param>
	    /// <param name="tenantSandbox">Rule sandbox to get variables</param>
	    /// <returns>The constructed decsion table column.</returns>
	    public ColumnBase CreateColumn(string columnCode, RuleSandbox tenantSandbox)
	    {
            // Every failure, including a missing code or a failing Initialise, is reported as an
            // unknown column code and gives null.
            try
            {
                DTColumnConfigBase dtColumnConfig = this[columnCode];

                ColumnBase column = CreateColumn(dtColumnConfig, tenantSandbox);

                // Initialise runs after all properties have been copied from the config.
                column.Initialise();

                return column;
            }
            catch
            {
                if (Log != null)
                    Log.Exception("Unknown Decision table column code '{0}' requested!", columnCode);
                
                return null;
            }
	    }
	    #endregion

        #region Column Population Code
        /// <summary>
        /// Populates the dynamic column grouping properties.
        /// </summary>
        /// <param name="dtColumnConfig">The column config.</param>
        /// <param name="dynamicColumnGrouping">The dynamic column grouping.</param>
        private static void PopulateDynamicColumnGroupingProperties(DynamicColumnGroupingConfig dtColumnConfig, DynamicColumnGrouping dynamicColumnGrouping)
        {
            dynamicColumnGrouping.VariableNameToUseForGenerating = dtColumnConfig.VariableNameToUseForGenerating;
            dynamicColumnGrouping.ColumnsToUpdateWhileGenerating = dtColumnConfig.ColumnsToUpdateWhileGenerating;
        }

	    
	    /// <summary>
	    /// Populates the decision table Condition Column properties
	    /// </summary>
	    /// <param name="conditiontCol">The condition column.</param>
	    /// <param name="dtColumnConfig">The column config.</param>
	    private static void PopulateConditionColumnProperties(ConditionColumn conditiontCol, ConditionColumnConfig dtColumnConfig)
	    {
			conditiontCol.Condition = dtColumnConfig.Condition;
            conditiontCol.ConditionParameter = dtColumnConfig.ConditionParameter;
            conditiontCol.ValueDumpModeCondition = dtColumnConfig.ValueDumpModeCondition;

			conditiontCol.Condition2 = dtColumnConfig.Condition2;
			conditiontCol.Condition2Parameter = dtColumnConfig.Condition2Parameter;
            conditiontCol.ValueDumpModeCondition2 = dtColumnConfig.ValueDumpModeCondition2;
	    }

        /// <summary>
        /// Populates the decision table Action Column properties
        /// </summary>
        /// <param name="actionCol">The action column.</param>
        /// <param name="dtColumnConfig">The column config.</param>
        private static void PopulateActionColumnProperties(ActionColumn actionCol, ActionColumnConfig dtColumnConfig)
        {
			actionCol.Action = dtColumnConfig.Action;
            actionCol.ActionParameter = dtColumnConfig.ActionParameter;
            actionCol.ValueDumpModeAction = dtColumnConfig.ValueDumpModeAction;

			actionCol.ActionMode = dtColumnConfig.ActionMode;
            actionCol.ValueDumpActionMode = dtColumnConfig.ValueDumpActionMode;
        }

	    /// <summary>
	    /// Populates the decision table Single column base properties
	    /// </summary>
	    /// <param name="colBase">The column.</param>
	    /// <param name="dtColumnConfig">The column config.</param>
	    private static void PopulateSingleColumnBaseProperties(SingleColumnBase colBase, SingleColumnConfigBase dtColumnConfig, RuleSandbox tenantSandbox)
	    {
	        PopulateColumnBaseProperties(colBase, dtColumnConfig);

            colBase.ColumnWidth = dtColumnConfig.ColumnWidth;
            colBase.IsVisible = dtColumnConfig.IsVisible;
            colBase.IsReadOnly = dtColumnConfig.IsReadOnly;
            colBase.IsRequired = dtColumnConfig.IsRequired;
            // ColumnWidth is already set three lines above.
            colBase.ColumnWidth = dtColumnConfig.ColumnWidth;
            colBase.VariableName = dtColumnConfig.VariableName;
            colBase.DefaultCellTypeName = dtColumnConfig.DefaultCellTypeName;

            colBase.DefaultRowValue = dtColumnConfig.DefaultRowValue;
            colBase.ShowOperator = dtColumnConfig.ShowOperator;

            // Every column starts with EqualTo whatever the config holds.
            colBase.Operator = RelationalOperator.EqualTo; // By default the operator is EqualTo
	    }

	    /// <summary>
	    /// Populates the decision table column base properties
	    /// </summary>
	    /// <param name="colBase">The column.</param>
	    /// <param name="dtColumnConfig">The column config.</param>
	    private static void PopulateColumnBaseProperties(ColumnBase colBase, DTColumnConfigBase dtColumnConfig)
	    {
			colBase.DisplayName = dtColumnConfig.DisplayName;
			colBase.Description = dtColumnConfig.Description;
			colBase.ColumnCode = dtColumnConfig.ColumnCode;
            colBase.ColumnCategoryCode = dtColumnConfig.ColumnCategoryCode;
	    }
	    #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the tenant sandbox.
        /// </summary>
        /// <value>The tenant sandbox.</value>
        public RuleSandbox Sandbox { get; set; }
        #endregion
	}
}
