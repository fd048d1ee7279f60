using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.GlobalVariableManagement
{
    /// <summary>
    /// Describes an entrypoint for data sources which is going to be bound to settings of 
    /// the global variable.
    /// </summary>
    [ServiceContract]
    public interface IEntityBasedGlobalVariableProvider : IGlobalVariableProvider
    {
        /// <summary>
        /// Gets the global variable value
        /// </summary>
        /// <returns>Value of the global variable</returns>
        [OperationContract(Name = "GetEntityBasedGlobalVariableValue")]
        object GetGlobalVariableValue();

        /// <summary>
        /// Gets the global variable value
        /// </summary>
        /// <param name="entityId">Entity id of the Instance</param>
        /// <param name="privilegeName">Privilege name which is used at run time. Ex: Create,Edit etc</param>
        /// <returns>global variable value</returns>
        [OperationContract(Name = "GetGlobalVariableValueForEntity")]
        object GetGlobalVariableValue(string entityId, string privilegeName);


    }
}
