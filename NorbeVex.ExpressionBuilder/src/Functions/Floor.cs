/*
 * Describes a single-argument floor function and renders it as SQL text. The constructor fixes the
 * one expected input in InputDefinition. A caller then fills Inputs, and Translate validates them
 * and writes the call into TranslatedOutput, which stays null until Translate succeeds.
 */
using NorbeVex.ExpressionBuilder.Inputs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace  NorbeVex.ExpressionBuilder.Functions
{
    public class Floor : IFunction
    {
        /// <summary>
        /// Key for the only input in both InputDefinition and Inputs. The string includes a
        /// trailing space, so callers must use this constant rather than retyping the name.
        /// </summary>
        public const string Input0 = "numeric_expression ";

        public string FunctionId
        {
            get
            {
                return "BD5E52C6-A6AB-4ED2-B421-AA2EE15DD458";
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
                return "Floor";
            }
        }

        public string Description
        {
            get
            {

                return "Returns the largest integer less than or equal to the specified numeric expression.";
            }
        }

        public string FunctionSyntax
        {
            get
            {

                return string.Format("FLOOR({0})", Input0);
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
            // ValidateInput only checks the count, so Inputs must hold an entry under Input0 or
            // the indexer throws KeyNotFoundException. A null input value is written as the
            // literal null, giving Floor(null).
            TranslatedOutput = string.Format("Floor({0})", Inputs[Input0].GetInputValue()??"null");
        }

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
        /// Each instance gets fresh GUIDs for InstanceId and its input's InputId, while FunctionId
        /// is the same fixed string for every Floor.
        /// </summary>
        public Floor()
        {
            InputDefinition = new Dictionary<string, IInput>() {
                { Input0,new Input(){InputId=Guid.NewGuid().ToString(),Name=Input0,DataType=SqlDbType.Decimal,FormatType=FormatTypes.Variable,Ordinal=0}}};
            InstanceId = Guid.NewGuid().ToString();
        }
    }
}
