namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// The logo file name the tenant form posts; the logo itself is saved as a file under the
    /// logo folder.
    /// </summary>
    public partial class TenantDetails
    {
        public string TenantLogo { get; set; }
    }
}
