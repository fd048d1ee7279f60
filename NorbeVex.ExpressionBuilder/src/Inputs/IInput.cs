using NorbeVex.ExpressionBuilder.Functions;
using System;
using System.Data;

namespace NorbeVex.ExpressionBuilder.Inputs
{
    /// <summary>
    /// Input types
    /// </summary>
    [Serializable]
    public enum FormatTypes
    {
        /// <summary>
        /// Table column
        /// </summary>
        Column = 0,

        /// <summary>
        /// constant value 
        /// </summary>
        Static,

        /// <summary>
        /// function as input
        /// </summary>
        Function,

        /// <summary>
        /// expression translated as sub-query
        /// </summary>
        Expression,

        /// <summary>
        /// Temporary table
        /// </summary>
        Variable
    }

    /// <summary>
    /// Model an Input for an function
    /// </summary>
    public interface IInput
    {
        /// <summary>
        /// Unique input id
        /// </summary>
        string InputId { get; set; }

        /// <summary>
        /// Name of the Input
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Data type
        /// </summary>
        SqlDbType DataType { get; set; }

        /// <summary>
        /// FormatType
        /// </summary>
        FormatTypes FormatType { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Input function
        /// </summary>
        IFunction InputFunction { get; set; }

        /// <summary>
        /// Expression as input
        /// </summary>
        Expression InputExpression { get; set; }

        /// <summary>
        /// Ordinal number of the input
        /// </summary>
        int Ordinal { get; set; }

        /// <summary>
        /// Gets the input parameter decorated based on the format type
        /// </summary>
        string GetInputValue();

    }
}
