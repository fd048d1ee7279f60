/*
 * Holds a shared string constant whose value is the text RolePrivileges.
 */
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.Services
{
    public static class RequestKeyConstant
    {
        public const string RolePrivilegesRequestKey = "RolePrivileges";
    }
}
