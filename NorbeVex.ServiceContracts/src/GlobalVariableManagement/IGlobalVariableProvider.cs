using System.ServiceModel;
using System.ServiceModel.Web;
namespace NorbeVex.ServiceContracts.GlobalVariableManagement
{
    /// <summary>
    /// Describes the base interface of the global variable provider
    /// </summary>
    [ServiceContract]
    public interface IGlobalVariableProvider
    {
        /// <summary>
        /// Gets the value of the global variable.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        object GetGlobalVariableValue();
    }
}
