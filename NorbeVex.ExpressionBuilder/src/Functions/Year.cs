/*
 * Renders a year-of-date call as SQL text. A caller fills Inputs, and Translate checks that it is
 * non-empty and swaps in an ordinal-sorted copy. It then wraps every input value in YEAR ( ... )
 * and stores the result in TranslatedOutput. InputDefinition only describes the expected DateTime
 * input.
 */
using NorbeVex.ExpressionBuilder.Inputs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Year : IFunction
    {
        /// <summary>
        /// A static property rather than a constant, returning the same text on each call. It keys
        /// the input definition and fills the syntax string.
        /// </summary>
        public static string Input0
        {
            get
            {
                return "Date";
            }
        }

        public string FunctionId
        {
            get
            {
                return "4B9E2565-6C3B-4316-8506-DDF4B43B86DE";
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
                return "Year";
            }
        }

        public string Description
        {
            get
            {

                return "Returns an integer that represents the year of the specified date.";
            }
        }

        public string FunctionSyntax
        {
            get
            {
                // Uses Name, so the syntax reads Year ( Date ) in mixed case, while Translate
                // emits upper-case YEAR.
                return string.Format("{0} ( {1} )", Name, Input0);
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
                return SqlDbType.Int;
            }
        }

        public void Translate()
        {
            ValidateInput();
            Inputs = SortInputsByOrdinal();
            string result = "YEAR (";
            foreach (KeyValuePair<string, IInput> entry in Inputs)
            {
                string input = entry.Value.GetInputValue();
                // A null value formats as empty text, so one null input gives YEAR ( ).
                result += string.Format("{0} ,", input);
            }
            // Strips the final separator: YEAR (d , turns into YEAR (d so appending the
            // parenthesis gives YEAR (d ).
            result = result.Trim().TrimEnd(',');
            result += ")";
            TranslatedOutput = result;
        }

        /// <summary>
        /// OrderBy is stable, so equal Ordinal values keep their existing order. A null entry in
        /// Inputs makes the key selector throw.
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
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }

        /// <summary>
        /// Every instance gets fresh GUIDs for InstanceId and its input's InputId, while FunctionId
        /// stays the same for every Year.
        /// </summary>
        public Year()
        {
            InputDefinition = new Dictionary<string, IInput>() {
                { Input0,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input0,FormatType=FormatTypes.Variable,Ordinal=0,DataType=SqlDbType.DateTime}}};
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
