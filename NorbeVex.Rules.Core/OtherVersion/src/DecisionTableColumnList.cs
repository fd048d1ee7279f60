/*
 * Holds the top-level columns of a decision table, where an entry is a single column, a
 * ColumnGrouping of single columns, or an IDynamicColumn. Lookups match columns by ColumnCode
 * through StringExtensions.IsEqualTo. Flattening, counting and variable collection open up
 * groupings and skip dynamic columns. New condition and action columns are placed after the last
 * column of the same kind, found by GetLastColumn and then given to InsertColumnNextTo.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorbeVex.Rules.Core
{
    public class DecisionTableColumnList : List<ColumnBase>,ILoggable
    {
        public void Initialise()
        {
            foreach (var c in this)
            {
                c.Initialise();
            }
        }
        public void ClearCellTypes()
        {
            foreach (var c in this)
            {
                c.ClearCellTypes();
            }
        }
        /// <summary>
        /// Stops at the first column whose ColumnCode matches; only codes are compared, not the
        /// objects themselves.
        /// </summary>
        public bool isExisting(ColumnBase colToCheck)
        {
            bool isExist = false;
            foreach (ColumnBase c in this)
            {
                if (StringExtensions.IsEqualTo(colToCheck.ColumnCode, c.ColumnCode))
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }
        /// <summary>
        /// Returns the non-dynamic columns whose ColumnCode appears nowhere in lst, keeping this
        /// list's order; each column is checked against all of lst, so the cost grows with both
        /// sizes.
        /// </summary>
        public virtual List<ColumnBase> GetAllNotExistingIn(List<ColumnBase> lst)
        {

            List<ColumnBase> list = new List<ColumnBase>();
            bool isExist = false;
            foreach (ColumnBase c in this)
            {
                //dont check for Dynamic Columns
                if (c is IDynamicColumn) continue;

                isExist = false;
                foreach (ColumnBase x in lst)
                {
                    if (StringExtensions.IsEqualTo(c.ColumnCode, x.ColumnCode))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// Counts leaf columns: a grouping of 3, one single column and one dynamic column give 4.
        /// </summary>
        public int AllColumnsCount => CountColumns();

		public List<ColumnGrouping> GetColumnGroupingsForCategory(string colCategoryCode)
		{
			var groupColList = new List<ColumnGrouping>();
			foreach (var c in this)
			{
				if (c is ColumnGrouping && StringExtensions.IsEqualTo(c.ColumnCategoryCode, colCategoryCode))
				{
					groupColList.Add((ColumnGrouping)c);
				}
			}
			return groupColList;
		}

        /// <summary>
        /// The result is a new list, so adding or removing items there leaves this list unchanged.
        /// </summary>
        public virtual List<ColumnBase> GetAll(Func<ColumnBase, bool> filter)
        {
            IEnumerable<ColumnBase> result = this.Where(x => filter(x));
            List<ColumnBase> list = new List<ColumnBase>();
            foreach (ColumnBase _base in result)
            {
                list.Add(_base);
            }
            return list;
        }


        /// <summary>
        /// Runs lazily as the caller enumerates. Every entry that is neither dynamic nor a grouping
        /// is cast to SingleColumnBase, and the cast throws for any other ColumnBase type.
        /// </summary>
        public IEnumerable<SingleColumnBase> GetAllSingleColumns()
        {
            foreach (ColumnBase c in this)
            {
                if (c is IDynamicColumn)
                {
                    continue;
                }

                if (c is ColumnGrouping)
                {
                    foreach(SingleColumnBase scol in ((ColumnGrouping)c).Columns)
                    {
                        yield return scol; 
                    }
                }
                else
                {
                    yield return (SingleColumnBase)c;
                }
            }
        }


        
        /// <summary>
        /// Compares Id with ordinal string equality and returns -1 when nothing matches.
        /// </summary>
        private int FindColumnIndex(string colId)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (colId == this[i].Id)
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Scans from the end so the right-most ConditionColumn is found; returns null if there is
        /// none.
        /// </summary>
        public ColumnBase GetLatConditionColumn()
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] is ConditionColumn)
                {
                    return this[i];
                }
            }
            return null;
        }

        public ColumnBase GetLatActionColumn()
        {
            for (int i =this.Count - 1; i >= 0; i--)
            {
                if (this[i] is ActionColumn)
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for column types other than condition and action columns, and also when no
        /// column of the same kind exists yet.
        /// </summary>
        public ColumnBase GetLastColumn(ColumnBase colNew)
        {
            ColumnBase result= null;
            if (colNew is ConditionColumn)
            {
                result = GetLatConditionColumn();
            }
            else if (colNew is ActionColumn)
            {
                result = GetLatActionColumn();
            }
            return result;

        }


        /// <summary>
        /// colLast must not be null. If its Id is not found, the new column is appended at the end;
        /// otherwise it goes right after colLast.
        /// </summary>
        public void InsertColumnNextTo(ColumnBase colLast, ColumnBase colNew)
        {
            int index = FindColumnIndex(colLast.Id);
            if (index == -1)
                this.Add(colNew);
            else
                this.Insert(index+1,colNew);
        }
        

        private int CountColumns()
        {
            int availableCells = 0;
            foreach (ColumnBase col in this)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    availableCells += ((ColumnGrouping)col).Columns.Count;
                }
                else
                {
                    availableCells += 1;
                }
            }
            return availableCells;
        }

        /// <summary>
        /// Collects the Variable of each leaf column, in the same traversal order as
        /// GetAllSingleColumns.
        /// </summary>
        public RuleVariableList getVariablesUsed()
        {
            var resultList = new RuleVariableList();
            foreach (ColumnBase col in this)
            {
                if (col is IDynamicColumn) continue;
                if (col is ColumnGrouping)
                {
                    foreach (SingleColumnBase scol in ((ColumnGrouping)col).Columns)
                    {
                        resultList.Add(scol.Variable);
                    }
                }
                else
                {
                    resultList.Add(((SingleColumnBase)col).Variable);
                }
            }
            return resultList;
        }


        /// <summary>
        /// Each column line ends in "&lt;br/&gt;" for HTML display, while the header line ends with
        /// a plain line break.
        /// </summary>
        public string ToHtmlLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Columns :").AppendLine();
            foreach (ColumnBase col in this)
            {
                sb.AppendFormat("Column '{0}' [Code: {1}, CategoryCode {2}] <br/>", col.DisplayName, col.ColumnCode, col.ColumnCategoryCode);
            }

            return sb.ToString();
        }
        public string ToLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Columns :").AppendLine();
            foreach (ColumnBase col in this)
            {
                sb.AppendFormat("Column '{0}' [Code: {1}, CategoryCode {2}]",col.DisplayName,col.ColumnCode,col.ColumnCategoryCode).AppendLine();
            }

            return sb.ToString();
        }
    }
}
