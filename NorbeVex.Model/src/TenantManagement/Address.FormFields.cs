using System.Collections.Generic;

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// What the tenant form posts beside the stored address: whether the address was filled in
    /// (InformAddress), the company name, the properties of the company, local and factory
    /// addresses, and further web pages separated by ";;".
    /// </summary>
    public partial class Address
    {
        public bool InformAddress { get; set; }

        public string Company { get; set; }

        public List<TenantProperty> CompanyProperties { get; set; }

        public List<TenantProperty> LocalProperties { get; set; }

        public List<TenantProperty> FactoryProperties { get; set; }

        public string OtherWebPages { get; set; }
    }
}
