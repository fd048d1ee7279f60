using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

using NorbeVex.Model.UserManagement; 

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// Contract for membership lookups. userName and tenantId are URI path segments, so a value
    /// containing a slash or another reserved character must be escaped by the caller. The
    /// ForValidate lookup has the same inputs and result type as GetMembershipDetails, but it is
    /// exposed as its own operation and route.
    /// </summary>
    [ServiceContract]
    public interface IMembershipService
    {
       /// <summary>
       /// Gets the membership details.
       /// </summary>
       /// <param name="userName">The user name.</param>
       /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetMembershipDetails/{userName}/{tenantId}")]
        MembershipDetails GetMembershipDetails(string userName, string tenantId);

        /// <summary>
        /// Gets the membership details for validating purpose. 
        /// This method is created specially for live login. As the webconfig paruses [servicecontract] event against the interface custimiztion was not possible
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetMembershipDetailsForValidate/{userName}/{tenantId}")]
        MembershipDetails GetMembershipDetailsForValidate(string userName, string tenantId);

        /// <summary>
        /// Gets encoded Membership details by userName.
        /// </summary>
        /// <param name="userName">Name of the User.</param>
        /// <returns>Encoded Membership details</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetMembershipDetailsByUserName/{userName}")]
        Dictionary<string, string> GetMembershipDetailsByUserName(string userName);
    }
}
