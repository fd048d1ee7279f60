using NorbeVex.Model.TenantManagement;

namespace NorbeVex.DAL.MasterData
{
    /// <summary>
    /// IAddress DAL: create, fetch, search, update and delete of the addresses of tenants and users.
    /// </summary>
    public interface IAddressDAL : IEntityDAL<Address>
    {
    }
}
