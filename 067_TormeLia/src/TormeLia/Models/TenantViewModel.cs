using NorbeVex.Model.TenantManagement;

namespace TormeLia.Models
{
    /// <summary>
    /// A tenant as the home screen lists it for the user to choose.
    /// </summary>
    public class TenantViewModel
    {
        public TenantDetails TenantDetails { get; set; }
    }
}
