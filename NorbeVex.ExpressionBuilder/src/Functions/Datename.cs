/*
 * Builds the text of a SQL Server DATENAME call and reports VarChar as its result type. Translate
 * rejects a null or empty Inputs and iterates an ordinal-sorted copy without changing Inputs. It
 * maps the ordinal 0 value onto a DateParts member name and joins the values into
 * TranslatedOutput. Both arguments defined in the constructor are Variable. The date argument gets
 * no special handling for GETDATE() or CURRENT_TIMESTAMP and is emitted as its input returns it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Inputs;

namespace NorbeVex.ExpressionBuilder.Functions
{
    public class Datename : IFunction
    {
        public string FunctionId
        {
            get
            {
                return "B45CF2DF-0BE8-4502-BC4C-370661A8788E";
            }
        }
        public string InstanceId
        {
            get; private set;
        }

        public string Name
        {
            get { return "DateName"; }
        }

        public string Description
        {
            get { return "Returns a character string that represents the specified datepart of the specified date"; }
        }

        public string FunctionSyntax
        {
            get
            {
                return string.Format("DATENAME({0},{1})", Input0, Input1);
            }
        }
        public Dictionary<string, IInput> InputDefinition
        {
            get; private set;
        }

        public const string Input0 = "datepart";
        public const string Input1 = "date";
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
            get { return System.Data.SqlDbType.VarChar; }
        }

        /// <summary>
        /// Inputs are sorted by ordinal here, so ordinal decides argument order.
        /// </summary>
        public void Translate()
        {
            this.ValidateInput();
            var strbdr = "DATENAME(";
            foreach (var ip in SortInputsByOrdinal())
            {
                // A null value becomes the literal null so the argument slot is kept.
                var value = ip.Value.GetInputValue() ?? "null";

                if (ip.Value.Ordinal == 0)
                {
                    #region Parse DateParts
                    // Every leading and trailing apostrophe is stripped, so 'week' and week parse
                    // alike.
                    if (value.StartsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimStart('\'');
                    }
                    if (value.EndsWith("'", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.TrimEnd('\'');
                    }
                    // Case-insensitive parse, written back as the member name via "G"; null,
                    // unknown or out-of-range text ends in InvalidInputException with the original
                    // message.
                    try
                    {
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
                // Each value is followed by " , "; for example, P and @d build "DATENAME(P , @d ,
                // ".
                strbdr += string.Format("{0} , ", value);
            }
            // Trim and TrimEnd leave "DATENAME(P , @d ", and the next line closes it as
            // "DATENAME(P , @d )", with no space after the parenthesis.
            strbdr = strbdr.Trim().TrimEnd(new char[] { ',' });
            TranslatedOutput = strbdr + ")";
        }

        public Dictionary<string, IInput> SortInputsByOrdinal()
        {
            // Returns a new dictionary ordered by ordinal; the source dictionary is not modified.
            return this.Inputs.OrderBy(ip => ip.Value.Ordinal).ToDictionary(t => t.Key, t => t.Value);
        }

        public void ValidateInput()
        {
            // Only a null or empty Inputs is rejected; missing or extra arguments are not
            // detected.
            if (this.Inputs == null || this.Inputs.Count < 1)
            {
                throw new InvalidInputException(string.Format("No Inputs Found for {0} function to Translate", Name));
            }
        }
        public Datename()
        {
            // Each instance gets new InputId GUIDs; ordinal 0 is the datepart Translate parses and
            // ordinal 1 is the date.
            InputDefinition = new Dictionary<string, IInput>
                                  {
                                      {
                                          Input0,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input0,
                                                  DataType =
                                                      SqlDbType.VarChar,
                                                  FormatType =
                                                      FormatTypes.Variable,
                                                  Ordinal = 0
                                              }
                                          },
                                      {
                                          Input1,
                                          new Input
                                              {
                                                  InputId = Guid.NewGuid().ToString(),
                                                  Name = Input1,
                                                  DataType =
                                                      SqlDbType.DateTime,
                                                  FormatType =
                                                      FormatTypes.Variable,
                                                  Ordinal = 1
                                              }
                                          }
                                  };

            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
