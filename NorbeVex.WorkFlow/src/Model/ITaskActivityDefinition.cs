using System.Collections.Generic;
using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines the WorkFlow activity types
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// The stored procedue workflow
        /// </summary>
        StoredProcedure,
        /// <summary>
        /// The DLL workflow
        /// </summary>
        Dll
    };

    /// <summary>
    /// The activity defintion for an activity
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(DLLTaskActivityDefinition))]
    [ServiceKnownType(typeof(SPTaskActivityDefinition))]
    public interface ITaskActivityDefinition : IWFXMLSerializable
    {        
        /// <summary>
        /// FullyQualifiedType and Assembly together name the type to load. The ServiceKnownType
        /// list above names the concrete definitions WCF may deserialize, so a new implementation
        /// must be added there.
        /// </summary>
        string FullyQualifiedType { get; set; }
        string Assembly { get; set; }
        Dictionary<string, ActivityProperty> Properties { get; set; }
    }

}
