/*
 * Produces the text of a SQL Server DATEADD call wrapped in a CONVERT to VARCHAR, and reports
 * DateTime as its output type. Translate checks Inputs and walks it in ordinal order without
 * replacing it. It normalises the ordinal 0 datepart through DateParts and re-reads a literal
 * GETDATE() or CURRENT_TIMESTAMP at ordinal 2 as a variable. It finally applies a style value
 * supplied by DateTimeHelper. InputDefinition places datepart, number and date at ordinals 0 to 2,
 * which the ordinal checks in Translate depend on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.Library.Helpers;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Dateadd : IFunction
    {

        public string FunctionId
        {
            get { return "CA950377-7B81-4260-9256-44EA54D46267"; }
        }

        public string InstanceId
        {
            get; private set;
        }

        public string Name
        {
            get { return "Dateadd"; }
        }

        public string Description
        {
            get
            {
                return "Returns a specified date with the specified number interval (signed integer) added to a specified datepart of that date.";
            }
        }

        public string FunctionSyntax
        {
            get
            {
                return string.Format("DATEADD({0},{1},{2})", Input0, Input1, Input2);
            }
        }
        public Dictionary<string, IInput> InputDefinition
        {
            get; private set;
        }

        public const string Input0 = "datepart";
        public const string Input1 = "number";
        /// <summary>
        /// The date input's key and Name include a trailing space, which also appears in
        /// FunctionSyntax, so lookups by text must use this exact constant.
        /// </summary>
        public const string Input2 = "date ";
        public string TranslatedOutput { get; set; }

        public Dictionary<string, IInput> Inputs
        {
            get; set;
        }

        public SqlDbType OutputDataType
        {
            get { return SqlDbType.DateTime; }
        }

        /// <summary>
        /// Inputs are walked in ascending ordinal order, so the argument order in the emitted SQL
        /// does not depend on the order in which they were added.
        /// </summary>
        public void Translate()
        {
            ValidateInput();
            var strbdr = "DATEADD(";
            // Iterates a sorted view instead of reassigning Inputs, so the caller's dictionary
            // keeps its own order.
            foreach (var ip in Inputs.OrderBy(i => i.Value.Ordinal))
            {
                // A null value is written as the literal null so the argument slot is kept.
                var value = ip.Value.GetInputValue() ?? "null";

                if (ip.Value.Ordinal == 0)
                {
                    // Every leading and trailing apostrophe is stripped, so a quoted datepart is
                    // parsed by its bare name.
                    if (value.StartsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimStart('\'');
                    }
                    if (value.EndsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimEnd('\'');
                    }
                    try
                    {
                        // Parsing is case-insensitive and "G" writes back the member name; null,
                        // unknown or out-of-range text ends in InvalidInputException with the
                        // original message.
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

                }
                // Only the date argument is checked here; the number argument at ordinal 1 is
                // emitted as GetInputValue returns it.
                if (ip.Value.Ordinal == 2)
                {
                    if (IsArgumentADateFunction(ip.Value))
                    {
                        // This changes the caller's input object, so the Variable format type
                        // persists after Translate; the value is re-read so that format takes
                        // effect.
                        ip.Value.FormatType = FormatTypes.Variable;
                        value = ip.Value.GetInputValue() ?? "null";
                    }
                }
                strbdr += string.Format("{0} , ", value);
            }
            // For example, P, 5 and @d build "DATEADD(P , 5 , @d , ", and trimming plus the next
            // line give "DATEADD(P , 5 , @d  ) ".
            strbdr = strbdr.Trim().TrimEnd(new char[] { ',' });
            strbdr += " ) ";
            var format = DateTimeHelper.GetSQLDateTimeFormat();
            // With a style value S the text becomes " CONVERT(VARCHAR,DATEADD(P , 5 , @d  ) ,S) ",
            // so the emitted SQL yields a string in that style.
            strbdr = string.Format(" CONVERT(VARCHAR,{0},{1}) ", strbdr, format);
            TranslatedOutput = strbdr;
        }

        /// <summary>
        /// True only for a plain literal (no nested InputExpression or InputFunction, non-null
        /// Value) of DateTime type equal to GETDATE() or CURRENT_TIMESTAMP, ignoring case.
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
            // Returns a new ordinal-ordered dictionary and leaves Inputs untouched.
            return this.Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        public void ValidateInput()
        {
            // Only a null or empty Inputs is rejected; the number and kind of arguments are not
            // checked.
            if (this.Inputs == null || this.Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }

        public Dateadd()
        {
            // Every input here, the datepart included, is Variable. Each instance gets new InputId
            // GUIDs, and the ordinals match the positions Translate tests.
            InputDefinition = new Dictionary<string, IInput>
                                  {
                                      {
                                          Input0,
                                          new Input
                                                  {
                                                      InputId = Guid.NewGuid().ToString(),
                                                      Name = Input0,
                                                      Ordinal = 0,
                                                      DataType = SqlDbType.VarChar,
                                                      FormatType =
                                                          FormatTypes.Variable
                                                  }
                                          },
                                      {
                                          Input1,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input1,
                                                  Ordinal = 1,
                                                  DataType = SqlDbType.Int,
                                                  FormatType =
                                                      FormatTypes.Variable
                                              }
                                          },
                                      {
                                          Input2,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input2,
                                                  Ordinal = 2,
                                                  DataType = SqlDbType.DateTime,
                                                  FormatType = FormatTypes.Variable
                                              }
                                          }
                                  };

            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
