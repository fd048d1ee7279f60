/*
 * Column names that mark a tenant column, matched by exact, case-sensitive name.
 */
namespace NorbeVex.MultiTenancyEnablement.Models
{
    public enum TenantKeys
    {
        TenantID,
        Tenant_ID,
        TenantCode,
        Tenant_Code,
        Tenant_Id,
        TenantId
    }
}
