/*
 * Builds the text of a SQL Server DAY call from its single date input and reports Int as its
 * result type. Translate checks that Inputs is non-empty and replaces it with an ordinal-sorted
 * copy. It then appends every value without any parsing, so any extra entries also end up as
 * arguments. The result lands in TranslatedOutput.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Day : IFunction
    {
        public string FunctionId
        {
            get
            {
                return "44CD917C-437F-4021-9A27-385B55E08ED6";
            }
        }
        public string InstanceId
        {
            get; private set;
        }

        public string Name
        {
            get { return "Day"; }
        }

        public string Description
        {
            get { return "Returns an integer representing the day (day of the month) of the specified date"; }
        }

        public string FunctionSyntax
        {
            get
            {
                return string.Format("DAY ( {0} )", Input0);
            }
        }
        public Dictionary<string, IInput> InputDefinition
        {
            get; private set;
        }

        public const string Input0 = "Date";
        public string TranslatedOutput
        {
            get; set;
        }

        public Dictionary<string, IInput> Inputs
        {
            get;
            set;
        }

        public SqlDbType OutputDataType
        {
            get { return SqlDbType.Int; }
        }

        public void Translate()
        {
            this.ValidateInput();
            // Reassigns Inputs to the ordinal-sorted copy, holding the same IInput objects, before
            // emitting.
            Inputs = SortInputsByOrdinal();
            var strbdr = "DAY (";
            foreach (var ip in Inputs)
            {
                // There is no null fallback here: string.Format writes a null value as empty text,
                // so the result becomes "DAY (  ) " rather than a null argument.
                var value = ip.Value.GetInputValue();
                // The separator here is " ,"; for example, @d builds "DAY (@d ,", which the next
                // lines turn into "DAY (@d  ) ".
                strbdr += string.Format("{0} ,", value);
            }
            strbdr = strbdr.Trim().TrimEnd(new char[] { ',' });
            strbdr += " ) ";
            TranslatedOutput = strbdr;
        }

        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            return this.Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        public void ValidateInput()
        {
            // Only a null or empty Inputs is rejected.
            if (this.Inputs == null || this.Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }
        public Day()
        {
            // One Variable DateTime input at ordinal 0, given a new InputId GUID for each
            // instance.
            InputDefinition = new Dictionary<string, IInput>
                                  {
                                      {
                                          Input0,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input0,
                                                  FormatType =
                                                      FormatTypes.Variable,
                                                  Ordinal = 0,
                                                  DataType = SqlDbType.DateTime
                                              }
                                          }
                                  };

            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
