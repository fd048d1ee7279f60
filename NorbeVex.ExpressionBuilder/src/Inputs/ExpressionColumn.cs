/*
 * Holds one report expression in server form: name, position, SQL type and translated SQL text,
 * plus the function tree when it is not free-flow.
 */
using System.Collections.Generic;
using System.Data;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.Model.Reporting;

namespace NorbeVex.ExpressionBuilder.Inputs
{
    public class ExpressionColumn
    {
        public string Name { get; set; }
        public int Ordinal { get; set; }
        public List<IFunction> Functions { get; set; }
        public string TranslatedContent { get; set; }
        public SqlDbType Type { get; set; }
        public bool IsFreeFlowExpression { get; set; }

        public List<EntityFieldInfo> ExpressionFields
        {
            get; set;
        }

        /// <summary>
        /// ExpressionFields starts as an empty list. ExpressionManager replaces it with the view
        /// model's list, which may differ.
        /// </summary>
        public ExpressionColumn()
        {
            this.ExpressionFields = new List<EntityFieldInfo>();
        }
    }
}
