/*
 * Serializable dictionary of client settings with string keys and string values.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Models
{    
    [Serializable]
    public class ClientSettings : Dictionary<string, string>
    {
        public ClientSettings()
        {
        }
    }
}
