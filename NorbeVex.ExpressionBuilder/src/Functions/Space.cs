/*
 * Renders a SPACE call as SQL text from a single integer input. The constructor records the
 * expected input in InputDefinition. Translate checks that Inputs is non-empty and formats the
 * value stored under Input0 into TranslatedOutput.
 */
using NorbeVex.ExpressionBuilder.Inputs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Space : IFunction
    {
        /// <summary>
        /// Key under which Translate looks up the argument in Inputs, and the name shown in
        /// FunctionSyntax as SPACE ( integer_expression ).
        /// </summary>
        public const string Input0 = "integer_expression";

        public string FunctionId
        {
            get
            {
                return "D2EBA352-9C3E-4D3B-B710-B2AA2BEE8B35";
            }
        }

        public string InstanceId
        {
            get; private set;
        }
        public string Name
        {
            get
            {
                return "Space";
            }
        }

        public string Description
        {
            get
            {

                return "Returns a string of repeated spaces.";
            }
        }

        public string FunctionSyntax
        {
            get
            {

                return string.Format("SPACE ( {0} )", Input0);
            }
        }

        public Dictionary<string, IInput> InputDefinition
        {
            get; private set;
        }

        public string TranslatedOutput
        {
            get; set;
        }

        public Dictionary<string, IInput> Inputs
        {
            get; set;
        }

        public SqlDbType OutputDataType
        {
            get
            {
                return SqlDbType.VarChar;
            }
        }

        public void Translate()
        {
            ValidateInput();
            // Inputs must contain the Input0 key, otherwise the indexer throws
            // KeyNotFoundException. A null value is formatted as empty text, producing SPACE().
            TranslatedOutput = string.Format("SPACE({0})", Inputs[Input0].GetInputValue());
        }

        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            // Sort inputs by ordinal
            return InputDefinition;
        }

        public void ValidateInput()
        {
            // Validate inputs
            if (Inputs == null || Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }

        }

        /// <summary>
        /// Each instance gets new GUIDs for InstanceId and the input's InputId; FunctionId is the
        /// same fixed string for every Space.
        /// </summary>
        public Space()
        {
            InputDefinition = new Dictionary<string, IInput>() {
                {Input0 ,new Input(){InputId=Guid.NewGuid().ToString(),DataType=SqlDbType.Int,FormatType=FormatTypes.Variable,Name=Input0,Ordinal=0}}};
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
