/*
 * Renders a month-of-date call as SQL text from the inputs a caller places in Inputs. Translate
 * first checks that Inputs is non-empty and replaces Inputs with an ordinal-sorted copy. It then
 * joins every input's value inside MONTH ( ... ) and stores the result in TranslatedOutput.
 * InputDefinition only describes the expected DateTime input; Translate reads Inputs, not the
 * definition.
 */
using NorbeVex.ExpressionBuilder.Inputs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Month : IFunction
    {
        public const string Input0 = "Date";

        public string FunctionId
        {
            get
            {
                return "577DA9E9-53F6-4D71-8AFE-BB4138F29CB7";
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
                return "Month";
            }
        }

        public string Description
        {
            get
            {

                return "Returns an integer that represents the month of the specified date";
            }
        }

        public string FunctionSyntax
        {
            get
            {

                return string.Format("MONTH ( {0} )", Input0);
            }
        }

        public Dictionary<string, IInput> InputDefinition
        {
            get;
            private set;
        }

        public string TranslatedOutput
        {
            get;
            set;
        }

        public Dictionary<string, IInput> Inputs
        {
            get;
            set;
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
            // Inputs is overwritten with the sorted copy, so anything reading Inputs after
            // Translate sees the rebuilt dictionary.
            Inputs = SortInputsByOrdinal();
            string result = "MONTH (";
            foreach (KeyValuePair<string, IInput> entry in Inputs)
            {
                string input = entry.Value.GetInputValue();
                // Each value gets a space-comma separator. A null value formats as empty text, so
                // one null input yields MONTH ( ).
                result += string.Format("{0} ,", input);
            }
            // Removes the last separator: for one input d, MONTH (d , becomes MONTH (d and
            // appending the parenthesis gives MONTH (d ).
            result = result.Trim().TrimEnd(',');
            result += ")";
            TranslatedOutput = result;
        }

        /// <summary>
        /// OrderBy is stable, so inputs with equal Ordinal keep their existing enumeration order. A
        /// null entry in Inputs makes the key selector throw.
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

        public Month()
        {
            InputDefinition = new Dictionary<string, IInput>() {
                { Input0,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input0,FormatType=FormatTypes.Variable,Ordinal=0,DataType=SqlDbType.DateTime}}};
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
