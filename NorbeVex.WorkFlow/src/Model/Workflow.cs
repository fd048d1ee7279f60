/*
 * Entity type mapped by its attributes to the Workflow table, keyed by WfId and reached through
 * the WorkFlowConnectionString connection. It is not extensible, and it lists the add, delete,
 * edit, publish and view privileges for workflow design.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Workflow class to be used for FieldSearch and Extended attributes
    /// in Admin UI
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "Workflow")]
    [EntityDescriptor(SchemaTableName = "Workflow",
        PrimaryKeyName = "WfId",
        SchemaTableConnectionStringName = "WorkFlowConnectionString",
        ExtnSchemaTableConnectionStringName = "WorkFlowConnectionString",
        IsExtensible = false,
        Privileges = "Add_WorkflowDesign," +
                     "Delete_WorkflowDesign," +
                     "Edit_WorkflowDesign," +
                     "Publish_WorkflowDesign,"+
                     "View_WorkflowDesign"
    )]
    public class Workflow
    {
        public Workflow(string Id)
        { }

        [DataMember]
        public string WorkflowId { get; set; }
    }
}
