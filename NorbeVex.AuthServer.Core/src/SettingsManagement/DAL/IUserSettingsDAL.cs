/*
 * Data access with the same members as the user settings service: get by user id, optionally with
 * a tenant, add and delete.
 */
using NorbeVex.AuthServer.Core.SettingsManagement.Models;

namespace NorbeVex.AuthServer.Core.SettingsManagement.DAL
{
    public interface IUserSettingsDAL
    {
        UserSettings Get(string userId);

        UserSettings Get(string userId, string tenantId);

        void Add(string userId, UserSettings userSettings);

        int Delete(string userId);
    }
}
