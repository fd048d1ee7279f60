using System;
using System.Data;
using System.Globalization;
using NorbeVex.ExpressionBuilder.Functions;

namespace NorbeVex.ExpressionBuilder.Inputs
{
    /// <summary>
    /// Holds type of input which can be passed to a function
    /// </summary>
    [Serializable]
    public class Input : IInput
    {
        /// <summary>
        /// Gets or sets name of the <see cref="IInput"/>
        /// </summary>
        public string Name { get; set; }

        #region new input properties

        /// <summary>
        /// Gets or sets data type of the <see cref="IInput"/>. We are getting this data type from
        /// Data dictionary through reporting API
        /// </summary>
        /// <remarks>
        /// <para>This should be resolved dynamically</para>
        /// <para>This can be either derived from an input which is the column for a function, if none of the input
        /// is a column for the function, it can be default to varchar in the expression level or the 
        /// UI can prompt for this value or not given</para>
        /// </remarks>
        public SqlDbType DataType { get; set; }

        /// <summary>
        /// Determines what kind of an input either a static value/column/variable/nested function
        /// </summary>
        public FormatTypes FormatType { get; set; }

        /// <summary>
        /// Gets or sets the value of the <see cref="IInput"/>
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Holds nested function(child function for an expression
        /// ex: Concatenated(Trim(Username),'@',Trim(Host)))
        /// InputFunction = Trim(Username)
        /// </summary>
        public IFunction InputFunction { get; set; }

        /// <summary>
        /// Holds nested function(child function for an expression
        /// ex: Concat(Trim(Username),'@',Trim(Host)))
        /// InputFunction = ArithmeticExpression(Input1-Input2+Input3)
        /// </summary>
        public Expression InputExpression { get; set; }

        /// <summary>
        /// Ordinal of the input parameter
        /// </summary>
        public int Ordinal { get; set; }
        #endregion

        /// <summary>
        /// input identifier
        /// </summary>
        public string InputId { get; set; }


        /// <summary>
        /// Gets the input value.
        /// </summary>
        /// <returns>System.String.</returns>      
        public string GetInputValue()
        {
            string retVal;
            switch (FormatType)
            {
                case FormatTypes.Column:
                    retVal = Value;
                    // A dotted name without brackets is split and bracketed, e.g. "Orders.Total"
                    // becomes "[Orders].[Total]". Values that already contain a bracket are left
                    // as they are.
                    if (retVal.Contains(".") && !retVal.Contains("["))
                    {
                        var c = retVal.Split('.');
                        retVal = String.Format(@"[{0}].[{1}]", c[0], c[1]);
                    }
                    break;
                case FormatTypes.Static:
                    switch (DataType)
                    {
                        case SqlDbType.VarChar:
                        case SqlDbType.NVarChar:
                        case SqlDbType.Char:
                        case SqlDbType.NChar:
                        case SqlDbType.Text:
                        case SqlDbType.NText:
                        case SqlDbType.DateTime:
                            // Text and date values are quoted with embedded quotes doubled, e.g.
                            // O'Brien becomes 'O''Brien'. A null value formats as ''.
                            retVal = String.Format(@"'{0}'", Value == null ? null : Value.Replace("'", "''"));
                            break;
                        default:
                            decimal number;
                            // Other types pass through unquoted when they parse as an
                            // invariant-culture decimal, e.g. "1.5e3". Anything else is quoted,
                            // e.g. "1,5" becomes '1,5'. A null value stays null.
                            retVal = Value == null || decimal.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                                ? Value
                                : String.Format(@"'{0}'", Value.Replace("'", "''"));
                            break;
                    }
                    break;
                case FormatTypes.Variable:
                    retVal = Value;
                    break;
                case FormatTypes.Function:
                    // The nested function is translated again each time this input is read.
                    InputFunction.Translate();
                    retVal = InputFunction.TranslatedOutput;
                    break;
                case FormatTypes.Expression:
                    throw new InvalidOperationException("Not yet supported");
                default:
                    // An unrecognised format returns Value unchanged.
                    retVal = Value;
                    break;
            }
            return retVal;
        }
    }

    /// <summary>
    /// Provides the standard exception constructors, including the protected one used for
    /// serialization.
    /// </summary>
    [Serializable]
    public class InvalidInputException : Exception
    {
        public InvalidInputException()
        {
        }

        public InvalidInputException(string message) : base(message)
        {
        }

        public InvalidInputException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected InvalidInputException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
