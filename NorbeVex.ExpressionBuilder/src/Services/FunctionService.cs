/*
 * Implements IFunctionService on top of the expression builder config, building each function
 * object fresh from its mapped type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.Helpers;
using NorbeVex.ExpressionBuilder.ServiceContracts;

namespace NorbeVex.ExpressionBuilder.Services
{
    public class FunctionService : IFunctionService
    {
        public Dictionary<string, IFunction> GetAllFunctions()
        {

            List<string> functionNames = ExpressionConfigHelper.GetFunctionNames();
            if (functionNames == null || functionNames.Count < 1)
            {
                return null;
            }
            // Keys are new GUIDs, so they differ on every call and cannot be used to look a
            // function up by name.
            var functionWithKeyList = functionNames.Select(fn => new { key = Guid.NewGuid().ToString(), value = ExpressionConfigHelper.GetTypeObject(fn) });
            return functionWithKeyList.ToDictionary(t => t.key, t => t.value);
        }

        public Dictionary<string, IFunction> GetFunctionsByReturnType(SqlDbType returnDataType)
        {
            // A null result from GetAllFunctions is treated as empty, and matching functions get
            // fresh GUID keys again.
            var func = from function in GetAllFunctions() ?? new Dictionary<string, IFunction>()
                       where function.Value.OutputDataType.Equals(returnDataType)
                       select new { key = Guid.NewGuid().ToString(), value = function.Value };
            return func.ToDictionary(function => function.key, function => function.value);
        }

        public IFunction GetFunctionByFunctionName(string functionName)
        {
            // A null or empty name gives null. Otherwise each call returns a new instance, so
            // callers may set its Inputs without affecting others.
            return !string.IsNullOrEmpty(functionName) ? ExpressionConfigHelper.GetTypeObject(functionName) : null;
        }
    }
}
