/*
 * Action column that also carries a Formula string, which Clone copies after the shared action
 * details.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class FormulaActionColumn : ActionColumn
    {
        public string Formula;

        public override SingleColumnBase Clone()
        {
            FormulaActionColumn col = new FormulaActionColumn();
            this.CopyDetailsTo(col);
            col.Formula = Formula;
            return col;
        }
    }

}
