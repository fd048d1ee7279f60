/*
 * Converts in both directions between the editor's DecisionTableRuleData, which holds column
 * details and dynamic row objects, and the engine's DecisionTable. ToDecisionTable builds the
 * columns first and then the rows, because each row reads its cell values by the codes of columns
 * already added. FromDecisionTable resets the type-level property set of DTRowData and registers
 * one property per column, named by its code and typed by its data type. It then copies each row's
 * cells, matching them to columns by position. A range condition is two conditions on the engine
 * side and one comma-separated statement in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.BusinessRules.UI.Helpers;
using System.Globalization;

namespace NorbeVex.BusinessRules.UI.Models
{
    public static class DTConvertor
    {
        public static DecisionTable ToDecisionTable(DecisionTableRuleData dtRuledata)
        {
            // Null input yields null rather than an empty table.
            if (dtRuledata == null) return null;
            DecisionTable dt = new DecisionTable();
            // Columns must exist before AddRows, which creates cells for the existing columns.
            AddColumns(dtRuledata, dt);
            AddRows(dtRuledata, dt);
            return dt;
        }
        #region Private Methods
        private static void AddRows(DecisionTableRuleData dtRuledata, DecisionTable dt)
        {
            foreach (DTRowData indRow in dtRuledata.Rows)
            {
                DecisionTableRow dtRow = new DecisionTableRow(dt);
                int i=0;
                // Cells are added in column order, so index i points at the cell just added for
                // col. Its value is read from the row property named by the column code, and any
                // value that is not an IRuleValue becomes null.
                foreach(ColumnBase col in dt.Columns)
                {
                 dtRow.AddCells(col);
                 dtRow[i++].Value = indRow.GetPropertyValue(col.ColumnCode) as IRuleValue;
                }
                dt.Rows.Add(dtRow);
            }
        }

        private static void AddColumns(DecisionTableRuleData dtRuledata, DecisionTable dt)
        {
            ColumnBase col_type;
            foreach (DTColumnDetails col in dtRuledata.Columns)
            {
                col_type = null;
                // Only the exact string "Condition" makes a condition column; any other value,
                // null included, becomes an action column.
                if (col.SelectedColumnType == "Condition")
                {
                    // let's create a condition column
                    ConditionColumn condCol = new ConditionColumn();
                    condCol.ColumnCode = col.ColumnName;
                    condCol.ColumnCategoryCode = col.GroupName;
                    condCol.Description = col.Description;
                    condCol.DisplayName = col.DisplayName;
                    condCol.DisplayIndex = col.DisplayIndex;
                    // The cell type is stored by its full type name; the DTColumnDetails
                    // constructor defaults it to StringValue.
                    condCol.DefaultCellTypeName = col.ColumnDataType.FullName;
                    condCol.ControlName = col.SelectedControlType;
                    SetCondition(condCol, col);
                    condCol.IsRequired = col.IsMandatory;
                    condCol.IsVisible = true;
                    condCol.Variable = col.SelectedVariable;
                    // Prefers the variable object's name and uses the stored VariableName only
                    // when no variable object is set.
                    condCol.VariableName = col.SelectedVariable == null ? col.VariableName : col.SelectedVariable.Name;
                    col_type = condCol;
                }
                else
                {
                    // let's create an action column
                    ActionColumn actionCol = new ActionColumn();
                    actionCol.ColumnCode = col.ColumnName;
                    actionCol.ColumnCategoryCode = col.GroupName;
                    actionCol.Description = col.Description;
                    actionCol.DisplayName = col.DisplayName;
                    actionCol.DisplayIndex = col.DisplayIndex;
                    actionCol.DefaultCellTypeName = col.ColumnDataType.FullName;
                    actionCol.ControlName = col.SelectedControlType;
                    actionCol.Action = col.Statement;
                    actionCol.ActionMode = ActionMode.UseActionGiven;
                    actionCol.IsRequired = col.IsMandatory;
                    actionCol.IsVisible = true;
                    actionCol.Variable = col.SelectedVariable;
                    actionCol.VariableName = col.SelectedVariable == null ? col.VariableName : col.SelectedVariable.Name;
                    col_type = actionCol;
                }
                dt.Columns.Add(col_type);
            }
        }

        private static void SetCondition(ConditionColumn condCol, DTColumnDetails col)
        {
                // Range controls split the statement on commas, and each part keeps its
                // surrounding spaces. "x > 1, x < 5" fills Condition and Condition2, and a single
                // part fills only Condition. Three or more parts assign neither, so the fallback
                // below decides.
                if (col.SelectedControlType.Contains("Range"))
                {
                    var conditions = col.Statement.Split(new[] { ',' });
                    if (conditions.Length == 2)
                    {
                        condCol.Condition = conditions[0];
                        condCol.Condition2 = conditions[1];
                    }
                    else if (conditions.Length == 1)
                    {
                        condCol.Condition = conditions[0];
                    }
                }
                else
                {
                    condCol.Condition = col.Statement;
                }
                if (string.IsNullOrEmpty(condCol.Condition))
                {
                    // When no condition was set, a default equality test on VariableName is used;
                    // for example, "Age" gives "Age == @va".
                    condCol.Condition = string.Format(CultureInfo.InvariantCulture, "{0} == @va", col.VariableName);
                }
        }
        #endregion
        #region Public Methods

        public static DecisionTableRuleData FromDecisionTable(DecisionTable dt)
        {
            if (dt == null) return null;
            DecisionTableRuleData dtRuleData = new DecisionTableRuleData();
            dtRuleData.Rows = new List<DTRowData>();
            dtRuleData.Columns = new List<DTColumnDetails>();
            // The property set belongs to the DTRowData type, not to an instance, so clearing it
            // here drops the columns of any earlier conversion before this table's columns are
            // registered.
            CustomTypeHelper<DTRowData>.ClearProperties();

            DTColumnDetails dtCol;
            foreach(ColumnBase col in dt.Columns)
            {
                col.Initialise();
                // Assignment order matters here. SelectedControlType comes before
                // SelectedVariable, so the variable setter derives the data type from the stored
                // control. ColumnDataType then overwrites that with the stored DefaultCellType.
                // Statement comes last, so the default statement set by SelectedColumnType is
                // replaced. Every column is cast to SingleColumnBase.
                dtCol = new DTColumnDetails
                {
                    ColumnName = col.ColumnCode,
                    DisplayName = col.DisplayName,
                    DisplayIndex = col.DisplayIndex,
                    GroupName = col.ColumnCategoryCode,
                    SelectedControlType = col.ControlName,
                    SelectedVariable = ((SingleColumnBase)col).Variable,
                    VariableName = ((SingleColumnBase)col).VariableName,
                    Description = col.Description,
                    IsMandatory = ((SingleColumnBase)col).IsRequired,
                    SelectedColumnType = col is ConditionColumn ? "Condition" : "Action",
                    ColumnDataType = ((SingleColumnBase)col).DefaultCellType,
                    Statement = col is ConditionColumn ? GetCondition(col as ConditionColumn) : ((ActionColumn)col).Action
                };
                dtRuleData.Columns.Add(dtCol);
                // Registers the row property that the row loop below fills for each row.
                CustomTypeHelper<DTRowData>.AddProperty(col.ColumnCode, dtCol.ColumnDataType);
            }

            DTRowData dtRowData;
            
            foreach (DecisionTableRow row in dt.Rows)
            {
                dtRowData = new DTRowData();
                int j = 0;
                // Cells are matched to columns by position j, so the row's cell order must follow
                // dt.Columns. A value is copied only when its runtime type equals the column data
                // type exactly. Null, any other type and any subclass are replaced by the default
                // for that type.
                foreach (DTColumnDetails indCol in dtRuleData.Columns)
                {
                    if (row[j].Value != null && row[j].Value.GetType() == indCol.ColumnDataType)
                    {
                        dtRowData.SetPropertyValue(indCol.ColumnName, row[j].Value);
                    }
                    else
                    {
                        dtRowData.SetPropertyValue(indCol.ColumnName, ReflectionHelpers.GetDefaultForType(indCol.ColumnDataType));
                    }
                    j++;
                    
                }
                dtRuleData.Rows.Add(dtRowData);
            }
            return dtRuleData;
        }
        #endregion

        private static string GetCondition(ConditionColumn col)
        {
            // Joins range conditions with " , " so that the editor's comma split reads them back;
            // "x > 1" and "x < 5" become "x > 1 , x < 5". Without Condition2, only Condition is
            // returned.
            if (col.ControlName.Contains("Range") && !string.IsNullOrEmpty(col.Condition2))
            {
                return col.Condition + " , " + col.Condition2;
            }
            else
                return col.Condition;
        }       
    }
}
