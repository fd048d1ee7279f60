/*
 * Task definition that adds no members or setup to its TaskDefinition base.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class AutoTaskDefinition : TaskDefinition
    {
        public AutoTaskDefinition()
        {

        }
    }
}
