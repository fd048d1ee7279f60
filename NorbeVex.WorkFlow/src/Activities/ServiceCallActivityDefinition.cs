/*
 * Describes a DLL-based task activity bound to ServiceCallActivity: its constructor fills in the
 * full type name and assembly name, so every new definition already points at that activity class.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using NorbeVex.WorkFlow.Model;
#pragma warning disable 1591

namespace NorbeVex.WorkFlow.Activities
{
    #region ServiceCallActivityDefinition


    [Serializable]
    [DataContract]
    public class ServiceCallActivityDefinition : DLLTaskActivityDefinition
    {
        public ServiceCallActivityDefinition()
        {
            FullyQualifiedType = typeof(ServiceCallActivity).FullName;
            // Only the simple assembly name is stored, without version, culture or public key
            // token.
            Assembly = typeof(ServiceCallActivity).Assembly.GetName().Name;
        }
    }


    #endregion

}
