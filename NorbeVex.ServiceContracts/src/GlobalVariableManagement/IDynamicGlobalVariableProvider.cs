using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.GlobalVariableManagement
{
    /// <summary>
    /// Adds lookups by one or several parameter values to the parameterless GetGlobalVariableValue
    /// inherited from IGlobalVariableProvider. Both return null when no variable matches.
    /// </summary>
    [ServiceContract]
    public interface IDynamicGlobalVariableProvider : IGlobalVariableProvider
    {
        /// <summary>
        /// Gets the value of the dynamic global variable.
        /// </summary>
        /// <param name="values">Parameters used to identify the global variable.</param>
        /// <returns>value of the global variable or null, if not found</returns>
        [OperationContract(Name = "GetGlobalVariableValueByValues")]
        object GetGlobalVariableValue(object[] values);

        /// <summary>
        /// Gets the value of the dynamic global variable.
        /// </summary>
        /// <param name="value">Parameters used to identify the global variable.</param>
        /// <returns>value of the global variable or null, if not found</returns>
        [OperationContract(Name = "GetGlobalVariableValueByValue")]
        object GetGlobalVariableValue(object value);
    }
}
