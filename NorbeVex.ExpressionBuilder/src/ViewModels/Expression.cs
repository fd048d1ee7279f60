/*
 * Client view of one expression column. Free-flow columns carry only ExpressionValue; others carry
 * a flat FunctionList where parents precede their nested children.
 */
using System.Collections.Generic;
using System.Data;
using NorbeVex.Model.Reporting;

namespace NorbeVex.ExpressionBuilder.ViewModels
{
    public class Expression
    {
        public string Name { get; set; }
        public int Ordinal { get; set; }
        public List<Functions> FunctionList { get; set; }
        public bool IsFreeFlowExpression { get; set; }
        public string ExpressionValue { get; set; }
        public SqlDbType DataType { get; set; }
        public List<EntityFieldInfo> ExpressionFields { get; set; }
    }
}
