using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;




namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetSettingsConfig
    /// </summary>
    public class RulesetSettingsConfig : ISettingConfig
    {
        /// <summary>
        /// Gets or sets SeekMode.
        /// </summary>
        /// <value>The Seek Mode.</value>
        public RulesetSeekMode SeekMode;

        /// <summary>
        /// Gets or sets code.
        /// </summary>
        /// <value>The code.</value>
        public string Code = String.Empty;

        /// <summary>
        /// Gets or sets group code.
        /// </summary>
        /// <value>The group code.</value>
        public string GroupCode = String.Empty;

        /// <summary>
        /// Gets or sets plan behavior code.
        /// </summary>
        /// <value>The plan behavior code.</value>
        public string PlanBehaviorCode = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesetSettingsConfig"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public RulesetSettingsConfig(IHierarchicalData node)
        {
            Code = node["Code"];
            GroupCode = node["GroupCode"];
            PlanBehaviorCode = node["PlanBehaviorCode"];

            // SeekMode is parsed case insensitively, and an unknown name throws.
            if (node["SeekMode"].IsValid())
            {
                SeekMode = (RulesetSeekMode)Enum.Parse(typeof(RulesetSeekMode), node["SeekMode"], true);
            }
            else
            {
                // A missing SeekMode falls back to Exact and logs a warning.
                SeekMode = RulesetSeekMode.Exact;
                RuleAudit.GlobalLog.Warning("Invalid SeekMode in '{0}'", node.Name);
            }
        }
    }

    /// <summary>
    /// RulesetSettingsConfigList
    /// </summary>
    public class RulesetSettingsConfigList : List<RulesetSettingsConfig>
    {
    }

}
