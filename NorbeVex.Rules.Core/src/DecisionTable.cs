using System;
using System.Collections.Generic;
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Represents a Decision Table
    /// </summary>
    public class DecisionTable : RuleBase, IDecisionTableRule
    {
        /// <summary>
        /// Field to specify the number of fixed columns
        /// </summary>
        public int FixedColumns;

        /// <summary>
        /// Rows store their cells in the same flattened order as these columns. ToRuleObjects walks
        /// both in step, so columns and cells must stay aligned.
        /// </summary>
        public DecisionTableColumnList columns = new DecisionTableColumnList();
        public DecisionTableRowList rows = new DecisionTableRowList();
        /// <summary>
        /// Ref for Column Category code
        /// </summary>
        public List<string> RequiredColumnCategoryCodes = new List<string>();
        /// <summary>
        /// Ref for required Column Codes
        /// </summary>
        public List<string> RequiredColumnCodes = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionTable"/> class.
        /// </summary>
        public DecisionTable()
        {
            MetaData = new DecisionTableMetaData();
        }

        /// <summary>
        /// Updates the meta data from contents.
        /// </summary>
        public override void UpdateMetaDataFromContents()
        {
            base.UpdateMetaDataFromContents();
            var cols = this.Columns.GetAllSingleColumns();
        }

        /// <summary>
        /// Updates the referred rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public override void UpdateReferredRule(INamedRule rule)
        {
            base.UpdateReferredRule(rule);
        }

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public void Initialise()
        {
            this.Columns.Initialise();
        }

        /// <summary>
        /// Updates the dynamic columns.
        /// </summary>
        /// <param name="v">The v.</param>
        public void UpdateDynamicColumns(IRuleVariable v)
        {
            // Only lookup variables drive dynamic column groupings; any other variable type is
            // ignored.
            if (v is LookupVariable)
            {
                var variable = (LookupVariable)v;

                StringSet actualCodeSet = new StringSet();
                StringSet generatedCodeSet = new StringSet();
                foreach (var item in variable.Keys)
                {
                    generatedCodeSet.Add(item.Code);
                }
                foreach (var col in this.Columns)
                {
                    // Matches groupings that are generated from this variable, then gathers the
                    // grouping codes of the single columns that belong to them.
                    if (col is DynamicColumnGrouping && (((DynamicColumnGrouping)col).VariableNameToUseForGenerating).IsEqualTo(v.Name))
                    {
                        foreach (var actualCol in this.Columns.GetAll(c => c is SingleColumnBase && ((SingleColumnBase)c).ColumnGroupingCode == col.ColumnCode))
                        {
                            actualCodeSet.Add(((SingleColumnBase)actualCol).ColumnGroupingCode);
                        }

                        // The comparison result is discarded, so this method does not change any
                        // columns.
                        actualCodeSet.StringValue.IsNotEqualTo(generatedCodeSet.StringValue);
                    }
                }
            }
        }
        #region Public Methods

        /// <summary>
        /// Creates a new row.
        /// </summary>
        /// <returns></returns>
        public DecisionTableRow NewRow()
        {
            var row = new DecisionTableRow(this);
            // The row is added to the table before its cells are created, so the row is already in
            // the list while UpdateCells runs.
            rows.Add(row);
            UpdateCells(row, this.Columns);
            return row;
        }

        public DecisionTableRow NewRow(int rowLocation)
        {
            // A negative location appends the row at the end. A location past the end is passed to
            // Insert as given.
            if (rowLocation < 0)
                return NewRow();
            else
            {
                DecisionTableRow row = new DecisionTableRow(this);
                // The index is a position in the rows list, and existing rows at or after it shift
                // down by one.
                rows.Insert(rowLocation, row);
                UpdateCells(row, this.Columns);
                return row;
            }
        }

        /// <summary>
        /// Updates the cells.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="cols">The cols.</param>
        private void UpdateCells(DecisionTableRow row, List<ColumnBase> cols)
        {
            // Produces one cell per single column, in column order, with groupings flattened.
            // Dynamic columns get no cell here, which fixes the cell indexing that ToRuleObjects
            // depends on.
            foreach (ColumnBase c in cols)
            {
                if (c is IDynamicColumn)
                    continue;
                if (c is ColumnGrouping)
                {
                    foreach (SingleColumnBase col in (((ColumnGrouping)c).Columns))
                    {
                        UpdateCell(row, col);
                    }
                    continue;
                }
                UpdateCell(row, c);
            }
        }

        /// <summary>
        /// Updates the cell.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        private void UpdateCell(DecisionTableRow row, ColumnBase col)
        {
            // Every column reaching here must be a SingleColumnBase, otherwise the cast throws.
            var singlecol = (SingleColumnBase)col;
            // The column's read-only flag is overwritten with the state of the row being built, so
            // the last row built decides it.
            singlecol.IsReadOnly = row.IsReadOnly;
            Type ct = null;
            if (col is FlexiActionColumn)
                ct = ((FlexiActionColumn)singlecol).DefaultCellTypes[0];
            else
                ct = singlecol.DefaultCellType;

            object obj = DynamicType.CreateInstance(ct);

            // The instance is cast before the type check below, so a cell type that is not an
            // IRuleValue throws here instead of being skipped.
            IRuleValue val = (IRuleValue)obj;
            // A default value is applied only when the column defines a usable one; otherwise the
            // value keeps its freshly constructed state.
            if (!StringExtensions.IsInValid(singlecol.DefaultRowValue))
            {
                val.FromString(singlecol.DefaultRowValue);
            }

            if (obj is IRuleValue)
            {
                row.Add(val, col.Id, singlecol.ColumnGroupingCode);
            }
        }

        /// <summary>
        /// Represent the <see cref="DecisionTable"/> as a <see cref="RuleList"/> based on the given mode.
        /// </summary>
        /// <param name="mode">Represents the <see cref="ExecutionMode"/></param>
        /// <returns><see cref="RuleList"/></returns>
        public RuleList ToRuleObjects(ExecutionMode mode, WorkingMemory wm)
        {
            // Turns each row into one condition-action rule. Cell i of a row belongs to the i-th
            // single column in flattened order.
            var ret = new RuleList();
            int i = 0;
            DecisionTableCell cell = null;

            foreach (DecisionTableRow row in this.rows)
            {
                var rule = new ConditionActionRule();
                // The cell index restarts for each row, because every row holds one cell per
                // single column.
                i = 0;
                foreach (ColumnBase column in columns)
                {
                    // Dynamic columns hold no cell, so they are skipped before a cell is read.
                    if (column is IDynamicColumn) continue;
                    cell = row[i];
                    if (column is ConditionColumn)
                    {
                        rule.Conditions.Add(((ConditionColumn)column).GetConditionFor(cell, mode, wm));
                        // The index advances for condition and action columns here. Any other
                        // non-dynamic top-level column consumes one cell as well.
                        i++;
                    }
                    else if (column is ActionColumn)
                    {
                        rule.ThenActions.Add(((ActionColumn)column).GetActionFor(cell, mode, wm));
                        i++;
                    }
                    else if (column is ColumnGrouping)
                    {
                        foreach (SingleColumnBase col in ((ColumnGrouping)column).Columns)
                        {
                            cell = row[i];
                            if (col is ConditionColumn)
                            {
                                rule.Conditions.Add(((ConditionColumn)col).GetConditionFor(cell, mode, wm));
                            }
                            else if (col is ActionColumn)
                            {
                                rule.ThenActions.Add(((ActionColumn)col).GetActionFor(cell, mode, wm));
                            }
                            // Inside a grouping, the index advances for every member, because
                            // UpdateCells creates a cell for each member.
                            i++;
                        }
                    }
                    else if (!(column is IDynamicColumn))
                    {
                        i++;
                    }
                }
                // A rule with actions but no conditions gets an EmptyCondition, so the rule always
                // carries at least one condition.
                if (rule.Conditions.Count == 0 && rule.ThenActions.Count > 0)
                {
                    rule.Conditions.Add(new EmptyCondition());
                }
                ret.Add(rule);
            }
            return ret;
        }
        #endregion Public Methods
        #region Properties

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public DecisionTableColumnList Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Gets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public DecisionTableRowList Rows
        {
            get { return rows; }
        }

        #endregion Properties
        #region Overrides

        /// <summary>
        /// To clear the cell types
        /// </summary>
        public void ClearCellTypes()
        {
            foreach (ColumnBase col in this.Columns)
            {
                if (col is SingleColumnBase)
                {
                    ((SingleColumnBase)col).ClearCellTypes();
                }
                else if (col is ColumnGrouping)
                {
                    // Null members of a grouping are skipped.
                    foreach (SingleColumnBase cell in ((ColumnGrouping)col).Columns)
                    {
                        if (cell != null)
                        {
                            cell.ClearCellTypes();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return Html log string
        /// </summary>
        /// <returns></returns>
        public override string ToHtmlLogString()
        {
            var sb = new StringBuilder();
            sb.Append("columns"+" :  <br/>").AppendLine();
            sb.Append(this.columns.ToHtmlLogString());
            sb.Append("Rows"+" : <br/>");
            sb.AppendFormat("Row Count"+" : {0}<br/>", this.rows.Count.ToString());
            foreach (DecisionTableRow row in this.rows)
            {
                sb.Append("Row"+" : <br/>");
                sb.Append(row.ToHtmlLogString() + "<br/>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Return log string
        /// </summary>
        /// <returns></returns>
        public override string ToLogString()
        {
            var sb = new StringBuilder();
            sb.Append("Columns"+" :").AppendLine();
            sb.Append(this.columns.ToLogString());
            sb.Append("Rows"+" :").AppendLine();
            sb.AppendFormat("Row Count"+" : {0}", this.rows.Count.ToString()).AppendLine();
            foreach (DecisionTableRow row in this.rows)
            {
                sb.Append("Row"+" :").AppendLine();
                sb.Append(row.ToLogString()).AppendLine();
            }
            return sb.ToString();
        }
        #endregion Overrides

        /// <summary>
        /// The variables used come only from the columns; the row values add none.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            var ret = new RuleVariableList();
            ret.AddRange(this.columns.getVariablesUsed());
            return ret;
        }
    }

    /// <summary>
    /// Represents a Cell inside a DecisionTable
    /// </summary>
    public class DecisionTableCell
    {
        /// <summary>
        /// Ref for Column Id
        /// </summary>
        public string ColAutogeneratedId;
        /// <summary>
        /// Ref for col code
        /// </summary>
        public string ColCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionTableCell"/> class.
        /// </summary>
        public DecisionTableCell()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionTableCell"/> class.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <param name="colAutogeneratedId">The col auto generated id.</param>
        public DecisionTableCell(IRuleValue o, string colAutogeneratedId, string colCode)
        {
            Value = o;
            ColAutogeneratedId = colAutogeneratedId;
            this.ColCode = colCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionTableCell"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="colAutogeneratedId">The col auto generated id.</param>
        public DecisionTableCell(Type type, string colAutogeneratedId, string colCode)
        {
            // A type that does not create an IRuleValue leaves Value null, while the column
            // references are still set.
            object o = DynamicType.CreateInstance(type);
            if (o is IRuleValue)
            {
                Value = (IRuleValue)o;
            }
            ColAutogeneratedId = colAutogeneratedId;
            this.ColCode = colCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionTableCell"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="colAutogeneratedId">The col auto generated id.</param>
        public DecisionTableCell(string type, string colAutogeneratedId, string colCode)
        {
            // The type name is resolved with Type.GetType. If it does not resolve, the cell keeps
            // a null Value and null column references.
            Type t = Type.GetType(type);
            if (t != null)
            {
                object o = DynamicType.CreateInstance(t);
                if (o is IRuleValue)
                {
                    Value = (IRuleValue)o;
                }
                ColAutogeneratedId = colAutogeneratedId;
                this.ColCode = colCode;
            }
        }

        /// <summary>
        /// Converts to DecimalValue
        /// </summary>
        /// <returns></returns>
        public decimal? ToDecimal()
        {
            try
            {
                // A missing value reads as 0, and text that cannot be parsed gives null. Parsing
                // uses the current culture.
                if (Value != null)
                    return (decimal.Parse(Value.ToString()));
                else
                    return 0;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// To convert to int value
        /// </summary>
        /// <returns></returns>
        public int? ToInt()
        {
            try
            {
                if (Value != null)
                {
                    return (int.Parse(Value.ToString()));
                }
                else
                    return 0;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (Value != null)
            {
                return Value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// To get enum value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T ToEnum<T>()
        {
            if (Value != null)
            {
                // Matching on the enum name ignores case. Text that names no member throws instead
                // of returning the default.
                return (T)Enum.Parse(typeof(T), this.Value.ToString(), true);
            }
            return default(T);
        }

        /// <summary>
        /// The value.
        /// </summary>
        public IRuleValue Value;
    }

    /// <summary>
    /// Represents the basic building block of Columns inside a DecisionTable
    /// </summary>
    public abstract class ColumnBase : IDecisionTableColumn
    {
        /// <summary>
        /// Ref for Display Index
        /// </summary>
        public int DisplayIndex;
        /// <summary>
        /// Ref for Display Name
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// Ref for Description
        /// </summary>
        public string Description;
        /// <summary>
        /// Ref for Control Name
        /// </summary>
        public string ControlName;
        /// <summary>
        /// Ref for column code
        /// </summary>
        public string ColumnCode;
        /// <summary>
        /// Ref for column category code
        /// </summary>
        public string ColumnCategoryCode;
        /// <summary>
        /// Ref for Column Id
        /// </summary>
        public string Id;
        /// <summary>
        /// Show Operator
        /// </summary>
        public bool ShowOperator;
        /// <summary>
        /// Relational Operator
        /// </summary>
        public RelationalOperator Operator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnBase"/> class.
        /// </summary>
        public ColumnBase()
        {
            // Every column gets a fresh generated id, and cells refer back to their column through
            // this id.
            Id = IdGenerator.GenerateStringId();
        }

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public virtual void Initialise()
        {
        }

        /// <summary>
        /// To clear the celltype
        /// </summary>
        public virtual void ClearCellTypes()
        {
        }
    }

    /// <summary>
    /// Represents the basic building block of Columns
    /// Has all the basic information that a a SingleColumn should have
    /// </summary>
    public abstract class SingleColumnBase : ColumnBase
    {
        /// <summary>
        /// Columngrouping code
        /// </summary>
        public string ColumnGroupingCode;
        /// <summary>
        /// Column Group ID
        /// </summary>
        public string GroupColumnId;
        /// <summary>
        /// Check for auto generated column
        /// </summary>
        public bool IsAutoGenerated = false;
        /// <summary>
        /// Represents the width of the column
        /// </summary>
        public double ColumnWidth;
        /// <summary>
        /// Represents the visibility of the column
        /// </summary>
        public bool IsVisible;
        /// <summary>
        /// Represents whether the column is mandatory
        /// </summary>
        public bool IsRequired;
        /// <summary>
        /// Represents Isreadonly field
        /// </summary>
        public bool IsReadOnly;
        /// <summary>
        /// Represents the VariableName
        /// </summary>
        public string VariableName;
        /// <summary>
        /// Represents the IRuleVariable
        /// </summary>
        public IRuleVariable Variable;
        /// <summary>
        /// Ref for Default cell type name
        /// </summary>
        public string DefaultCellTypeName;

        /// <summary>
        /// Ref for Default row value
        /// </summary>
        public string DefaultRowValue = null;
        /// <summary>
        /// Ref for default cell type
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Type DefaultCellType;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleColumnBase"/> class.
        /// </summary>
        public SingleColumnBase()
        {
            // New single columns default to string cells. The name and the Type are kept in step
            // because only the name is serialized.
            DefaultCellTypeName = "NorbeVex.Rules.Core.StringValue";
            DefaultCellType = typeof(StringValue);
            this.IsVisible = true;
        }

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public override void Initialise()
        {
            // DefaultCellType is XmlIgnored, so after loading it has to be rebuilt from
            // DefaultCellTypeName. An unresolved name sets it to null.
            if (DefaultCellTypeName.IsValid())
            {
                if (this is FlexiActionColumn)
                {
                    // Flexi action columns store a comma-separated list of type names, and the
                    // first entry becomes the default.
                    var typeName = DefaultCellTypeName.GetFirst(',');
                    if (typeName.IsValid())
                    {
                        this.DefaultCellType = Type.GetType(typeName);
                    }
                }
                else
                    this.DefaultCellType = Type.GetType(DefaultCellTypeName);
            }
        }

        /// <summary>
        /// To clear the celltype
        /// </summary>
        public override void ClearCellTypes()
        {
            // The Type is cleared only when a name exists to rebuild it from later through
            // Initialise.
            if (DefaultCellTypeName.IsValid())
            {
                this.DefaultCellType = null;
            }
        }

        /// <summary>
        /// Copies settings to another column but always gives it a new Id, so cells created for the
        /// source column do not bind to the copy.
        /// </summary>
        public void CopyDetailsTo(SingleColumnBase col)
        {
            col.DisplayName = this.DisplayName;
            col.Description = this.Description;
            col.ColumnCode = this.ColumnCode;
            col.ColumnCategoryCode = this.ColumnCategoryCode;
            col.ColumnGroupingCode = this.ColumnGroupingCode;
            col.GroupColumnId = this.GroupColumnId;
            col.ColumnWidth = this.ColumnWidth;
            col.IsVisible = this.IsVisible;
            col.IsRequired = this.IsRequired;
            col.IsReadOnly = this.IsReadOnly;
            col.VariableName = this.VariableName;
            col.Variable = this.Variable;
            col.Id = NorbeVex.Rules.Utils.IdGenerator.GenerateStringId();
            col.DefaultCellTypeName = DefaultCellTypeName;
            col.DefaultCellType = DefaultCellType;
            col.DefaultRowValue = DefaultRowValue;
        }

        public abstract SingleColumnBase Clone();
    }
}
