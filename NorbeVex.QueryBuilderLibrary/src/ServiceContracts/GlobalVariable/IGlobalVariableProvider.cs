/*
 * Service contract with one operation that returns a global variable's current value.
 */
using System.ServiceModel;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts.GlobalVariable
{
    [ServiceContract]
    public interface IGlobalVariableProvider
    {
        [OperationContract]
        object GetGlobalVariableValue();
    }
}
