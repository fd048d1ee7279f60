/*
 * Activity definition for the starting step, bound by name to EmptyDllActivity.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class StartTaskActivityDefinition : DLLTaskActivityDefinition
    {
        public StartTaskActivityDefinition()
        {
            FullyQualifiedType = typeof(EmptyDllActivity).FullName;
            // Simple assembly name only, without version or culture.
            Assembly = typeof(EmptyDllActivity).Assembly.GetName().Name;
        }
    }
}
