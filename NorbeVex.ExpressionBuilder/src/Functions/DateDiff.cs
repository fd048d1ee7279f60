/*
 * Turns a set of ordinal-numbered inputs into the text of a SQL Server DATEDIFF call and reports
 * Int as its result type. The caller fills Inputs and then calls Translate. Translate checks the
 * inputs with ValidateInput and puts them in ordinal order with SortInputsByOrdinal. It then
 * normalises the datepart through the DateParts enum and re-reads a literal GETDATE() or
 * CURRENT_TIMESTAMP in either date argument as a variable, before joining everything into
 * TranslatedOutput. InputDefinition, built in the constructor, gives the three arguments the
 * ordinals that Translate's checks depend on.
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
    public class DateDiff : IFunction
    {
        /// <summary>
        /// Fixed identifier shared by every DateDiff object, unlike InstanceId, which the
        /// constructor sets to a new GUID for each object.
        /// </summary>
        public string FunctionId
        {
            get
            {
                return "28AC852E-FB7A-40AA-B330-1FC5EC28BE28";
            }
        }
        public string InstanceId
        {
            get; private set;
        }

        public string Name
        {
            get { return "DateDiff"; }
        }

        public string Description
        {
            get
            {
                return "Returns the count (signed integer) of the specified datepart boundaries crossed between the specified startdate and enddate.";
            }
        }

        public string FunctionSyntax
        {
            get
            {
                return string.Format("DATEDIFF( {0},{1},{2} )", Input0, Input1, Input2);
            }
        }
        /// <summary>
        /// Template of the expected arguments, filled once in the constructor; Translate never
        /// reads it and works only on Inputs.
        /// </summary>
        public Dictionary<string, IInput> InputDefinition
        {
            get; private set;
        }

        public const string Input0 = "datepart";
        public const string Input1 = "startdate";
        public const string Input2 = "enddate";

        public string TranslatedOutput
        {
            get;
            set;
        }

        /// <summary>
        /// Must be set by the caller before Translate; Translate replaces it with an ordinal-sorted
        /// dictionary holding the same IInput objects.
        /// </summary>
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
            // The loop relies on the new dictionary enumerating in the order OrderBy produced, so
            // ordinal alone decides the argument order in the SQL.
            Inputs = SortInputsByOrdinal();
            var strbdr = "DATEDIFF (";
            foreach (var ip in Inputs)
            {
                // A missing value becomes the literal text null, so the argument slot is kept in
                // the output.
                var value = ip.Value.GetInputValue() ?? "null";

                if (ip.Value.Ordinal == 0)
                {
                    #region Parse DateParts
                    if (value.StartsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        // TrimStart and TrimEnd remove every leading or trailing apostrophe, so
                        // both 'day' and ''day'' reduce to day before parsing.
                        value = value.TrimStart('\'');
                    }
                    if (value.EndsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimEnd('\'');
                    }
                    // Upper-casing plus ignoreCase makes day, Day and DAY parse to the same
                    // DateParts member. That member is then rewritten using
                    // ExpressionConstants.EnumFormat. Every Enum.Parse failure (null, unknown
                    // name, numeric overflow) is re-raised as InvalidInputException carrying the
                    // original message.
                    try
                    {
                        DateParts dateParts = (DateParts)Enum.Parse(typeof(DateParts),
                                                value.ToUpperInvariant(), true);
                        value = dateParts.ToString(ExpressionConstants.EnumFormat);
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
                if (ip.Value.Ordinal == 1 || ip.Value.Ordinal == 2)
                {
                    if (IsArgumentADateFunction(ip.Value))
                    {
                        // This changes the caller's input object, so the switch to Variable
                        // persists after Translate; the value is fetched again so the new format
                        // type takes effect.
                        ip.Value.FormatType = FormatTypes.Variable;
                        value = ip.Value.GetInputValue() ?? "null";
                    }
                }
                // Every argument is followed by " , "; for example, datepart P with @s and @e
                // builds "DATEDIFF (P , @s , @e , ".
                strbdr += string.Format("{0} , ", value);
            }
            // Trim drops the last space and TrimEnd the last comma, giving "DATEDIFF (P , @s , @e
            // ", which the next line turns into "DATEDIFF (P , @s , @e  ) ".
            strbdr = strbdr.Trim().TrimEnd(new char[] { ',' });
            strbdr += " ) ";
            TranslatedOutput = strbdr;
        }

        /// <summary>
        /// True only for a plain literal (no nested InputExpression or InputFunction, non-null
        /// Value) of DateTime type whose text is GETDATE() or CURRENT_TIMESTAMP, compared
        /// case-insensitively.
        /// </summary>
        private static bool IsArgumentADateFunction(IInput input)
        {
            if (input.InputExpression == null && input.InputFunction == null && input.Value != null)
            {
                return input.DataType.Equals(SqlDbType.DateTime) &&
                       (input.Value.Equals("GETDATE()", StringComparison.OrdinalIgnoreCase) ||
                        input.Value.Equals("CURRENT_TIMESTAMP", StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                return false;
            }
        }
        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            // Builds a new dictionary and leaves the source untouched; keys come from an existing
            // dictionary, so ToDictionary meets no duplicates.
            return this.Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        public void ValidateInput()
        {
            // Only a null or empty Inputs is rejected; a missing or extra argument passes through
            // and changes how many values appear in the output.
            if (this.Inputs == null || this.Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }

        public DateDiff()
        {
            // Each construction creates new InputId GUIDs; ordinals 0, 1 and 2 match the positions
            // Translate tests for, and the datepart is the only Static input.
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
                                          },
                                      {
                                          Input2,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input2,
                                                  FormatType = FormatTypes.Variable,
                                                  DataType = SqlDbType.DateTime,
                                                  Ordinal = 2
                                              }
                                          }
                                  };

            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
