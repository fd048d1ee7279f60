/*
 * Names two tenancy modes; MultiTenancy is 0, so it is the default.
 */
namespace NorbeVex.AuthServer.Extensions.Models
{
    public enum TenancyModes
    {
        MultiTenancy,
        SingleTenant
    }
}
