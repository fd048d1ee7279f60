using System.Collections.Generic;
using System.Xml.XPath;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The second overload adds a tenant id. Both return one input per map id, keyed by that map
    /// id.
    /// </summary>
    public interface IWorkFlowInputFinder
    {
        /// <summary>
        /// Gets the inputs for a list of mapids for a workflow
        /// </summary>
        /// <param name="mapIds">The mapIds for which the inputs are to be fetched</param>
        /// <param name="workFlowId">The workflow Id of the workflow</param>
        /// <returns>Dictionary with mapId as key and input as value</returns>
        Dictionary<string, IWorkflowInput> GetMappingObjects(List<string> mapIds, string workFlowId);

        /// <summary>
        /// Gets the inputs for a list of mapids for a workflow
        /// </summary>
        /// <param name="mapIds">The mapIds for which the inputs are to be fetched</param>
        /// <param name="workFlowId">The workflow Id of the workflow</param>
        /// <param name="tenantId">The Tenant Id</param>
        /// <returns>Dictionary with mapId as key and input as value</returns>
        Dictionary<string, IWorkflowInput> GetMappingObjects(List<string> mapIds, string workFlowId, string tenantId);
    }
}
