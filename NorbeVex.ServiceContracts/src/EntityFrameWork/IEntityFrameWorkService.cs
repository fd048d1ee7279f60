using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.EntityFrameWork
{
    /// <summary>
    /// Interface which will be used by the client for getting the efconnection string
    /// </summary>
    [ServiceContract]
    public interface IEntityFrameWorkService
    {
        /// <summary>
        /// Gets the entity frame work connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="metadata">The metadata.</param>
        /// <returns></returns>
        [OperationContract]
        string GetEntityFrameWorkConnectionString(string connectionStringName, string metadata);

    }
}
