using System.Collections.Generic;
using NorbeVex.Integration.ServiceProxies;
using NorbeVex.Library.Utilities;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.Activities
{
    /// <summary>
    /// The activity of a service call task: the workflow's XML input, through the task's
    /// "Service Input Transform" (XSL) when it has one, goes to the tenant's service endpoint that
    /// "Service Name" names; the service's answer, through "Workflow Input Transform" (XSL) when
    /// there is one, becomes the workflow's XML input from then on.
    /// </summary>
    public class ServiceCallActivity : EmptyDllActivity
    {
        public override List<string> Execute()
        {
            WorkflowInstance instance = TaskInstanceService.WorkflowInstanceService.Instance;
            WFXmlInput input = instance.WorkflowInput as WFXmlInput;
            string serviceInput = Transform(input != null ? input.XmlInput : string.Empty, ServiceCallActivityConstants.ServiceInputTransform);

            string serviceOutput = CelloServiceEndpointProxy.InvokeServiceByName(Property(ServiceCallActivityConstants.ServiceName), instance.TenantId, serviceInput);

            if (input != null && !string.IsNullOrEmpty(serviceOutput))
            {
                input.XmlInput = Transform(serviceOutput, ServiceCallActivityConstants.WFInputTransform);
            }

            return new List<string>();
        }

        private string Transform(string xml, string transformProperty)
        {
            string xsl = Property(transformProperty);
            return string.IsNullOrEmpty(xsl) || string.IsNullOrEmpty(xml) ? xml : XmlTransformer.Transform(xml, xsl);
        }
    }
}
