/*
 * One client function entry, identified by FunctionId, which nested arguments reference through
 * ArgumentValue.
 */
using System.Collections.Generic;

namespace NorbeVex.ExpressionBuilder.ViewModels
{
    public class Functions
    {
        public string FunctionId { get; set; }
        public string FunctionName { get; set; }
        public List<Arguments> FunctionArgs { get; set; }
        public string FunctionValue { get; set; }
        
    }
}
