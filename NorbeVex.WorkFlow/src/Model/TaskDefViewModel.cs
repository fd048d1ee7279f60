using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// A task's edited values as the designer sends them (UpdateTaskDefinition).
    /// </summary>
    [DataContract]
    public class TaskDefViewModel
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string TaskCode { get; set; }

        [DataMember]
        public string TaskName { get; set; }

        [DataMember]
        public int Ordinal { get; set; }

        /// <summary>A WFTaskType name.</summary>
        [DataMember]
        public string TaskType { get; set; }

        [DataMember]
        public List<ActivityProperty> ActivityProperties { get; set; }
    }

    /// <summary>
    /// A manual task's actors as the designer sends them: comma separated roles, role names and
    /// user names.
    /// </summary>
    [DataContract]
    public class TaskActorDefViewModel
    {
        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string Roles { get; set; }

        [DataMember]
        public string RoleNames { get; set; }

        [DataMember]
        public string UserNames { get; set; }

        [DataMember]
        public bool IsRuntimeCalculated { get; set; }
    }

    /// <summary>
    /// A task's condition expressions as the designer sends them.
    /// </summary>
    [DataContract]
    public class TaskConditionsViewModel
    {
        [DataMember]
        public string[] StartConditions { get; set; }

        [DataMember]
        public string[] ExpireConditions { get; set; }

        [DataMember]
        public string[] CompleteConditions { get; set; }

        [DataMember]
        public string[] SkipConditions { get; set; }

        [DataMember]
        public string[] OverrideConditions { get; set; }
    }
}
