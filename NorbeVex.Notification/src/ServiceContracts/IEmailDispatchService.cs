using NorbeVex.Notification.Model.Email;
using System.ServiceModel;

namespace NorbeVex.Notification.ServiceContracts
{
    /// <summary>
    /// Defines the contract for Email Dispatch related Objects.
    /// </summary>
    [ServiceContract]
    public interface IEmailDispatchService
    {
        /// <summary>
        /// Returns an EmailDetails object, which callers use to read the result of the dispatch.
        /// </summary>
        [OperationContract]
        EmailDetails Dispatch(EmailDetails entity);
    }
}
