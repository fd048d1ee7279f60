/*
 * Wraps the address service as static calls: each method asks
 * ServiceLocator.GetServiceImplementation for IAddressService on every call, casts the result and
 * forwards its argument unchanged. The explicit cast throws InvalidCastException if the object
 * returned does not implement IAddressService.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.MasterData;

namespace NorbeVex.ServiceProxies.MasterData
{
    public static class AddressProxy
    {
        public static string AddRegAddress(Address address)
        {
            var addressService = (IAddressService)ServiceLocator.GetServiceImplementation(typeof(IAddressService));

            return addressService.AddRegAddress(address);
        }

        public static string UpdateAddressDetails(Address address)
        {
            var addressService = (IAddressService)ServiceLocator.GetServiceImplementation(typeof(IAddressService));

            return addressService.UpdateAddressDetails(address);
        }

        public static void DeleteAddressDetails(string addressId)
        {
            var addressService = (IAddressService)ServiceLocator.GetServiceImplementation(typeof(IAddressService));

            addressService.DeleteAddressDetails(addressId);
        }

        /// <summary>
        /// This is kept apart from DeleteAddressDetails above; both take only the id and return
        /// nothing, so the proxy gives no sign of whether the id existed.
        /// </summary>
        public static void PermanentDeleteAddressDetails(string addressId)
        {
            var addressService = (IAddressService)ServiceLocator.GetServiceImplementation(typeof(IAddressService));

            addressService.PermanentDeleteAddressDetails(addressId);
        }

        public static Dictionary<string, Address> GetAddressDetails(string[] addressIds)
        {
            var addressService = (IAddressService)ServiceLocator.GetServiceImplementation(typeof(IAddressService));

            return addressService.GetAddressDetails(addressIds);
        }
    }
}
