/*
 * Represents a task actor by nothing more than its user id string.
 */
using System;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    public interface ITaskActor
    {
        String UserId { get; set; }
    }
}
