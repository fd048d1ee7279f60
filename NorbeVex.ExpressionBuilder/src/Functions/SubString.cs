/*
 * Renders a three-argument SUBSTRING call as SQL text. The constructor defines value, start and
 * length inputs with ordinals 0, 1 and 2, and sets the description and syntax text. A caller fills
 * Inputs, and Translate validates them, reorders Inputs by ordinal and joins their values into
 * TranslatedOutput.
 */
using NorbeVex.ExpressionBuilder.Inputs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace NorbeVex.ExpressionBuilder.Functions
{
    public class SubString : IFunction
    {
        /// <summary>
        /// The Ordinal set in the constructor, not these names, decides the argument order in the
        /// output.
        /// </summary>
        public const string Input0 = "value_expression";
        public const string Input1 = "start_expression";
        public const string Input2 = "length_expression";

        public string FunctionId
        {
            get
            {
                return "E2E6A504-FC0C-4856-90FC-EE4A5D147CA6";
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
                return "SubString";
            }
        }

        public string Description
        {
            get; private set;
        }

        public string FunctionSyntax
        {
            get; private set;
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
            // Replaces Inputs with the copy built in ascending Ordinal; the loop below lists the
            // arguments from it.
            Inputs = SortInputsByOrdinal();
            string result = "SUBSTRING (";
            foreach (KeyValuePair<string, IInput> entry in Inputs)
            {
                // A null input value becomes the literal null, so the SQL still gets an argument
                // in that position.
                string input = entry.Value.GetInputValue() ?? "null";
                result += string.Format("{0} , ", input);
            }
            // Trim must run first because each separator ends in a space, which leaves the comma
            // last for TrimEnd. For values a, 1 and 3, SUBSTRING (a , 1 , 3 , becomes SUBSTRING (a
            // , 1 , 3 before the closing text is appended.
            result = result.Trim().TrimEnd(',');
            result += " ) ";
            TranslatedOutput = result;
        }

        /// <summary>
        /// OrderBy is stable, so equal Ordinal values keep their existing enumeration order.
        /// </summary>
        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            // Sort inputs by ordinal
            return Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        public void ValidateInput()
        {
            // Validate inputs
            if (Inputs == null || Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate",Name));
            }
        }

        public SubString()
        {
            InputDefinition = new Dictionary<string, IInput>() {
                { Input0,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input0,FormatType=FormatTypes.Variable,Ordinal=0,DataType=SqlDbType.VarChar}},
                { Input1,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input1,FormatType=FormatTypes.Variable,Ordinal=1,DataType=SqlDbType.Int}},
                { Input2,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input2,FormatType=FormatTypes.Variable,Ordinal=2,DataType=SqlDbType.Int}}};
            // Description and syntax are set once here rather than computed on each get. The
            // syntax reads SUBSTRING (value_expression,start_expression,length_expression).
            FunctionSyntax = string.Format("SUBSTRING ({0},{1},{2})", Input0, Input1, Input2);
            Description = "Returns part of a character, binary, text or expression.";
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
