/*
 * One function argument as the client sees it. When ArgumentType is Function, ArgumentValue holds
 * the child's FunctionId.
 */
namespace NorbeVex.ExpressionBuilder.ViewModels
{
    public class Arguments
    {
        public string FunctionId { get; set; }
        public string ArgumentId { get; set; }
        public string ArgumentName { get; set; }
        public string ArgumentType { get; set; }
        public string ArgumentValue { get; set; }
        public string ViewElementType { get; set; }


    }
}
