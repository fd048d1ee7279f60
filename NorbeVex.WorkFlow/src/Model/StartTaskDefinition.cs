/*
 * Builds the starting step of a workflow: the constructor presets code and name, an activity
 * definition and the type names that the base class writes out.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class StartTaskDefinition : TaskDefinition
    {
        public StartTaskDefinition()
        {
            TaskName = TaskCode = "StartStep";
            TaskActivityDefinition = new StartTaskActivityDefinition();
            AssemblyName = typeof(StartTaskActivityDefinition).Assembly.GetName().Name;
            TypeName = typeof(StartTaskActivityDefinition).FullName;
            TaskConditionDefinition = new TaskConditionDefinition();
        }
    }
}
