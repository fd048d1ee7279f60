/*
 * Reads client settings either by tenant id string or by client Guid.
 */
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using System;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Contracts
{
    public interface IClientSettingsService
    {
        ClientSettings Get(string tenantId);
        ClientSettings Get(Guid clientId);
    }
}
