/*
 * Builds the text of a SQL Server DATEPART call from two ordinal-numbered inputs and reports Int
 * as its result type. Translate checks that Inputs is non-empty, reorders it by ordinal, maps the
 * ordinal 0 value onto a DateParts member name and joins the values into TranslatedOutput.
 * Description and FunctionSyntax are fixed in the constructor rather than computed in their
 * getters. The input name constants are private, so callers reach the argument keys through
 * InputDefinition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceContracts;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class DatePart : IFunction
    {
        public string FunctionId
        {
            get
            {
                return "CA664607-C886-41A7-A15D-9BE6ECAFBD99";
            }
        }
        public string InstanceId
        {
            get; private set;
        }

        public string Name
        {
            get { return "DatePart"; }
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
        private const string Input0 = "datepart";
        private const string Input1 = "date";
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
            get { return SqlDbType.Int; }
        }

        public void Translate()
        {
            this.ValidateInput();
            // Replaces Inputs with an ordinal-sorted copy, so the arguments come out in ordinal
            // order whatever order the caller inserted them in.
            Inputs = SortInputsByOrdinal();
            var strbdr = "DATEPART (";
            foreach (var ip in Inputs)
            {
                // A null value is written as the literal null so the argument slot is kept.
                var value = ip.Value.GetInputValue() ?? "null";

                if (ip.Value.Ordinal == 0)
                {

                    #region Parse DateParts
                    // Every leading and trailing apostrophe is removed, so a quoted datepart such
                    // as 'month' is parsed as month.
                    if (value.StartsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimStart('\'');
                    }
                    if (value.EndsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimEnd('\'');
                    }
                    // Enum.Parse failures (null, unknown name, numeric overflow) all surface as
                    // InvalidInputException with the original message.
                    try
                    {

                        // Parsing is case-insensitive, and format "G" writes back the member's
                        // name, so the emitted datepart takes the enum's spelling rather than the
                        // caller's.
                        DateParts dateParts = (DateParts)Enum.Parse(typeof(DateParts),
                                                value.ToUpperInvariant(), true);
                        value = dateParts.ToString("G");
                    }
                    catch (ArgumentNullException exs)
                    {
                        throw new InvalidInputException(exs.Message);
                    }
                    catch (ArgumentException ex)
                    {
                        throw new InvalidInputException(ex.Message);
                    }
                    catch (OverflowException exe)
                    {
                        throw new InvalidInputException(exe.Message);
                    }
                    #endregion



                }
                // The date argument is emitted exactly as GetInputValue returns it. For example, P
                // and @d build "DATEPART (P , @d , ", which the next two lines turn into "DATEPART
                // (P , @d  ) ".
                strbdr += string.Format("{0} , ", value);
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
            // Only a null or empty Inputs is rejected; a missing or extra argument passes through.
            if (this.Inputs == null || this.Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }
        public DatePart()
        {
            // Each instance gets new InputId GUIDs. Ordinal 0 is the Static VarChar datepart that
            // Translate parses, and ordinal 1 is the Variable DateTime date.
            InputDefinition = new Dictionary<string, IInput>
                                  {
                                      {
                                          Input0,
                                          new Input
                                          {
                                              InputId = Guid.NewGuid().ToString(),
                                              Name = Input0,
                                              FormatType =
                                              FormatTypes.Static,
                                              DataType = SqlDbType.VarChar,
                                              Ordinal = 0
                                          }
                                          },
                                      {
                                          Input1,
                                          new Input
                                          {
                                              InputId = Guid.NewGuid().ToString(),
                                              Name = Input1,
                                              FormatType = FormatTypes.Variable,
                                              DataType = SqlDbType.DateTime,
                                              Ordinal = 1
                                          }
                                          }
                                  };
            FunctionSyntax = string.Format("DATEPART ({0},{1})", Input0, Input1);
            Description = "Returns an integer that represents the specified datepart of the specified date.";
            InstanceId = Guid.NewGuid().ToString();
        }

    }
}
