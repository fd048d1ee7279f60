using System.Collections.Generic;

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// What the tenant form posts beside the stored contact: whether it was filled in and its
    /// properties.
    /// </summary>
    public partial class ContactDetails
    {
        public bool InformDetails { get; set; }

        public List<TenantProperty> ContactProperties { get; set; }
    }
}
