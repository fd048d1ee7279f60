using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Inputs;

namespace NorbeVex.ExpressionBuilder.Functions
{
    /// <summary>
    /// Holds information about the Concatenation function
    /// This function Adds two expressions. Usually used to Concatenate strings.
    /// </summary>
    public class Concatenate : IFunction
    {
        /// <summary>
        /// Holds the input constants
        /// </summary>
        public const string Input0 = "Expression_1";

        /// <summary>
        /// Holds the input constants
        /// </summary>
        public const string Input1 = "Expression_2";

        /// <summary>
        /// Gets or sets the Function Id.
        /// </summary>
        /// <value>The function id.</value>
        public string FunctionId
        {
            get { return "24A07654-973E-4699-B22C-4920771B8BDC"; }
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
            get { return "Concatenate"; }
        }

        /// <summary>
        /// Gets or sets the Function Description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return "An operator in a string expression that concatenates two or more character or binary strings, columns, or a combination of strings and column names into one expression"; }
        }

        /// <summary>
        /// Gets or sets the function syntax.
        /// </summary>
        /// <value>The function syntax.</value>
        public string FunctionSyntax
        {
            get { return string.Format("{0}+{1}", Input0, Input1); }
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
            get { return SqlDbType.VarChar; }
        }

        public void Translate()
        {
            ValidateInput();
            // Inputs is replaced by the sorted copy, so after Translate it no longer refers to the
            // same dictionary as InputDefinition.
            Inputs = SortInputsByOrdinal(); //Get the Inputs in the Order of their Ordinal Positions
            //Format - abc + def
            string input = string.Empty;
            foreach (KeyValuePair<string, IInput> item in Inputs)
            {
                // A null input value becomes the SQL keyword null, and in SQL concatenating with
                // null gives null under the default settings.
                string value = item.Value.GetInputValue() ?? "null";
                // Each value is followed by " + ", so the trailing separator is cut off below.
                input += string.Format("{0} + ", value);
            }
            // Example: "a + b + " is trimmed to "a + b +", then the trailing plus is removed to
            // give "a + b ", which still ends with a space.
            input = input.Trim().TrimEnd('+');
            TranslatedOutput = input;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Concatenate" /> class.
        /// </summary>
        public Concatenate()
        {
            // Ordinals 0 and 1 set the order of the operands in the output, whatever order the
            // dictionary holds them in.
            InputDefinition = new Dictionary<string, IInput>
            {
                { Input0, new Input {InputId = Guid.NewGuid().ToString(), Name=Input0, FormatType = FormatTypes.Variable, Ordinal = 0, DataType = SqlDbType.VarChar} },
                { Input1, new Input {InputId = Guid.NewGuid().ToString(), Name=Input1, FormatType = FormatTypes.Variable, Ordinal = 1, DataType = SqlDbType.VarChar} }
            };
            InstanceId = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Sorts the inputs by ordinal.
        /// </summary>
        /// <returns>A dictionary of inputs sorted by Ordinal</returns>
        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            return Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        /// <summary>
        /// Validates the input.
        /// </summary>
        /// <exception cref="NorbeVex.ExpressionBuilder.Inputs.InvalidInputException">No Inputs Found for <name> function to Translate</exception>
        public void ValidateInput()
        {
            // Only an empty or null Inputs is rejected; one input alone is translated to just that
            // value with no plus sign.
            if (Inputs == null || Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }
    }
}
