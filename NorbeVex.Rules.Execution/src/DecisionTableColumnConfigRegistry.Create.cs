/*
 * Turns a column configuration into the matching decision table column by testing the
 * configuration's kind in a fixed order and filling the new column from it. Groupings recurse over
 * their child configurations with the same tenant sandbox, so a nested configuration yields a
 * nested column tree. Any configuration that is neither a grouping nor an action is taken as a
 * condition configuration.
 */
namespace NorbeVex.Rules.Execution
{
	using Core;

	public partial class DecisionTableColumnConfigRegistry
	{
	    /// <summary>
	    /// Builds the column that a column configuration describes: groupings with their own
	    /// columns, formula, flexi and plain action columns, and condition columns.
	    /// </summary>
	    private static ColumnBase CreateColumn(DTColumnConfigBase dtColumnConfig, RuleSandbox tenantSandbox)
	    {
	        // Dynamic groupings get the base properties and then their own dynamic properties
	        // before their children are built.
	        var dynamicConfig = dtColumnConfig as DynamicColumnGroupingConfig;
	        if (dynamicConfig != null)
	        {
	            var dynamicGrouping = new DynamicColumnGrouping();
	            PopulateColumnBaseProperties(dynamicGrouping, dynamicConfig);
	            PopulateDynamicColumnGroupingProperties(dynamicConfig, dynamicGrouping);
	            foreach (DTColumnConfigBase childConfig in dynamicConfig.ColumnConfigs)
	            {
	                // Children must produce single columns; a child that builds a grouping fails
	                // this cast with InvalidCastException.
	                dynamicGrouping.Columns.Add((SingleColumnBase)CreateColumn(childConfig, tenantSandbox));
	            }
	            return dynamicGrouping;
	        }

	        var groupingConfig = dtColumnConfig as ColumnGroupingConfig;
	        if (groupingConfig != null)
	        {
	            var grouping = new ColumnGrouping();
	            PopulateColumnBaseProperties(grouping, groupingConfig);
	            foreach (DTColumnConfigBase childConfig in groupingConfig.ColumnConfigs)
	            {
	                grouping.Columns.Add((SingleColumnBase)CreateColumn(childConfig, tenantSandbox));
	            }
	            return grouping;
	        }

	        var actionConfig = dtColumnConfig as ActionColumnConfig;
	        if (actionConfig != null)
	        {
	            ActionColumn actionColumn;
	            // Formula configurations copy their formula onto the column; an action
	            // configuration that is neither formula nor flexi gets a plain ActionColumn.
	            if (actionConfig is FormulaActionColumnConfig)
	            {
	                actionColumn = new FormulaActionColumn { Formula = ((FormulaActionColumnConfig)actionConfig).Formula };
	            }
	            else if (actionConfig is FlexiActionColumnConfig)
	            {
	                actionColumn = new FlexiActionColumn();
	            }
	            else
	            {
	                actionColumn = new ActionColumn();
	            }
	            PopulateSingleColumnBaseProperties(actionColumn, actionConfig, tenantSandbox);
	            PopulateActionColumnProperties(actionColumn, actionConfig);
	            return actionColumn;
	        }

	        // Any configuration not matched above must be a condition configuration, or this cast
	        // throws InvalidCastException.
	        var conditionConfig = (ConditionColumnConfig)dtColumnConfig;
	        var conditionColumn = new ConditionColumn();
	        PopulateSingleColumnBaseProperties(conditionColumn, conditionConfig, tenantSandbox);
	        PopulateConditionColumnProperties(conditionColumn, conditionConfig);
	        return conditionColumn;
	    }
	}
}
