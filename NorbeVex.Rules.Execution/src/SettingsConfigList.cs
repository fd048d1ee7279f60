using System.Collections.Generic;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// SettingsConfigList
    /// </summary>
    public class SettingsConfigList : List<ISettingConfig>
    {
    }
}
