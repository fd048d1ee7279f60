/*
 * Drives ExpressionsController.ManageExpressions directly with posted expression lists and reads
 * the JsonResult it returns. The static constructor registers a FunctionService once, before any
 * test, so the controller can resolve IFunctionService. DateDiff builds a one-function expression
 * whose date part the tests vary. Member reads result properties by reflection, since the tests
 * never name the result's type. One test checks the columns that come back, in posted order; the
 * other checks the messages for a function-less expression and for a failing build.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.ExpressionBuilder.Services;
using NorbeVex.ExpressionBuilder.ViewModels;
using NorbeVex.Library;
using TormeLia.Controllers;
using Xunit;
using Expression = NorbeVex.ExpressionBuilder.ViewModels.Expression;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// The expression screen's ManageExpressions: the expressions the screen posts, checked and
    /// built into SQL columns (the function service needs no licence).
    /// </summary>
    public class ExpressionsControllerTests
    {
        static ExpressionsControllerTests()
        {
            // Runs once for the class, before its first test, so every test shares this one
            // registered instance.
            ServiceLocator.RegisterInstance(typeof(IFunctionService), new FunctionService());
        }

        private static Expression DateDiff(string name, string datepart)
        {
            return new Expression
            {
                Name = name,
                FunctionList = new List<Functions>
                {
                    new Functions
                    {
                        // Only the name and date part differ between calls. The column argument is
                        // given as Table.Column and comes back bracketed per part:
                        // Orders.OrderDate becomes [Orders].[OrderDate].
                        FunctionId = "f1", FunctionName = "DateDiff",
                        FunctionArgs = new List<Arguments>
                        {
                            new Arguments { ArgumentId = "a0", ArgumentName = NorbeVex.ExpressionBuilder.Functions.DateDiff.Input0, ArgumentType = FormatTypes.Static.ToString(), ArgumentValue = datepart },
                            new Arguments { ArgumentId = "a1", ArgumentName = NorbeVex.ExpressionBuilder.Functions.DateDiff.Input1, ArgumentType = FormatTypes.Column.ToString(), ArgumentValue = "Orders.OrderDate" },
                            new Arguments { ArgumentId = "a2", ArgumentName = NorbeVex.ExpressionBuilder.Functions.DateDiff.Input2, ArgumentType = FormatTypes.Static.ToString(), ArgumentValue = "GETDATE()" }
                        }
                    }
                }
            };
        }

        private static object Member(object data, string name)
        {
            // GetProperty returns null for a missing name, so a misspelt member fails with a
            // NullReferenceException rather than an assertion message.
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void Posted_expressions_come_back_as_sql_columns()
        {
            var result = new ExpressionsController().ManageExpressions(new List<Expression>
            {
                DateDiff("Age", "day"),
                new Expression { Name = "Total", IsFreeFlowExpression = true, ExpressionValue = "Price * Qty", DataType = SqlDbType.Decimal }
            });

            var columns = ((IEnumerable)result.Data).Cast<object>().ToList();
            Assert.Equal(new[] { "Age", "Total" }, columns.Select(c => (string)Member(c, "Name")));
            // The exact spacing is compared, including the two spaces before the closing
            // parenthesis and the trailing space.
            Assert.Equal("DATEDIFF (day , [Orders].[OrderDate] , GETDATE()  ) ", Member(columns[0], "TranslatedContent"));
            Assert.Equal(true, Member(columns[1], "IsFreeFlowExpression"));
        }

        [Fact]
        public void One_expression_without_functions_rejects_them_all_and_a_build_error_is_told()
        {
            var controller = new ExpressionsController();

            JsonResult missing = controller.ManageExpressions(new List<Expression> { DateDiff("Age", "day"), new Expression { Name = "Empty" } });
            // The unknown date part fortnight makes the build throw, and the controller answers
            // with a message instead of letting the exception escape.
            JsonResult failed = controller.ManageExpressions(new List<Expression> { DateDiff("Age", "fortnight") });

            Assert.Equal("No Functions Received for the expression Empty", Member(missing.Data, "Message"));
            Assert.StartsWith("The exception ", (string)Member(failed.Data, "Message"));
            Assert.EndsWith(" occured while processing functions", (string)Member(failed.Data, "Message"));
        }
    }
}
