/*
 * Models a workflow routing step: a definition plus a routing table of conditions, evaluated
 * against an instance to produce the ids of the next nodes. The base router hands the table to
 * RoutingConditionService. The if-else router decides for itself by requiring every condition to
 * hold.
 */
using System;
using System.Linq.Expressions;
using System.Workflow.ComponentModel.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.WorkFlow.Service;
using NorbeVex.Rules.Execution;

namespace NorbeVex.WorkFlow.Model
{    
    [Serializable]
    [DataContract]
    public class WorkflowTaskRouter : IWorkflowElement 
    {       
        [DataMember]
        public TaskRouterDefinition Definition
        {
            get;
            set;
        }


        [DataMember]
        public RoutingTable RoutingTable
        {
            get;
            set;
        }


        public virtual List<Guid> Evaluate(WorkflowInstance instance)
        {
            // Virtual so subclasses such as IfElseWorkflowTaskRouter can replace the routing
            // decision.
            return RoutingConditionService.EvaluateRoutingCondition(this.RoutingTable, instance);
        }
    }

    public class IfElseWorkflowTaskRouter : WorkflowTaskRouter
    {       
        public override List<Guid> Evaluate(WorkflowInstance instance)
        {
            bool conditionResult = true;

            // Conditions are ANDed, and the loop stops at the first false. With c0 true and c1
            // false, c2 is never evaluated and the else ids are returned.
            foreach (IRoutingCondition temp in RoutingTable.RoutingConditions)
            {
                if (temp.Condition.Evaluate(instance) == false)
                {
                    conditionResult = false;
                    break;
                }
            }

            if (!conditionResult)
            {
                // Both branches read the target ids from the first condition only. The list must
                // therefore hold at least one entry, and that entry must be an
                // IfElseRoutingContion, or the index or the cast throws.
                return ((IfElseRoutingContion)this.RoutingTable.RoutingConditions[0]).ElseNodeOutputIds;
            }

            return ((IfElseRoutingContion)this.RoutingTable.RoutingConditions[0]).IfNodeOutputIds;
        }
    }

    [Serializable]
    [DataContract]
    public class RoutingTable
    {
        public RoutingTable()
        {
            // A new table starts with an empty list rather than null.
            RoutingConditions = new List<IRoutingCondition>();
        }

        [DataMember]        
        public List<IRoutingCondition> RoutingConditions { get; set; }
    }        
}
