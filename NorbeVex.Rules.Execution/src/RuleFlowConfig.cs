/*
 * Builds rule flow configuration objects from hierarchical data nodes. Each RuleFlowConfig reads
 * its code, group code and plan behaviour code, then adds one RuleFlowActivityConfig for each
 * child of its PreLoadedActivities node.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    public class RuleFlowActivityConfig
    {
        public string Name;

        public RuleFlowActivityConfig(IHierarchicalData node)
        {
            // A missing or invalid Name is logged as an exception through RuleAudit rather than
            // thrown, and Name is left null.
            if (node["Name"].IsValid())
            {
                Name = node["Name"];
            }
            else
            {
                RuleAudit.GlobalLog.Exception("Name is empty in the column '{0}'", node.Name);
            }
        }
    }

    public class RuleFlowActivityConfigList : List<RuleFlowActivityConfig>
    {

    }

    public class RuleFlowConfig
    {
        public string Code = string.Empty;
        public string GroupCode = string.Empty;
        public string PlanBehaviorCode = string.Empty;
        public RuleFlowActivityConfigList PreLoadedActivities = new RuleFlowActivityConfigList();



        public RuleFlowConfig(IHierarchicalData node)
        {
            // The node values replace the empty-string defaults as they are, with no validation.
            Code = node["Code"];
            GroupCode = node["GroupCode"];
            PlanBehaviorCode = node["PlanBehaviorCode"];
            // Every child is added, including entries whose Name failed validation.
            IHierarchicalData preloadedNodes = node.getChild("PreLoadedActivities");
            RuleFlowActivityConfig flowActivityConfig = null;
            foreach (IHierarchicalData currentNode in preloadedNodes)
            {
                flowActivityConfig = new RuleFlowActivityConfig(currentNode);
                PreLoadedActivities.Add(flowActivityConfig);
            }
        }
    }

    public class RuleFlowConfigList : List<RuleFlowConfig>
    {
    }
}
