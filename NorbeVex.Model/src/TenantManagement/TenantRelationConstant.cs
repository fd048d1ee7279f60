/*
 * Holds the SUBTENANT relation id as an uppercase GUID string constant.
 */
namespace NorbeVex.Model.TenantManagement
{
    public static class TenantRelationConstant
    {
        public const string SUBTENANT = "F5AD27A7-6BCE-468F-A9CF-070CCE582E2C";
    }
}
