/*
 * Models a routing rule: a condition placed between a set of input tasks and a set of output
 * tasks, all identified by Guid, and serializable to and from XML.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The interface the defines the routing conditions
    /// </summary>
    [ServiceKnownType(typeof(RoutingConditions))]
    public interface IRoutingCondition : IWFXMLSerializable
    {
        List<Guid> InputTaskIds { get; set; }
        ITaskCondition Condition { get; set; }

        List<Guid> OutputTaskIds { get; set; }
    }
}
