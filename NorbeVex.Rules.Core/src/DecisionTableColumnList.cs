/*
 * Provides the column collections of a decision table. DecisionTableColumnList holds top-level
 * columns, which may be single columns, ColumnGrouping containers of single columns, or
 * IDynamicColumn columns. Most of its queries flatten groupings into their member columns and pass
 * over dynamic columns. Columns are compared by ColumnCode, but positions for insertion are found
 * by Id, and a new condition or action column can be placed after the last column of its own kind.
 * SingleColumnList is a flat list of single columns with filter helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Flat list of single columns; its Initialise calls Initialise on every member in list order.
    /// </summary>
    public class SingleColumnList : List<SingleColumnBase>
    {
        public void Initialise()
        {
            foreach (SingleColumnBase col in this)
            {
                col.Initialise();
            }
        }

        /// <summary>
        /// Returns a new list, so adding to or removing from the result leaves this list as it is;
        /// the column objects themselves are shared.
        /// </summary>
        public SingleColumnList GetAll(Func<SingleColumnBase, bool> filter)
        {
            SingleColumnList lst = new SingleColumnList();
            IEnumerable<SingleColumnBase> cols = from x in this
                                                 where filter.Invoke(x)
                                                 select x;

            lst.AddRange(cols);

            return lst;
        }

        public SingleColumnBase Get(Func<SingleColumnBase, bool> filter)
        {
            // Returns null when no column matches the filter.
            return this.Where(x => filter.Invoke(x)).FirstOrDefault();
        }
    }

    public class DecisionTableColumnList : List<ColumnBase>, ILoggable
    {
        public void Initialise()
        {
            foreach (ColumnBase col in this)
            {
                col.Initialise();
            }
        }

        public void ClearCellTypes()
        {
            foreach (ColumnBase col in this)
            {
                col.ClearCellTypes();
            }
        }

        /// <summary>
        /// Matches on ColumnCode through IsEqualTo only, so a different column object with the same
        /// code counts as existing.
        /// </summary>
        public bool isExisting(ColumnBase colToCheck)
		{
			bool blnExisting = false;
			foreach (ColumnBase col in this)
			{
				if (colToCheck.ColumnCode.IsEqualTo(col.ColumnCode))
				{
					blnExisting = true;
					break;
				}
			}
			return blnExisting;
		}

        /// <summary>
        /// Returns the non-dynamic columns of this list whose ColumnCode matches none in lst;
        /// dynamic columns are never returned, and an empty lst gives back every non-dynamic
        /// column.
        /// </summary>
        public virtual List<ColumnBase> GetAllNotExistingIn(List<ColumnBase> lst)
		{
			List<ColumnBase> newlst = new List<ColumnBase>();
			bool Found = false;
			foreach (ColumnBase col in this)
			{
                if (!(col is IDynamicColumn))
                {
                    Found = false;
                    foreach (ColumnBase col2 in lst)
                    {
                        if (col.ColumnCode.IsEqualTo(col2.ColumnCode))
                        {
                            Found = true;
                            break;
                        }
                    }
                    if (!Found)
                    {
                        newlst.Add(col);
                    }
                }
			}
			return newlst;
		}

        /// <summary>
        /// Counts each member of a grouping separately and skips dynamic columns: a plain column, a
        /// grouping of three and a dynamic column give 4, while Count gives 3.
        /// </summary>
        public int AllColumnsCount
        {
            get
            {
                return CountColumns();
            }
        }

        public List<ColumnGrouping> GetColumnGroupingsForCategory(string colCategoryCode)
		{
            List<ColumnGrouping> lst = new List<ColumnGrouping>();

			foreach (ColumnBase col in this)
			{
				if (col is ColumnGrouping && col.ColumnCategoryCode.IsEqualTo( colCategoryCode))
				{
					lst.Add((ColumnGrouping)col);
				}
			}

			return lst;
		}

        /// <summary>
        /// Returns a new list holding the matching columns in their original order.
        /// </summary>
        public virtual List<ColumnBase> GetAll(Func<ColumnBase, bool> filter)
        {
            IEnumerable<ColumnBase> cols = from x in this
                                                        where filter.Invoke(x)
                                                        select x;
            List<ColumnBase> newCol = new List<ColumnBase>();
            foreach (ColumnBase col in cols)
            {
                newCol.Add(col);
            }
            return newCol;
        }

		/// <summary>
		/// Yields lazily, so the list must not be changed while the result is being enumerated; any
		/// top-level column that is neither dynamic nor a grouping must be a SingleColumnBase, or
		/// the cast throws InvalidCastException.
		/// </summary>
		public IEnumerable<SingleColumnBase> GetAllSingleColumns()
		{
			foreach (ColumnBase col in this)
			{
				if (!(col is IDynamicColumn))
				{
					if (col is ColumnGrouping)
					{
						foreach (SingleColumnBase groupedCol in ((ColumnGrouping)col).Columns)
						{
							yield return groupedCol;
						}
					}
					else
					{
						yield return (SingleColumnBase)col;
					}
				}
			}
		}

		/// <summary>
		/// Compares Id with ordinal string equality and returns -1 when no column has that Id.
		/// </summary>
		private int FindColumnIndex(string colId)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (colId == this[i].Id)
                    return i;
            }
            return -1;
        }

        public ColumnBase GetLatConditionColumn()
        {
            // Walks backwards so the last ConditionColumn in list order is returned, or null when
            // there is none.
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
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] is ActionColumn)
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when colNew is neither a ConditionColumn nor an ActionColumn, or when no
        /// column of its kind exists yet.
        /// </summary>
        public ColumnBase GetLastColumn(ColumnBase colNew)
        {
            ColumnBase retCol = null;
            if (colNew is ConditionColumn)
            {
                retCol = GetLatConditionColumn();
            }
            else if (colNew is ActionColumn)
            {
                retCol = GetLatActionColumn();
            }
            return retCol;
        }

        /// <summary>
        /// colLast must not be null because its Id is read first; when that Id is not in the list,
        /// colNew goes to the end instead. With columns A, B, C and colLast B, colNew lands at
        /// index 2, between B and C.
        /// </summary>
        public void InsertColumnNextTo(ColumnBase colLast, ColumnBase colNew)
        {
            int colIndex = FindColumnIndex(colLast.Id);
            if (colIndex != -1)
            {
                this.Insert(colIndex + 1, colNew);
            }
            else
            {
                this.Add(colNew);
            }

        }

		private int CountColumns()
		{
			int c = 0;
			foreach (ColumnBase col in this)
			{
				if (!(col is IDynamicColumn))
				{
					if (col is ColumnGrouping)
					{
						c += ((ColumnGrouping)col).Columns.Count;
					}
					else
					{
						c += 1;
					}
				}
			}
			return c;
		}

        /// <summary>
        /// Gathers the Variable of every single column found the same way as GetAllSingleColumns,
        /// in list order.
        /// </summary>
        public RuleVariableList getVariablesUsed()
        {
            RuleVariableList varList = new RuleVariableList();
            foreach (ColumnBase col in this)
            {
                if (!(col is IDynamicColumn))
                {
                    if (col is ColumnGrouping)
                    {
                        foreach (SingleColumnBase groupColumn in ((ColumnGrouping)col).Columns)
                        {
                            varList.Add(groupColumn.Variable);
                        }
                    }
                    else
                    {
                        varList.Add(((SingleColumnBase)col).Variable);
                    }
                }
            }
            return varList;
        }

        #region ILoggable Members

        public string ToHtmlLogString()
        {
            StringBuilder sb = new StringBuilder();
            // The header ends with a line break, while each column line ends with an HTML break
            // tag instead.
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
                sb.AppendFormat("Column '{0}' [Code: {1}, CategoryCode {2}]", col.DisplayName, col.ColumnCode, col.ColumnCategoryCode).AppendLine();
            }

            return sb.ToString();
        }

        #endregion
    }
}
