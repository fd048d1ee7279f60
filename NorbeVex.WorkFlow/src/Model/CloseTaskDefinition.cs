/*
 * Builds the closing step of a workflow: the constructor presets code and name, an activity
 * definition and the type names that the base class writes out.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class CloseTaskDefinition : TaskDefinition
    {
        public CloseTaskDefinition()
        {
            TaskName = TaskCode = "EndStep";
            TaskActivityDefinition = new CloseTaskActivityDefinition();
            AssemblyName = typeof(CloseTaskActivityDefinition).Assembly.GetName().Name;
            TypeName = typeof(CloseTaskActivityDefinition).FullName;
            TaskConditionDefinition = new TaskConditionDefinition();
        }
    }
}
