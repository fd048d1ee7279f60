using System.Collections.Generic;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The activity of a workflow's start and close tasks: it starts at once, does no work,
    /// gives no outcomes and completes at once.
    /// </summary>
    public class EmptyDllActivity : IActivity
    {
        public List<object> Inputs { get; set; }

        public ITaskActivityDefinition ActivityDefinition { get; set; }

        public WorkflowTaskInstanceService TaskInstanceService { get; set; }

        public virtual bool CanStart()
        {
            return true;
        }

        public virtual List<string> Execute()
        {
            return new List<string>();
        }

        public virtual bool CanComplete()
        {
            return true;
        }

        public virtual List<string> Complete()
        {
            return new List<string>();
        }

        public virtual bool HasExpired()
        {
            return false;
        }

        /// <summary>
        /// The value of the task's activity property of that name, or null.
        /// </summary>
        protected string Property(string name)
        {
            Dictionary<string, ActivityProperty> properties = ActivityDefinition != null ? ActivityDefinition.Properties : null;
            return properties != null && properties.ContainsKey(name) && properties[name] != null ? properties[name].Value : null;
        }
    }
}
