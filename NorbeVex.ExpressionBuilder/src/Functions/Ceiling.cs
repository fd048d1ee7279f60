using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Inputs;

namespace NorbeVex.ExpressionBuilder.Functions
{
    /// <summary>
    /// Holds information and can translate the CEILING Function
    /// </summary>
    public class Ceiling : IFunction
    {
        /// <summary>
        /// Holds the input constant
        /// </summary>
        public const string Input0 = "numeric_expression ";

        /// <summary>
        /// Gets or sets the Function Id.
        /// </summary>
        /// <value>The function id.</value>
        public string FunctionId
        {
            get { return "6117066E-4E2D-4A75-A903-089240A88795"; }
        }

        /// <summary>
        /// Gets or sets the Instance Id.
        /// </summary>
        /// <value>The instance id.</value>
        public string InstanceId { get; private set; }

        /// <summary>
        /// Gets or sets the Function Name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return "Ceiling"; }
        }

        /// <summary>
        /// Gets or sets the Function Description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return "Returns the smallest integer greater than or equal to the specified numeric expression."; }
        }

        /// <summary>
        /// Gets or sets the function syntax.
        /// </summary>
        /// <value>The function syntax.</value>
        public string FunctionSyntax
        {
            get { return string.Format("CEILING({0})", Input0); }
        }

        /// <summary>
        /// Gets or sets the input definition.
        /// This supplies information on the inputs for the function. The function Definition internally defines the amount of inputs and their types.
        /// </summary>
        /// <value>The input definition.</value>
        public Dictionary<string, IInput> InputDefinition { get; private set; }

        /// <summary>
        /// Holds the translated output
        /// </summary>
        /// <value>The translated output.</value>
        public string TranslatedOutput { get; set; }

        /// <summary>
        /// Holds the inputs to the Function (Set by the Serialization Helper during translations)
        /// </summary>
        public Dictionary<string, IInput> Inputs { get; set; }

        /// <summary>
        /// Holds the expected Result type
        /// </summary>
        public SqlDbType OutputDataType
        {
            // The output is declared as Int even though the input is declared as Decimal.
            get { return SqlDbType.Int; }
        }

        /// <summary>
        /// Translates this instance.
        /// </summary>
        public void Translate()
        {
            ValidateInput();

            //Format - CEILING(table.column/wrapped values)
            TranslatedOutput = string.Format("CEILING({0})", Inputs[Input0].GetInputValue() ?? "null");
        }

        /// <summary>
        /// Sorts the inputs by ordinal.
        /// </summary>
        /// <returns>A dictionary of inputs sorted by Ordinal</returns>
        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            // ToDictionary puts entries in a new dictionary, and in practice Dictionary keeps
            // insertion order when nothing is removed, so a caller can read the inputs back in
            // ordinal order.
            return Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        /// <summary>
        /// Validates the input.
        /// </summary>
        /// <exception cref="NorbeVex.ExpressionBuilder.Inputs.InvalidInputException">No Inputs Found for <name> function to Translate</exception>
        public void ValidateInput()
        {
            // Only an empty or null Inputs is rejected; a dictionary that lacks Input0 passes this
            // check and then throws KeyNotFoundException in Translate.
            if (Inputs == null || Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ceiling" /> class.
        /// </summary>
        public Ceiling()
        {
            InputDefinition = new Dictionary<string, IInput>
            {
                { Input0, new Input {InputId = Guid.NewGuid().ToString(), Name=Input0, DataType = SqlDbType.Decimal, FormatType=FormatTypes.Variable, Ordinal = 0 } },
            };
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
