/*
 * Converts report expression columns between the client view model and server function objects, in
 * both directions. BuildExpressionFromViewModel starts from a flat client list of functions. It
 * builds each function by name through FunctionServiceProxy and binds the arguments to that
 * function's inputs. A function is nested under its parent when one of the parent's Function-type
 * arguments names it by FunctionId. The SQL text is then the top-level outputs joined together.
 * BuildViewModelFromExpression reverses this, flattening each tree depth-first into one list with
 * parents ahead of children. Free-flow expressions skip functions entirely and pass their text
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ViewModels;
using Expression = NorbeVex.ExpressionBuilder.ViewModels.Expression;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.ExpressionBuilder.ServiceProxies;
using NorbeVex.Model.Reporting;

namespace NorbeVex.ExpressionBuilder.Helpers
{
    using Functions = NorbeVex.ExpressionBuilder.ViewModels.Functions;

    public class ExpressionManager
    {
        /// <summary>
        /// Working list of client functions for the expression being converted, shared by
        /// BuildExpressionFromViewModel and the recursive ProcessArguments calls. It is the
        /// caller's own FunctionList, so nested entries removed here also disappear from the view
        /// model, and one instance holds only one expression's list at a time.
        /// </summary>
        private List<Functions> AllFunctions
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the expression columns from the view model.
        /// </summary>
        /// <param name="expressions">The expressions.</param>
        /// <returns>List&lt;ExpressionColumn&gt;.</returns>
        public List<ExpressionColumn> BuildExpressionFromViewModel(List<Expression> expressions)
        {
            var expressionList = new List<ExpressionColumn>();
            foreach (Expression expression in expressions)
            {
                #region create flow
                // Free-flow text is kept as typed: it becomes TranslatedContent directly, the
                // column gets no function objects, and its type comes from the view model's
                // DataType.
                if (expression.IsFreeFlowExpression)
                {
                    var expressionColumn = new ExpressionColumn
                    {
                        Functions = null,
                        Name = expression.Name,
                        Ordinal = expression.Ordinal,
                        Type = expression.DataType,
                        TranslatedContent = expression.ExpressionValue,
                        IsFreeFlowExpression = true,
                        ExpressionFields = expression.ExpressionFields
                    };
                    expressionList.Add(expressionColumn);
                }
                else
                {
                    AllFunctions = expression.FunctionList;
                    var serverFunctionList = new List<IFunction>();
                    // Count is re-read on every pass because ProcessArguments removes nested
                    // functions from AllFunctions. With [Concat A, Trim B] where an argument of A
                    // names B, pass 0 consumes B, Count drops to 1 and the loop ends, leaving only
                    // Concat at top level. This relies on a child coming after its parent, the
                    // order BuildViewModelFromExpression produces.
                    for (int i = 0; i < AllFunctions.Count; i++)
                    {
                        Functions clientFunction = AllFunctions[i];
                        IFunction serverFunction = GetFunctionFromName(clientFunction.FunctionName);
                        // FunctionName must be registered in the configured function map, and each
                        // lookup returns a newly built instance. Inputs are filled from
                        // InputDefinition before ProcessFunctions so that arguments can be found
                        // by input name.
                        serverFunction.Inputs = serverFunction.InputDefinition;
                        ProcessFunctions(serverFunction, clientFunction);
                        serverFunctionList.Add(serverFunction);
                    }
                    // Translation runs only after all arguments are bound, because GetSqlString
                    // reads the inputs filled in above.
                    string translatedValue = GetSqlString(serverFunctionList);
                    // The column's SQL type comes from the first top-level function's
                    // OutputDataType, not from the view model's DataType.
                    var expressionColumn = new ExpressionColumn
                    {
                        Functions = serverFunctionList,
                        Name = expression.Name,
                        Ordinal = expression.Ordinal,
                        Type = serverFunctionList[0].OutputDataType,
                        TranslatedContent = translatedValue,
                        ExpressionFields = expression.ExpressionFields
                    };
                    expressionList.Add(expressionColumn);
                }
                #endregion
            }
            return expressionList;
        }

        /// <summary>
        /// Gets the SQL string.
        /// </summary>
        /// <param name="functionList">The function list.</param>
        /// <returns>string.</returns>
        /// <exception cref="System.ArgumentException">Exception While fetching the functions for this expression</exception>
        private static string GetSqlString(List<IFunction> functionList)
        {
            var expression = string.Empty;
            // A null or empty list is rejected with ArgumentException rather than producing empty
            // SQL.
            if (functionList == null || functionList.Count < 1)
            {
                throw new ArgumentException("Exception While fetching the functions for this expression");
            }
            // Top-level outputs are joined with no separator, so outputs "A" and "B" give "AB". A
            // function is translated only while its TranslatedOutput is still null or empty.
            foreach (IFunction serverFunction in functionList)
            {
                if (string.IsNullOrEmpty(serverFunction.TranslatedOutput))
                {
                    serverFunction.Translate();
                }
                expression += serverFunction.TranslatedOutput;
            }
            return expression;
        }

        /// <summary>
        /// Processes the arguments.
        /// </summary>
        /// <param name="serverFunction">The server function.</param>
        /// <param name="clientArguments">The client arguments.</param>
        private void ProcessArguments(IFunction serverFunction, Arguments clientArguments)
        {
            // ArgumentType must be an exact FormatTypes member name, matched case-sensitively, as
            // GetViewModelArguments writes it with the "F" format. Any other text makes Enum.Parse
            // throw.
            var formatType = (FormatTypes)Enum.Parse(typeof(FormatTypes), clientArguments.ArgumentType);
            // Old nested expression and function links are cleared and the client's input id is
            // kept on every path, so an input switching from Function to Column drops its old
            // child.
            serverFunction.Inputs[clientArguments.ArgumentName].InputExpression = null;
            serverFunction.Inputs[clientArguments.ArgumentName].InputFunction = null;
            serverFunction.Inputs[clientArguments.ArgumentName].InputId = clientArguments.ArgumentId;
            switch (formatType)
            {
                // Column, Static and Variable copy the raw text only; bracketing and quoting
                // happen later, when the input's value is translated.
                case FormatTypes.Column:
                    serverFunction.Inputs[clientArguments.ArgumentName].FormatType = FormatTypes.Column;
                    serverFunction.Inputs[clientArguments.ArgumentName].Value = clientArguments.ArgumentValue;
                    break;
                // Expression arguments get only the reset above; their FormatType and Value stay
                // as InputDefinition set them.
                case FormatTypes.Expression:
                    break;
                case FormatTypes.Function:
                    // The child is matched by FunctionId, ignoring case. SingleOrDefault throws if
                    // two client functions share that id, and a missing match ends in
                    // ArgumentNullException.
                    Functions innerfunction = AllFunctions.SingleOrDefault(p => p.FunctionId.Equals(clientArguments.ArgumentValue, StringComparison.OrdinalIgnoreCase));
                    if (innerfunction == null || string.IsNullOrEmpty(innerfunction.FunctionId))
                    {
                        throw new ArgumentNullException("serverFunction", "Function not formed correctly. Try again");
                    }
                    // Removing the child keeps the top-level loop in BuildExpressionFromViewModel
                    // from adding it as a separate function. The recursive ProcessFunctions call
                    // then binds the child's own arguments, so nesting of any depth is resolved.
                    AllFunctions.Remove(innerfunction);
                    Functions clientFunction = innerfunction;
                    IFunction childFunction = GetFunctionFromName(clientFunction.FunctionName);
                    childFunction.Inputs = childFunction.InputDefinition;
                    serverFunction.Inputs[clientArguments.ArgumentName].FormatType = FormatTypes.Function;
                    serverFunction.Inputs[clientArguments.ArgumentName].InputFunction = childFunction;
                    ProcessFunctions(childFunction, clientFunction);
                    break;
                case FormatTypes.Static:
                    serverFunction.Inputs[clientArguments.ArgumentName].FormatType = FormatTypes.Static;
                    serverFunction.Inputs[clientArguments.ArgumentName].Value = clientArguments.ArgumentValue;
                    break;
                case FormatTypes.Variable:
                    serverFunction.Inputs[clientArguments.ArgumentName].FormatType = FormatTypes.Variable;
                    serverFunction.Inputs[clientArguments.ArgumentName].Value = clientArguments.ArgumentValue;
                    break;
            }
        }

        /// <summary>
        /// Processes the functions.
        /// </summary>
        /// <param name="serverFunction">The server function.</param>
        /// <param name="clientFunction">The client function.</param>
        private void ProcessFunctions(IFunction serverFunction, Functions clientFunction)
        {
            // Arguments are applied in list order; FunctionArgs must not be null.
            foreach (var clientArguments in clientFunction.FunctionArgs)
            {
                ProcessArguments(serverFunction, clientArguments);
            }
        }

        /// <summary>
        /// Gets the function from name.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        /// <returns>IFunction.</returns>
        private static IFunction GetFunctionFromName(string functionName)
        {
            // Goes through the service proxy so that the registered IFunctionService decides how
            // names map to function objects.
            return FunctionServiceProxy.GetFunctionByFunctionName(functionName);
        }

        public List<Expression> BuildViewModelFromExpressions(List<ExpressionColumn> expressionColumns)
        {
            // Null or empty input yields null rather than an empty list. Each element is converted
            // on its own and may itself come back null.
            if (expressionColumns == null || expressionColumns.Count < 1)
            {
                return null;
            }
            return expressionColumns.Select(BuildViewModelFromExpression).ToList();
        }

        public Expression BuildViewModelFromExpression(ExpressionColumn expressionColumn)
        {
            if (expressionColumn == null)
            {
                return null;
            }
            // A function-based column with no functions cannot be rebuilt, so it yields null
            // instead of a partial view model.
            if (!expressionColumn.IsFreeFlowExpression && (expressionColumn.Functions == null || expressionColumn.Functions.Count < 1))
            {
                return null;
            }
            // ExpressionValue is always copied from TranslatedContent, so the client sees the
            // stored SQL text for both kinds of expression.
            Expression expression = new Expression
            {
                Name = expressionColumn.Name,
                Ordinal = expressionColumn.Ordinal,
                IsFreeFlowExpression = false,
                ExpressionFields = expressionColumn.ExpressionFields,
                ExpressionValue = expressionColumn.TranslatedContent,
                DataType = expressionColumn.Type
            };
            if (expressionColumn.IsFreeFlowExpression)
            {
                expression.FunctionList = null;
                expression.IsFreeFlowExpression = true;
            }
            // Each top-level function is appended, followed depth-first by its nested functions,
            // into one flat FunctionList. For example, Concat(Trim(Username),'@',Trim(Host)) gives
            // Concat, then each Trim as it is reached among Concat's inputs.
            if (!expression.IsFreeFlowExpression && expressionColumn.Functions != null && expressionColumn.Functions.Count > 0)
            {
                expression.FunctionList = new List<Functions>();
                foreach (IFunction serverFunction in expressionColumn.Functions)
                {
                    GetViewModelFunction(expression, serverFunction);
                }
            }

            return expression;
        }

        /// <summary>
        /// Gets the view model function.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="serverFunction">The server function.</param>
        private static void GetViewModelFunction(Expression expression, IFunction serverFunction)
        {
            // The parent is added before its inputs are walked, which keeps parents ahead of
            // children for BuildExpressionFromViewModel.
            var clientFunction = new Functions
            {
                FunctionArgs = new List<Arguments>(),
                FunctionId = serverFunction.InstanceId,
                FunctionName = serverFunction.Name,
                FunctionValue = serverFunction.TranslatedOutput
            };
            expression.FunctionList.Add(clientFunction);
            foreach (KeyValuePair<string, IInput> serverFunctionInput in serverFunction.Inputs)
            {
                GetViewModelArguments(expression, serverFunctionInput.Value, serverFunction, clientFunction);
            }
        }

        /// <summary>
        /// Gets the view model arguments.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="iInput">The i input.</param>
        /// <param name="serverFunction">The server function.</param>
        /// <param name="clientFunction">The client function.</param>
        private static void GetViewModelArguments(Expression expression, IInput iInput, IFunction serverFunction, Functions clientFunction)
        {
            // Null inputs produce no argument. ArgumentType and ViewElementType both receive the
            // enum member name.
            if (iInput != null)
            {
                var dd = serverFunction.InstanceId;
                var argument = new Arguments
                {
                    FunctionId = dd,
                    ArgumentId = iInput.InputId,
                    ArgumentName = iInput.Name,
                    ArgumentType = iInput.FormatType.ToString(ExpressionConstants.EnumFormat),
                    ArgumentValue = null,
                    ViewElementType = iInput.FormatType.ToString(ExpressionConstants.EnumFormat)
                };
                // A nested function is linked by its InstanceId, the value ProcessArguments later
                // matches against FunctionId. The child is appended to the flat list right after
                // this argument is recorded.
                if (iInput.InputFunction != null)
                {
                    argument.ArgumentValue = iInput.InputFunction.InstanceId;
                    clientFunction.FunctionArgs.Add(argument);
                    AddViewModelFunction(expression, iInput.InputFunction);
                }
                else
                {
                    // Non-function inputs send their raw Value, not translated SQL.
                    argument.ArgumentValue = iInput.Value;
                    clientFunction.FunctionArgs.Add(argument);
                }
            }
        }

        /// <summary>
        /// Adds the view model function.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="serverFunction">The server function.</param>
        private static void AddViewModelFunction(Expression expression, IFunction serverFunction)
        {
            // Same shape as GetViewModelFunction but tolerates a null function. Recursion through
            // GetViewModelArguments continues until no input has an InputFunction.
            if (serverFunction != null)
            {
                var clientFunction = new Functions
                {
                    FunctionId = serverFunction.InstanceId,
                    FunctionName = serverFunction.Name,
                    FunctionValue = serverFunction.TranslatedOutput,
                    FunctionArgs = new List<Arguments>()
                };
                expression.FunctionList.Add(clientFunction);
                foreach (KeyValuePair<string, IInput> serverFunctionInput in serverFunction.Inputs)
                {
                    GetViewModelArguments(expression, serverFunctionInput.Value, serverFunction, clientFunction);
                }
            }
        }
    }
}
