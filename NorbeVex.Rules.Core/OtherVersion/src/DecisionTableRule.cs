/*
 * Models a decision table as an ordered list of columns plus a list of rows whose cells match the
 * columns by position. Dynamic columns get no cells, each other single column gets one, and each
 * grouping gets one per sub-column, in order. NewRow builds a row's cells from each column's
 * default cell type and default row value. DecisionTableRowList applies column edits to every row,
 * and ToRuleObjects, GetByCode, GetById and the log writers all walk the columns with the same
 * counting scheme, so cell order must stay in step with column order. ToRuleObjects turns each row
 * into one ConditionActionRule.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorbeVex.Rules.Core
{
    public class DecisionTable : RuleBase, IDecisionTableRule
    {
        public int FixedColumns;
        /// <summary>
        /// The public fields and the Columns and Rows properties return the same list instances, so
        /// code using either form sees the same contents.
        /// </summary>
        public DecisionTableColumnList columns = new DecisionTableColumnList();
        public DecisionTableColumnList Columns
        {
            get
            {
                return columns;
            }
        }
        public DecisionTableRowList rows = new DecisionTableRowList();
        public DecisionTableRowList Rows
        {
            get
            {
                return rows;
            }
        }

        public List<string> RequiredColumnCategoryCodes = new List<string>();
        public List<string> RequiredColumnCodes = new List<string>();

        public DecisionTable() : base()
        {
            MetaData = new DecisionTableMetaData();
        }

        public override void UpdateMetaDataFromContents()
        {
            base.UpdateMetaDataFromContents();
            var colCatCodes = Columns.GetAllSingleColumns();
        }

        public override void UpdateReferredRule(INamedRule rule)
        {
            base.UpdateReferredRule(rule);
        }

        public void Initialise()
        {
            Columns.Initialise();
        }

        public void UpdateDynamicColumns(IRuleVariable v)
        {
            // Only a LookupVariable is handled; any other variable kind leaves the table
            // unchanged.
            if (v is LookupVariable)
            {
                var lv = (LookupVariable)v;
                var dictColCodes = new StringSet();
                var objColCodes = new StringSet();
                // Collects the code of each key the variable holds, so they can be compared with
                // the codes already generated under the matching groupings.
                foreach (var str in lv.Keys)
                {
                    objColCodes.Add(str.Code);
                }
                foreach (var col in Columns)
                {
                    if (col is DynamicColumnGrouping)
                    {
                        // Only dynamic groupings generated from this variable qualify, matched by
                        // name through IsEqualTo.
                        if (((DynamicColumnGrouping)col).VariableNameToUseForGenerating.IsEqualTo(v.Name))
                        {
                            // The members of a dynamic grouping are the single columns whose
                            // ColumnGroupingCode equals the grouping's ColumnCode.
                            var cols = Columns.GetAll(c => c is SingleColumnBase && ((SingleColumnBase)c).ColumnGroupingCode == col.ColumnCode);
                            foreach (var subCol in cols)
                            {
                                dictColCodes.Add(((SingleColumnBase)subCol).ColumnGroupingCode);
                            }
                            if (dictColCodes.StringValue.IsNotEqualTo(objColCodes.StringValue))
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the row first and then fills it with one default cell per cell-holding column,
        /// so the new row lines up with the current columns.
        /// </summary>
        public DecisionTableRow NewRow()
        {
            DecisionTableRow row = new DecisionTableRow(this);
            rows.Add(row);
            UpdateCells(row, this.Columns);
            return row;
        }

        public DecisionTableRow NewRow(int rowLocation)
        {
            // A negative location falls back to appending; a location above Rows.Count makes
            // List.Insert throw ArgumentOutOfRangeException.
            if (rowLocation < 0)
            {
                return NewRow();
            }

            DecisionTableRow row = new DecisionTableRow(this);
            rows.Insert(rowLocation, row);
            UpdateCells(row, this.Columns);
            return row;
        }

        /// <summary>
        /// Walks columns in the same order the positional readers use, so the cells added here land
        /// where ToRuleObjects and GetByCode expect them. Dynamic columns add nothing, and a
        /// grouping adds one cell per sub-column, each tagged with the sub-column's own Id.
        /// </summary>
        private void UpdateCells(DecisionTableRow row, List<ColumnBase> cols)
        {
            foreach (ColumnBase col in cols)
            {
                if (col is IDynamicColumn)
                {
                    continue;
                }
                else if (col is ColumnGrouping)
                {
                    var group = (ColumnGrouping)col;
                    foreach (SingleColumnBase sc in group.Columns)
                    {
                        UpdateCell(row, sc);
                    }
                }
                else
                {
                    UpdateCell(row, col);
                }
            }
        }

        private void UpdateCell(DecisionTableRow row, ColumnBase col)
        {
            SingleColumnBase sc = (SingleColumnBase)col;
            // Copies the row's read-only flag onto the column object itself, which all rows share,
            // so the row created most recently decides the column's flag.
            sc.IsReadOnly = row.IsReadOnly;

            Type t = null;
            // A FlexiActionColumn takes the first entry of DefaultCellTypes, so that list needs at
            // least one entry.
            if (col is FlexiActionColumn)
            {
                FlexiActionColumn fac = (FlexiActionColumn)sc;
                t = fac.DefaultCellTypes[0];
            }
            else
            {
                t = sc.DefaultCellType;
            }

            object o = DynamicType.CreateInstance(t);
            IRuleValue ival = (IRuleValue)o;
            // The column's default row value is loaded through FromString only when it is not
            // IsInValid; otherwise the cell keeps the new instance's initial state.
            if (!sc.DefaultRowValue.IsInValid()) ival.FromString(sc.DefaultRowValue);
            if (o is IRuleValue)
                row.Add(ival, col.Id, sc.ColumnGroupingCode);
        }

        // Outputs a RuleDefinition or a set of Action/Rule Objects (i.e., Rule Elements that are not Statements but are atomic objects which define the rule.
        // The list returned along with the logic from the ExecutionRules defines the complete rule.
        public RuleList ToRuleObjects(ExecutionMode mode, WorkingMemory wm)
        {
            // Cell positions count only cells, not columns. For columns [condition A, grouping G
            // {condition B, action C}, action D], the cells are A=0, B=1, C=2 and D=3, and each
            // row yields a rule with conditions A and B and actions C and D.
            RuleList rl = new RuleList();
            int col = 0;
            // go through the rows
            DecisionTableCell cell = null;

            ConditionActionRule r;
            foreach (DecisionTableRow c in rows)
            {
                r = new ConditionActionRule();
                // Each row's cells start at index 0, so the position resets for every row.
                col = 0;
                foreach (ColumnBase cb in columns)
                {
                    // Dynamic columns hold no cell, so they are skipped without moving the
                    // position.
                    if (cb is IDynamicColumn) continue;
                    cell = c[col];
                    if (cb is ConditionColumn)
                    {
                        r.Conditions.Add(((ConditionColumn)cb).GetConditionFor(cell, mode, wm));
                        // The position moves on for every non-dynamic single column, since each one
                        // holds a cell.
                        col++;
                    }
                    else if (cb is ActionColumn)
                    {
                        r.ThenActions.Add(((ActionColumn)cb).GetActionFor(cell, mode, wm));
                        col++;
                    }
                    else if (cb is ColumnGrouping)
                    {
                        // resetting cell info
                        foreach (SingleColumnBase c2 in ((ColumnGrouping)cb).Columns)
                        {
                            cell = c[col];
                            if (c2 is ConditionColumn)
                            {
                                r.Conditions.Add(((ConditionColumn)c2).GetConditionFor(cell, mode, wm));
                            }
                            else if (c2 is ActionColumn)
                            {
                                r.ThenActions.Add(((ActionColumn)c2).GetActionFor(cell, mode, wm));
                            }
                            // The position advances for every sub-column, even one that is neither
                            // a condition nor an action, because each one holds a cell and later
                            // columns must still line up.
                            col++;
                        }
                    }
                    else
                    {
                        // Other single columns still hold a cell, so the position moves on even
                        // though nothing is added to the rule.
                        col++;
                    }
                }

                // A row with actions but no conditions gets an EmptyCondition. A row with neither
                // is still added as a rule with empty lists.
                if (r.Conditions.Count == 0 && r.ThenActions.Count > 0)
                {
                    r.Conditions.Add(new EmptyCondition());
                }
                rl.Add(r);
            }

            return rl;
        }

        public override RuleVariableList getVariablesUsed()
        {
            RuleVariableList varlist = new RuleVariableList();
            // Variables are gathered from the column definitions only; cell values are not
            // inspected.
            varlist.AddRange(columns.getVariablesUsed());
            return varlist;
        }

        public void ClearCellTypes()
        {
            foreach (ColumnBase cb in Columns)
            {
                // Single columns clear their own cell types; groupings pass the call to each
                // non-null sub-column.
                if (cb is SingleColumnBase)
                {
                    ((SingleColumnBase)cb).ClearCellTypes();
                }
                else if (cb is ColumnGrouping)
                {
                    foreach (SingleColumnBase c2 in ((ColumnGrouping)cb).Columns)
                    {
                        if (c2 != null) c2.ClearCellTypes();
                    }
                }
            }
        }

        public override string ToHtmlLogString()
        {
            StringBuilder htmlLog = new StringBuilder();
            // Writes the column section, the row count and then each row's own HTML log, all
            // separated by <br/> tags.
            htmlLog.Append("columns :  <br/>").AppendLine();
            htmlLog.Append(columns.ToHtmlLogString());
            htmlLog.Append("Rows : <br/>");
            htmlLog.AppendFormat("Row Count : {0}<br/>", rows.Count.ToString());
            foreach (DecisionTableRow row in rows)
            {
                htmlLog.Append("Row : <br/>");
                htmlLog.Append(row.ToHtmlLogString() + "<br/>");
            }
            return htmlLog.ToString();
        }

        public override string ToLogString()
        {
            // Uses the same layout as ToHtmlLogString but with plain line breaks instead of <br/>
            // tags.
            StringBuilder Log = new StringBuilder();
            Log.Append("Columns :").AppendLine();
            Log.Append(columns.ToLogString());
            Log.Append("Rows :").AppendLine();
            Log.AppendFormat("Row Count : {0}", rows.Count.ToString()).AppendLine();
            foreach (DecisionTableRow row in rows)
            {
                Log.Append("Row :").AppendLine();
                Log.Append(row.ToLogString()).AppendLine();
            }
            return Log.ToString();
        }
    }

    /// <summary>
    /// Holds one cell: its value plus the Id and grouping code of the column that created it.
    /// RemoveCells and InsertCellsNextTo match cells on ColAutogeneratedId.
    /// </summary>
    public class DecisionTableCell
    {
        public string ColAutogeneratedId;
        public string ColCode;
        public IRuleValue Value;

        public DecisionTableCell()
        {

        }

        public DecisionTableCell(IRuleValue o, string colAutogeneratedId, string colCode)
        {
            Value = o;
            ColAutogeneratedId = colAutogeneratedId;
            ColCode = colCode;
        }

        /// <summary>
        /// Value stays null when the created object is not an IRuleValue; the column Id and
        /// grouping code are set in either case.
        /// </summary>
        public DecisionTableCell(Type type, string colAutogeneratedId, string colCode)
        {
            object o = DynamicType.CreateInstance(type);
            if (o is IRuleValue)
                Value = (IRuleValue)o;

            ColAutogeneratedId = colAutogeneratedId;
            ColCode = colCode;
        }

        public DecisionTableCell(string type, string colAutogeneratedId, string colCode)
        {
            // Type.GetType returns null for an unknown name, and a name without assembly
            // qualification is found only in the calling assembly or the core library. On null,
            // Value, ColAutogeneratedId and ColCode all stay null.
            Type t = Type.GetType(type);
            if (t != null)
            {
                object o = DynamicType.CreateInstance(t);
                if (o is IRuleValue)
                    Value = (IRuleValue)o;

                ColAutogeneratedId = colAutogeneratedId;
                ColCode = colCode;
            }
        }

        /// <summary>
        /// A null Value gives 0. Otherwise the value's text is parsed with the current culture, and
        /// any parse failure gives null, so "12.50" gives 12.50 and "abc" gives null.
        /// </summary>
        public decimal? ToDecimal()
        {
            var ruleValue = Value;
            try
            {
                if (ruleValue != null)
                    return decimal.Parse(ruleValue.ToString());
                else
                    return 0;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like ToDecimal, but int.Parse accepts no fraction, so "42" gives 42 while "12.5"
        /// gives null.
        /// </summary>
        public int? ToInt()
        {
            var ruleValue = Value;
            try
            {
                if (ruleValue != null)
                    return int.Parse(ruleValue.ToString());
                else
                    return 0;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null Value renders as an empty string, which the row log writers show as ''.
        /// </summary>
        public override string ToString()
        {
            var ruleValue = Value;
            if (ruleValue != null)
                return ruleValue.ToString();
            return string.Empty;
        }

        /// <summary>
        /// The name match ignores case, so the text "and" gives LogicalOperator.And. Text matching
        /// no member makes Enum.Parse throw, which is not caught here. A null Value gives
        /// default(T).
        /// </summary>
        public T ToEnum<T>()
        {
            var ruleValue = Value;
            if (ruleValue != null)
                return (T)Enum.Parse(typeof(T), ruleValue.ToString(), true);
            return default(T);
        }
    }

    /// <summary>
    /// The cells of one row, each matching a column of ParentTable.Columns by position.
    /// </summary>
    public class DecisionTableRow : List<DecisionTableCell>
    {
        /// <summary>
        /// Add, GetByCode, GetById and the log writers all read ParentTable, so the parameterless
        /// constructor leaves a row that needs ParentTable set before those calls.
        /// </summary>
        public DecisionTable ParentTable;
        public bool IsReadOnly = false;
        public DecisionTableRow()
            : base()
        {

        }

        public DecisionTableRow(DecisionTable parent)
            : base()
        {
            ParentTable = parent;
        }

        internal new void Add(DecisionTableCell Cell)
        {
            // The count is checked before adding. With AllColumnsCount 3, a fourth cell (Count 3)
            // is still added and a fifth (Count 4) is dropped without notice.
            if (Count > ParentTable.Columns.AllColumnsCount) return;
            base.Add(Cell);
        }

        internal void Add(IRuleValue item, string colAutogeneratedId, string colCode)
        {
            Add(new DecisionTableCell(item, colAutogeneratedId, colCode));
        }

        /// <summary>
        /// Appends the cells for a newly added column at the end of the row. Unlike UpdateCells,
        /// the cells of a grouping carry the grouping's Id with each sub-column's grouping code.
        /// </summary>
        public void AddCells(ColumnBase col)
        {
            if (col is IDynamicColumn) return;
            if (col is ColumnGrouping)
            {
                foreach (SingleColumnBase c in ((ColumnGrouping)col).Columns)
                {
                    if (c is FlexiActionColumn)
                        Add(new DecisionTableCell(((FlexiActionColumn)c).DefaultCellTypes[0], col.Id, c.ColumnGroupingCode));
                    else
                        Add(new DecisionTableCell(c.DefaultCellType, col.Id, c.ColumnGroupingCode));
                }
            }
            else
            {
                if (col is FlexiActionColumn)
                    Add(new DecisionTableCell(((FlexiActionColumn)col).DefaultCellTypes[0], col.Id, ((SingleColumnBase)col).ColumnGroupingCode));
                else
                    Add(new DecisionTableCell(((SingleColumnBase)col).DefaultCellType, col.Id, ((SingleColumnBase)col).ColumnGroupingCode));
            }
        }

        /// <summary>
        /// Inserts at a given position, placing sub-columns at consecutive indices so their order
        /// is kept. List.Insert bypasses the count check in Add, and an index above Count throws.
        /// </summary>
        public void InsertCells(int indexLocation, ColumnBase col)
        {
            // ignoring dynamic columns while create instance for dynamic values
            if (col is IDynamicColumn) return;
            if (col is ColumnGrouping)
            {
                var ind = indexLocation;
                foreach (SingleColumnBase c in ((ColumnGrouping)col).Columns)
                {
                    if (c is FlexiActionColumn)
                        Insert(ind, new DecisionTableCell(((FlexiActionColumn)c).DefaultCellTypes[0], col.Id, c.ColumnGroupingCode));
                    else
                        Insert(ind, new DecisionTableCell(c.DefaultCellType, col.Id, c.ColumnGroupingCode));
                    ind++;
                }
            }
            else
            {
                if (col is FlexiActionColumn)
                    Insert(indexLocation, new DecisionTableCell(((FlexiActionColumn)col).DefaultCellTypes[0], col.Id, ((SingleColumnBase)col).ColumnGroupingCode));
                else
                    Insert(indexLocation, new DecisionTableCell(((SingleColumnBase)col).DefaultCellType, col.Id, ((SingleColumnBase)col).ColumnGroupingCode));
            }
        }

        public void InsertCellsNextTo(ColumnBase colLast, ColumnBase colNew)
        {
            // The scan keeps the last match, so new cells go after the final cell carrying
            // colLast's Id. For cell Ids [x, g, g, y] and colLast.Id g, pos is 2 and the insertion
            // starts at 3.
            var pos = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if (colLast.Id == this[i].ColAutogeneratedId)
                {
                    pos = i;
                }
            }
            // A row holding no cell with colLast's Id is left unchanged.
            if (pos == -1) return;
            InsertCells(pos + 1, colNew);
        }

        public bool ContainsColumn(string columnCode)
        {
            if (this.GetByCode(columnCode) != null) return true;
            else return false;
        }

        public bool ContainsColumn(string columnCode, string groupColumnId)
        {
            if (this.GetByCode(columnCode, groupColumnId) != null) return true;
            else return false;
        }

        /// <summary>
        /// Finds the cell position by counting cell-holding columns up to the first column code
        /// match. For columns [A, G {B, C}, D] and code C, A moves the index to 1, B moves it to 2,
        /// and C matches, so this[2] is returned.
        /// </summary>
        public DecisionTableCell GetByCode(string columncode)
        {
            int ind = 0;
            var flag = false;
            foreach (var col in this.ParentTable.Columns)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    foreach (var subCol in ((ColumnGrouping)col).Columns)
                    {
                        if (subCol.ColumnCode.IsEqualTo(columncode))
                        {
                            flag = true;
                            // This break leaves only the sub-column loop; the flag check below
                            // ends the outer loop as well.
                            break;
                        }
                        ind++;
                    }
                }
                else
                {
                    if (col.ColumnCode.IsEqualTo(columncode))
                    {
                        flag = true;
                        break;
                    }
                    ind++;
                }
                if (flag)
                {
                    break;
                }
            }
            if (flag)
                return this[ind];
            else return null;
        }

        /// <summary>
        /// Searches for the code only inside the grouping whose Id is groupColumnId, so a code used
        /// in several groupings resolves to the one asked for.
        /// </summary>
        public DecisionTableCell GetByCode(string columncode, string groupColumnId)
        {
            int ind = 0;
            var flag = false;
            foreach (var col in this.ParentTable.Columns)
            {
                if (col is IDynamicColumn) continue;
                else if (!(col is ColumnGrouping))
                {
                    // Each single column outside a grouping holds one cell, so it moves the index
                    // by one.
                    ind++;
                    continue;
                }
                if (col.Id.IsEqualTo(groupColumnId))
                {
                    foreach (var subCol in ((ColumnGrouping)col).Columns)
                    {
                        if (subCol.ColumnCode.IsEqualTo(columncode))
                        {
                            flag = true;
                            break;
                        }
                        ind++;
                    }
                }
                else
                {
                    // A grouping that is not the one asked for is skipped as a whole by adding its
                    // sub-column count.
                    ind += ((ColumnGrouping)col).Columns.Count;
                }
                if (flag)
                {
                    break;
                }
            }
            if (flag)
                return this[ind];
            else return null;
        }

        /// <summary>
        /// Matches on column Ids, using sub-column Ids inside groupings, and maps the match to a
        /// position, rather than reading the cells' ColAutogeneratedId.
        /// </summary>
        public DecisionTableCell GetById(string columnId)
        {
            int ind = 0;
            var flag = false;
            foreach (var col in this.ParentTable.Columns)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    foreach (var subCol in ((ColumnGrouping)col).Columns)
                    {
                        if (subCol.Id.IsEqualTo(columnId))
                        {
                            flag = true;
                            break;
                        }
                        ind++;
                    }
                }
                else
                {
                    if (col.Id.IsEqualTo(columnId))
                    {
                        flag = true;
                        break;
                    }
                    ind++;
                }
                if (flag)
                {
                    break;
                }
            }
            if (flag)
                return this[ind];
            else return null;
        }

        public virtual void RemoveCells(Func<DecisionTableCell, bool> filter)
        {
            // The query is copied with ToList before removal, because removing from the list while
            // it is being enumerated would throw. DecisionTableCell has no Equals override, so
            // Remove deletes each matched cell by reference.
            var cells = from x in this where filter(x) select x;
            foreach (var cell in cells.ToList())
            {
                this.Remove(cell);
            }
        }

        /// <summary>
        /// Removes the cells matching each sub-column's id. Grouped cells may carry the grouping's
        /// id, so cells with that id are removed as well.
        /// </summary>
        public void RemoveCells(ColumnBase col)
        {
            if (col is IDynamicColumn) return;
            if (col is ColumnGrouping)
            {
                foreach (var col2 in ((ColumnGrouping)col).Columns)
                {
                    this.RemoveCells(cell => cell.ColAutogeneratedId.IsEqualTo(col2.Id));
                }
                this.RemoveCells(cell => cell.ColAutogeneratedId.IsEqualTo(col.Id));
            }
            else
            {
                this.RemoveCells(cell => cell.ColAutogeneratedId.IsEqualTo(((SingleColumnBase)col).Id));
            }
        }

        /// <summary>
        /// Pairs each cell with its column code using the same position walk as ToRuleObjects,
        /// rendering each cell through DecisionTableCell.ToString.
        /// </summary>
        public string ToHtmlLogString()
        {
            var pos = 0;
            var logList = new StringSet();
            foreach (var col in ParentTable.Columns)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    foreach (var ccol in ((ColumnGrouping)col).Columns)
                    {
                        logList.Add(string.Format("[{0}: '{1}'] <br/>", ccol.ColumnCode, this[pos]));
                        pos++;
                    }
                }
                else
                {
                    logList.Add(string.Format("[{0}: '{1}'] <br/>", col.ColumnCode, this[pos]));
                    pos++;
                }
            }
            return logList.ToString();
        }

        public string ToLogString()
        {
            var pos = 0;
            var logList = new StringSet();
            foreach (var col in ParentTable.Columns)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    foreach (var ccol in ((ColumnGrouping)col).Columns)
                    {
                        logList.Add(string.Format("[{0}: '{1}']", ccol.ColumnCode, this[pos]));
                        pos++;
                    }
                }
                else
                {
                    logList.Add(string.Format("[{0}: '{1}']", col.ColumnCode, this[pos]));
                    pos++;
                }
            }
            return logList.ToString();
        }
    }

    /// <summary>
    /// Each method applies one column change to every row, which keeps all rows aligned with the
    /// table's columns.
    /// </summary>
    public class DecisionTableRowList : List<DecisionTableRow>
    {
        public void InsertCells(int indexLocation, ColumnBase col)
        {
            foreach (var r in this)
            {
                r.InsertCells(indexLocation, col);
            }
        }

        public void InsertCellsNextTo(ColumnBase colLast, ColumnBase colNew)
        {
            foreach (var r in this)
            {
                r.InsertCellsNextTo(colLast, colNew);
            }
        }

        public void AddCells(ColumnBase col)
        {
            foreach (var r in this)
            {
                r.AddCells(col);
            }
        }

        public void RemoveCells(ColumnBase col)
        {
            foreach (var r in this)
            {
                r.RemoveCells(col);
            }
        }
    }
}
