using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceContracts.MasterData
{
    /// <summary>
    /// Provide service contract to Address Services
    /// </summary>
    [ServiceContract]
    public interface IAddressService
    {
        /// <summary>
        /// To Add Reg Address
        /// </summary>
        /// <param name="address">address</param>
        /// <returns>string</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddRegAddress")]
        string AddRegAddress(Address address);

        /// <summary>
        /// To Update Address Details
        /// </summary>
        /// <param name="address">address</param>
        /// <returns>string</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateAddressDetails")]
        string UpdateAddressDetails(Address address);

        /// <summary>
        /// To Delete Address Details
        /// </summary> 
        /// <param name="addressId">address id</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteAddressDetails/{addressId}")]
        void DeleteAddressDetails(string addressId);

        /// <summary>
        /// To Permanently Delete Address Details
        /// </summary> 
        /// <param name="addressId">address id</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/PermanentDeleteAddressDetails/{addressId}")]
        void PermanentDeleteAddressDetails(string addressId);

        /// <summary>
        /// To Get Address Details
        /// </summary>
        /// <param name="addressIds"></param>
        /// <returns>address</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetAddressDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Address> GetAddressDetails(string[] addressIds);
    }
}
