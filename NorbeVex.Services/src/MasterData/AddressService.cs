/*
 * Exposes address create, update, soft delete, permanent delete and lookup as service operations,
 * each a thin pass-through to the address data access object resolved by the factory. Each
 * operation checks its input first, builds a request object for the DAL, and rewraps any
 * DbException as MasterDataException, so callers see one exception type for database failures
 * while other exceptions pass through unchanged.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel.Activation;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.Model.MasterData;
using NorbeVex.DAL.MasterData;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.Services.MasterData
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AddressService : IAddressService
    {
        /// <summary>
        /// Adds the address and returns its identifier.
        /// </summary>
        public string AddRegAddress(Address address)
        {
            Guard.Null("address", address);
            try
            {
                // The identifier returned here comes from the DAL's Create, so the caller learns
                // the stored key only from this return value.
                return AddressDAL.Create(new DataCreateRequest(address));
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while adding the address", exception);
            }
        }

        /// <summary>
        /// Updates the address and returns its identifier.
        /// </summary>
        public string UpdateAddressDetails(Address address)
        {
            Guard.Null("address", address);
            Guard.Null("address.Identifier", address.Identifier, true);
            try
            {
                // The update is keyed by the address's own Identifier, and the method returns that
                // same input value, not anything read back from the DAL.
                AddressDAL.Update(new DataUpdateRequest(address.Identifier, address));
                return address.Identifier;
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while updating the address", exception);
            }
        }

        /// <summary>
        /// Marks the address as deleted.
        /// </summary>
        public void DeleteAddressDetails(string addressId)
        {
            Guard.Null("addressId", addressId, true);
            try
            {
                // SoftDelete here and Delete in PermanentDeleteAddressDetails take the same
                // request shape; which DAL call is made is the only difference between the two
                // operations.
                AddressDAL.SoftDelete(new DataDeleteRequest(addressId, null));
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while deleting the address", exception);
            }
        }

        /// <summary>
        /// Removes the address.
        /// </summary>
        public void PermanentDeleteAddressDetails(string addressId)
        {
            Guard.Null("addressId", addressId, true);
            try
            {
                AddressDAL.Delete(new DataDeleteRequest(addressId, null));
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while deleting the address", exception);
            }
        }

        /// <summary>
        /// Gets the addresses of the given identifiers, by identifier.
        /// </summary>
        public Dictionary<string, Address> GetAddressDetails(string[] addressIds)
        {
            // A null or empty id array short-circuits to an empty dictionary without touching the
            // DAL.
            if (addressIds == null || addressIds.Length == 0)
            {
                return new Dictionary<string, Address>();
            }
            try
            {
                return AddressDAL.Search(new DataSearchRequest(addressIds));
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while getting the address details", exception);
            }
        }

        /// <summary>
        /// Resolved through the factory on every access instead of being held in a field, so each
        /// operation asks the factory for its implementation anew.
        /// </summary>
        private static IAddressDAL AddressDAL
        {
            get { return DALImplementationFactory.Resolve<IAddressDAL>(); }
        }
    }
}
