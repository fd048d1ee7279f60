using NorbeVex.ExpressionBuilder.Inputs;
using System.Collections.Generic;
using System.Data;

namespace NorbeVex.ExpressionBuilder.Functions
{
    /// <summary>
    /// Models an expression function
    /// </summary>
    public interface IFunction
    {
        /// <summary>
        /// Function Id
        /// </summary>
        string FunctionId { get; }

        /// <summary>
        /// Instance Id
        /// </summary>
        string InstanceId { get; }

        /// <summary>
        /// Gets the name of the function
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of function
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the function syntax
        /// </summary>
        string FunctionSyntax { get;}

        /// <summary>
        /// Gets the inputs definition
        /// </summary>
        Dictionary<string, IInput> InputDefinition { get; }

        /// <summary>
        /// Gets or sets the translated output
        /// </summary>
        string TranslatedOutput { get; set; }

        /// <summary>
        /// Gets or sets the inputs
        /// </summary>
        Dictionary<string, IInput> Inputs { get; set; }

        /// <summary>
        /// Gets the output data type
        /// </summary>
        SqlDbType OutputDataType { get; }

        /// <summary>
        /// Translates the entity to it's data representation
        /// </summary>
        void Translate();

        /// <summary>
        /// Sorts the inputs
        /// </summary>
        /// <returns> inputs as a list </returns>
        Dictionary<string, IInput> SortInputsByOrdinal();

        /// <summary>
        /// Validates inputs
        /// </summary>
        void ValidateInput();
     }
}
