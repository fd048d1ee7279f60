/*
 * Adds a Formula string to an action column; Clone copies the shared column details and then the
 * formula into a new instance.
 */
namespace NorbeVex.Rules.Core
{
    public class FormulaActionColumn : ActionColumn
    {
        public string Formula;

        public override SingleColumnBase Clone()
        {
            FormulaActionColumn col = new FormulaActionColumn();
            this.CopyDetailsTo(col);
            col.Formula = this.Formula;
            return col;
        }
    }
}
