/*
 * Defines a WCF REST contract that stores and reads change records for one entity, addressed by
 * entity name and reference.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

using NorbeVex.Library.Tracking;

namespace NorbeVex.ServiceContracts.Tracking
{
    [ServiceContract]
    public interface ITrackingService
    {
        /// <summary>
        /// Wrapped body style means the client sends all three arguments as named members of one
        /// request object.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SaveChanges", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void SaveChanges(string entityName, string entityReference, Changes changes);

        /// <summary>
        /// The date bounds come from the query string and are parsed into DateTime values.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetChanges/{entityName}/{entityReference}?startDate={startDate}&endDate={endDate}")]
        Changes[] GetChanges(string entityName, string entityReference, DateTime startDate, DateTime endDate);
    }
}
