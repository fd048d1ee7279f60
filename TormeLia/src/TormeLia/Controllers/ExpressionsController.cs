/*
 * An MVC controller exposes POST endpoints that return JSON: listing the available functions (all
 * of them or filtered by SQL return type), fetching one function definition, and turning
 * expression view models into expression columns. Both listing actions go through the private
 * GetFunctions helper, which chooses which FunctionServiceProxy call to make. Empty input and
 * empty results come back as a JSON object holding only a Message string, not as an HTTP error
 * status.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Helpers;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceProxies;
using NorbeVex.ExpressionBuilder.ViewModels;
using Expression = NorbeVex.ExpressionBuilder.ViewModels.Expression;
using NorbeVex.View;
#endregion

namespace TormeLia.Controllers
{
    public class  ExpressionsController : CelloController
    {
        /// <summary>
        /// Gets all regular functions.
        /// </summary>
        [HttpPost]
        public JsonResult GetAllFunctions()
        {            
            // Passing null sends the helper down its all-functions branch.
            Dictionary<string, IFunction> functionList = GetFunctions(null);
            
            // A null or empty dictionary is treated as a failure, so the client never receives an
            // empty function map.
            return (functionList !=null && functionList.Count >=1)? Json(functionList) : Json(new {Message ="Exception occured while fetching the functions"});
        }

        /// <summary>
        /// Gets the function definition.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        [HttpPost]
        public JsonResult GetFunctionDefinition(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
                return Json(new { Message = "Invalid Function Name" });
            return Json(FunctionServiceProxy.GetFunctionByFunctionName(functionName));
        }

        /// <summary>
        /// Manages the expression.
        /// </summary>
        /// <param name="expressions">List of expressions</param>
        [HttpPost]
        public JsonResult ManageExpressions(List<Expression> expressions)
        {
            // A null or empty list stops the request before the builder runs.
            if(expressions == null || expressions.Count <1)
                return Json(new {Message ="No expressions received"});

            var expressionList = new List<ExpressionColumn>();
            // This loop only validates the input. Free-flow expressions may have no functions, but
            // the first other expression with no functions fails the whole request. For example,
            // with A (free-flow, no functions) and B (no functions), the message names B.
            foreach (var expression in expressions)
            {
                //Check whether the expression is freeflowexpression
                if(expression.IsFreeFlowExpression)
                    continue;

                var functions =expression.FunctionList;

                if (functions == null || functions.Count <1)
                    return Json(new { Message = string.Format(CultureInfo.InvariantCulture,"No Functions Received for the expression {0}", expression.Name) });
            }
            var expressionManager = new ExpressionManager();
            try
            {
                // The builder receives the full list, including the free-flow expressions that the
                // loop skipped.
                var expressionColumns = expressionManager.BuildExpressionFromViewModel(expressions);
                if (expressionColumns != null && expressionColumns.Count > 0)
                {
                    expressionList.AddRange(expressionColumns);
                }
            }
            catch (ArgumentException argumentException)
            {

                // Both catch blocks return the same message format, so a client cannot tell an
                // ArgumentException from any other exception.
                return Json(new { Message = string.Format(CultureInfo.InvariantCulture, "The exception {0} occured while processing functions", argumentException.Message) });
            }
            catch (Exception ex)
            {
                return Json(new { Message = string.Format(CultureInfo.InvariantCulture,"The exception {0} occured while processing functions", ex.Message) });
            }

            // The projection limits the serialized output to these six properties of each column.
            var result =expressionList.Select(e => new  { e.Name, e.Ordinal, e.TranslatedContent, e.Type, e.ExpressionFields,e.IsFreeFlowExpression });
            return Json(result);
        }

        /// <summary>
        /// Gets the functions by return type.
        /// </summary>
        /// <param name="returnType">Type of the return.</param>
        [HttpPost]
        public JsonResult GetFunctionsByType(string returnType)
        {
            Dictionary<string, IFunction> functionList = GetFunctions(returnType);

            return (functionList != null && functionList.Count >=1) ? Json(functionList) : Json(new { Message = "No matching functions found" });
        }
        private static Dictionary<string, IFunction> GetFunctions(string returnType)
        {
            // An empty string is treated like null, so GetFunctionsByType("") returns every
            // function.
            if (string.IsNullOrEmpty(returnType))
            {
                return FunctionServiceProxy.GetAllFunctions();
                
            }
            else
            {
                // Enum.Parse is case-sensitive here. "Int" gives SqlDbType.Int, while "int" throws
                // ArgumentException, and no action in this controller catches that exception.
                var r = (SqlDbType) Enum.Parse(typeof (SqlDbType), returnType);
                return FunctionServiceProxy.GetFunctionsByReturnType(r);
            }
        }
    }
}
