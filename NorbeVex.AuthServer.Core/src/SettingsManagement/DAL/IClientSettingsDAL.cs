/*
 * Data access for client settings, looked up by tenant id only.
 */
using NorbeVex.AuthServer.Core.SettingsManagement.Models;

namespace NorbeVex.AuthServer.Core.SettingsManagement.DAL
{
    public interface IClientSettingsDAL
    {
        ClientSettings Get(string tenantId);
    }
}
