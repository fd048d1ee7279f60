using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The source type that consists of the
    /// static text and the task instance
    /// properties
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// These values set where a notification field takes its value from, matching the static,
        /// xPath and Property key groups in NotificationActivityConstants.
        /// </summary>
        Static,
        xPath,
        Property
    }
}
