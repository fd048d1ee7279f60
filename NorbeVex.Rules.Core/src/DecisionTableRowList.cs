using System.Collections.Generic;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Represents a list of DecisionTableRow
    /// </summary>
    public class DecisionTableRowList : List<DecisionTableRow>
    {
        /// <summary>
        /// This method is used to insert a new column as a cell to each of the rows of the decision table.
        /// </summary>
        /// <param name="indexLocation"></param>
        /// <param name="col"></param>
        public void InsertCells(int indexLocation,ColumnBase col)
        {
            // Every row gets the same index, so all rows must already share one cell layout.
            foreach (DecisionTableRow row in this)
            {
                row.InsertCells(indexLocation, col);
            }
        }
        public void InsertCellsNextTo(ColumnBase colLast, ColumnBase colNew)
        {
            // Each row finds its own insert point from its cells, so rows with different layouts
            // still place colNew after colLast.
            foreach (DecisionTableRow colList in this)
            {
                colList.InsertCellsNextTo(colLast, colNew);
            }
        }
        /// <summary>
        /// This method is used to add a new column as a cell to each of the rows of the decision table. 
        /// Post addition of the column(or in this case cell mapping between table cells and column cell has not been done, this is the responsibility of the caller method).
        /// </summary>
        /// <param name="col"></param>
        public void AddCells(ColumnBase col)
        {
            foreach (DecisionTableRow row in this)
            {
                row.AddCells(col);
            }
        }
        public void RemoveCells(ColumnBase col)
        {
            foreach (DecisionTableRow row in this)
            {
                row.RemoveCells(col);
            }
        }

    }
}
