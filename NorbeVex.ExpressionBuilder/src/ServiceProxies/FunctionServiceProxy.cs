/*
 * Static entry point to the function service. Each method asks ServiceLocator for the registered
 * IFunctionService at call time and forwards the call unchanged, so callers never hold a service
 * reference and always get the current registration.
 */
using System.Collections.Generic;
using System.Data;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.ExpressionBuilder.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.ExpressionBuilder.ServiceProxies
{
    public static class FunctionServiceProxy
    {
        public static Dictionary<string, IFunction> GetAllFunctions()
        {
            // The cast throws InvalidCastException if the locator returns an object that does not
            // implement IFunctionService.
            IFunctionService service = (IFunctionService)ServiceLocator.GetServiceImplementation(typeof(IFunctionService));
            return service.GetAllFunctions();
        }

        public static Dictionary<string, IFunction> GetFunctionsByReturnType(SqlDbType returnDataType)
        {
            IFunctionService service = (IFunctionService)ServiceLocator.GetServiceImplementation(typeof(IFunctionService));
            return service.GetFunctionsByReturnType(returnDataType);
        }

        public static IFunction GetFunctionByFunctionName(string functionName)
        {
            IFunctionService service = (IFunctionService)ServiceLocator.GetServiceImplementation(typeof(IFunctionService));
            return service.GetFunctionByFunctionName(functionName);
        }
    }
}
