/*
 * Reads, adds and deletes user settings keyed by user id, with an optional tenant id for reads.
 * Delete returns an int.
 */
using NorbeVex.AuthServer.Core.SettingsManagement.Models;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Contracts
{
    public interface IUserSettingsService
    {
        UserSettings Get(string userId);

        UserSettings Get(string userId, string tenantId);

        void Add(string userId, UserSettings userSettings);

        int Delete(string userId);
    }
}
