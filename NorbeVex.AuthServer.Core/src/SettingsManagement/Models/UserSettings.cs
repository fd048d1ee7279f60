/*
 * Serializable dictionary of user settings with string keys and string values.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Models
{
    [Serializable]
    public class UserSettings : Dictionary<string, string>
    {
        public UserSettings()
        {            
        }
    }
}
