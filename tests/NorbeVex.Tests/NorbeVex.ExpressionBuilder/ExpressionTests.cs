/*
 * Expressions are built as the expression screen would build them: view models holding a flat list
 * of functions whose arguments are static text, columns, or references to other functions. The
 * tests check ExpressionManager's SQL text and result type, its rejection of bad input, and a
 * serialization round trip. The static constructor registers FunctionService in ServiceLocator
 * before any test runs.
 */
using System.Collections.Generic;
using System.Data;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Helpers;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.ExpressionBuilder.Services;
using NorbeVex.ExpressionBuilder.ViewModels;
using NorbeVex.Library;
using Xunit;
using Expression = NorbeVex.ExpressionBuilder.ViewModels.Expression;

namespace NorbeVex.Tests.ExpressionBuilder
{
    /// <summary>
    /// Expressions built from the expression screen's view model: the functions come from the
    /// shipped function map through the function service, and translate into SQL.
    /// </summary>
    public class ExpressionTests
    {
        static ExpressionTests()
        {
            // A static constructor runs once, before the type is first used, so the registration
            // is in place for every test.
            ServiceLocator.RegisterInstance(typeof(IFunctionService), new FunctionService());
        }

        private static Arguments Arg(string name, FormatTypes type, string value)
        {
            // ArgumentId repeats the name, and the type is carried as the enum member's name
            // string.
            return new Arguments { ArgumentName = name, ArgumentType = type.ToString(), ArgumentValue = value, ArgumentId = name };
        }

        /// <summary>
        /// The top function, f1, is a DateDiff. Its third argument is the static GETDATE() or, when
        /// an inner function is given, a reference to that function's FunctionId. Inner functions
        /// are appended to the same flat list, so a parent points to its children by id instead of
        /// nesting them.
        /// </summary>
        private static Expression DateDiffOf(string datepart, params Functions[] inner)
        {
            var functions = new List<Functions>
            {
                new Functions
                {
                    FunctionId = "f1", FunctionName = "DateDiff",
                    FunctionArgs = new List<Arguments>
                    {
                        Arg(DateDiff.Input0, FormatTypes.Static, datepart),
                        Arg(DateDiff.Input1, FormatTypes.Column, "Orders.OrderDate"),
                        inner.Length > 0 ? Arg(DateDiff.Input2, FormatTypes.Function, inner[0].FunctionId) : Arg(DateDiff.Input2, FormatTypes.Static, "GETDATE()")
                    }
                }
            };
            functions.AddRange(inner);
            return new Expression { Name = "Age", Ordinal = 1, FunctionList = functions };
        }

        [Fact]
        public void ExpressionFromTheScreenTranslatesItsFunctionsToSql()
        {
            var columns = new ExpressionManager().BuildExpressionFromViewModel(new List<Expression> { DateDiffOf("day") });

            // Orders.OrderDate is bracketed part by part as [Orders].[OrderDate], and the spacing
            // in the expected text must match exactly. DateDiff yields an Int column.
            Assert.Equal("DATEDIFF (day , [Orders].[OrderDate] , GETDATE()  ) ", columns[0].TranslatedContent);
            Assert.Equal(SqlDbType.Int, columns[0].Type);
        }

        [Fact]
        public void FunctionArgumentIsTranslatedInsideItsParent()
        {
            var year = new Functions
            {
                FunctionId = "f2", FunctionName = "Dateadd",
                FunctionArgs = new List<Arguments>
                {
                    Arg(Dateadd.Input0, FormatTypes.Static, "month"),
                    Arg(Dateadd.Input1, FormatTypes.Static, "2"),
                    Arg(Dateadd.Input2, FormatTypes.Column, "Orders.ShipDate")
                }
            };

            var columns = new ExpressionManager().BuildExpressionFromViewModel(new List<Expression> { DateDiffOf("year", year) });

            // The referenced Dateadd is translated in place of its argument and wrapped in CONVERT
            // to VARCHAR with style 101, which is mm/dd/yyyy.
            Assert.Equal("DATEDIFF (year , [Orders].[OrderDate] ,  CONVERT(VARCHAR,DATEADD(month , 2 , [Orders].[ShipDate]  ) ,101)   ) ", columns[0].TranslatedContent);
        }

        [Fact]
        public void UnknownDatePartIsRejected()
        {
            // A datepart that DateDiff does not accept makes the translation throw
            // InvalidInputException.
            Assert.Throws<InvalidInputException>(() => new ExpressionManager().BuildExpressionFromViewModel(new List<Expression> { DateDiffOf("fortnight") }));
        }

        [Fact]
        public void FreeFlowExpressionKeepsItsTextAndNoFunctions()
        {
            var columns = new ExpressionManager().BuildExpressionFromViewModel(new List<Expression>
            {
                new Expression { Name = "Total", IsFreeFlowExpression = true, ExpressionValue = "Price * Qty", DataType = SqlDbType.Decimal }
            });

            // Free-flow text passes through unchanged, and no function list is built.
            Assert.Equal("Price * Qty", columns[0].TranslatedContent);
            Assert.Null(columns[0].Functions);
        }

        [Fact]
        public void FunctionServiceOffersTheMappedFunctionsByReturnType()
        {
            var service = new FunctionService();

            // The mapped set holds twelve functions, and a lookup by an unknown name returns null
            // rather than throwing.
            Assert.Equal(12, service.GetAllFunctions().Count);
            Assert.Contains(service.GetFunctionsByReturnType(SqlDbType.Int).Values, f => f.Name == "DateDiff");
            Assert.Null(service.GetFunctionByFunctionName("NoSuchFunction"));
        }

        [Fact]
        public void StoredExpressionsReadBackWithTheirFunctions()
        {
            var columns = new ExpressionManager().BuildExpressionFromViewModel(new List<Expression> { DateDiffOf("day") });
            var helper = new SerializationHelper();

            // The name, the translated text and the first function's name survive the round trip
            // through SerializationHelper.
            var read = helper.DeserializeExpressions(helper.SerializeObject(columns));

            Assert.Equal("Age", read[0].Name);
            Assert.Equal(columns[0].TranslatedContent, read[0].TranslatedContent);
            Assert.Equal("DateDiff", read[0].Functions[0].Name);
        }
    }
}
