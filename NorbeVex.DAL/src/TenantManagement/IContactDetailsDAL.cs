using NorbeVex.Model.TenantManagement;

namespace NorbeVex.DAL.TenantManagement
{
    /// <summary>
    /// IContactDetails DAL: create, fetch, search, update and delete of the contact details of tenants.
    /// </summary>
    public interface IContactDetailsDAL : IEntityDAL<ContactDetails>
    {
    }
}
