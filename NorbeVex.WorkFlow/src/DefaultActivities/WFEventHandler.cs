/*
 * Handles a scheduled workflow event by resolving the named workflow for the tenant, building an
 * input from the serialized event and starting a workflow instance. Execute strips namespaces from
 * the event XML and, when a service endpoint is configured, lets CallService append the service's
 * response under the root element. GetMapId then reads a map id from that XML by XPath, and
 * missing workflows or map ids end the run with ArgumentException. The instance is then started
 * either with the XML itself or with an object returned by a configured input finder. Log stamps
 * every message with the current event's ids, so Execute must store the event before any logging.
 */
namespace NorbeVex.DefaultActivities
{
    using System;
    using NorbeVex.EventScheduler.EventPublishingEngine;
    using System.Xml;
    using NorbeVex.WorkFlow.Service;
    using NorbeVex.WorkFlow;
    using NorbeVex.WorkFlow.Model;
    using NorbeVex.Library.Utilities;
    using NorbeVex.EventScheduler.Model;
    using NorbeVex.Library;
    using System.Globalization;
    using System.Configuration;
    using System.Xml.XPath;
    using NorbeVex.Integration;
    using NorbeVex.Integration.ServiceProxies;

    public class WFEventHandler : IJob
    {
        /// <summary>
        /// Read once when the type is first used; if the setting is absent, "General" is used.
        /// </summary>
        private static string LogCategory = ConfigurationManager.AppSettings["EventJobsLogCategory"] ?? "General";
        private const string policyName = "GlobalExceptionLogger";
        /// <summary>
        /// Holds the event being processed so Log can prefix its ids; set at the start of Execute.
        /// </summary>
        private Event eventObj;

        #region IJob Members

        public void Execute(Event eventParameter)
        {
            this.eventObj = eventParameter;

            WFJobParameter param = eventParameter.NotificationEventParameter as WFJobParameter;
            if (param == null)
            {
                throw new ArgumentException("Invalid Input! Excepts WFJobParameter as Event.NotificationEventParameter");
            }

            WorkflowModel w = (new WorkflowService()).GetWorkflowByName(param.WFName, eventParameter.TenantId);

            if (w == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Workflow with name {0} not found!", param.WFName));
            }

            string workflowId = w.Id.ToString();

            string inputXml = eventParameter.Serialize();
            inputXml = NorbeVex.Library.XmlHelper.StripNamespaces(inputXml);

            if (!string.IsNullOrEmpty(param.ServiceEndpointId))
            {
                inputXml = this.CallService(eventParameter, param, inputXml);
            }

            // Runs after CallService, so the XPath can target the appended service output as well
            // as the original event fields.
            string mapId = this.GetMapId(param.MapIdXPath, inputXml);

            if (string.IsNullOrEmpty(mapId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "MapId not available! XPath = {0}", param.MapIdXPath));
            }

            // A configured endpoint forces the XML path even when the workflow also names an input
            // finder; the finder is used only when there is no endpoint.
            if (!string.IsNullOrEmpty(param.ServiceEndpointId) || string.IsNullOrEmpty(w.WFInputFinderType))
            {
                WFXmlInput input = new WFXmlInput() { XmlInput = inputXml, TenantId = eventParameter.TenantId };
                this.Log("Creating workflow instance with xml input - '{0}'", input.XmlInput);
                WorkflowInstanceService.CreateInstance(eventParameter.TenantId, workflowId, mapId, input, eventParameter.UserId).Start();
            }
            else if (!string.IsNullOrEmpty(w.WFInputFinderType))
            {
                // The finder type is read as "assembly,type" because this Activator overload takes
                // the assembly name first; for "Finders,Finders.MyFinder", assembly "Finders" is
                // loaded and type "Finders.MyFinder" is created.
                string[] objArray = w.WFInputFinderType.Split(new char[] { ',' });
                IWorkFlowInputFinder finder = (IWorkFlowInputFinder)Activator.CreateInstance(objArray[0], objArray[1]).Unwrap();
                var dictionary = finder.GetMappingObjects(new System.Collections.Generic.List<string>() { mapId }, workflowId);

                // When the finder returns nothing for this map id, no instance is started and the
                // run ends after logging, without an exception.
                if (dictionary != null && dictionary.ContainsKey(mapId) && dictionary[mapId] != null)
                {
                    this.Log("Creating workflow instance with input object.");
                    WorkflowInstanceService.CreateInstance(eventParameter.TenantId, workflowId, mapId, dictionary[mapId], eventParameter.UserId).Start();
                }
                else
                {
                    this.Log(
                        "Workflow input not available from input finder '{1}'. WorkflowId: '{0}'", workflowId, w.WFInputFinderType);
                }
            }
        }

        /// <summary>
        /// Returns null, after logging, if the XPath or XML is invalid, so Execute reports it as a
        /// missing map id.
        /// </summary>
        private string GetMapId(string xpath, string xmlString)
        {
            string mapId = null;
            try
            {
                mapId = XmlHelper.EvaluateXPath(xpath, xmlString);
            }
            catch (ArgumentException aEx)
            {
                ExceptionService.HandleException(aEx, policyName);
                this.Log("Invalid XPath - '{0}'", xpath);
            }
            catch (XmlException attEx)
            {
                ExceptionService.HandleException(attEx, policyName);
                this.Log("Invalid Xml - '{0}'", xmlString);
            }
            catch (XPathException xEx)
            {
                ExceptionService.HandleException(xEx, policyName);
                this.Log("Exception while getting mapId [XPath: {0}] from xml - {1}", xpath, xEx.Message);
            }

            return mapId;
        }

        private string CallService(Event eventParameter, WFJobParameter wfparam, string serviceInputXml)
        {
            // Starts as the unchanged input so a missing endpoint leaves the event XML as it was.
            string serviceOutputXml = serviceInputXml;

            CelloServiceEndpoint epoint = CelloServiceEndpointProxy.GetServiceEndpoint(wfparam.ServiceEndpointId, eventParameter.TenantId);
            if (epoint == null || string.IsNullOrEmpty(epoint.Name))
            {
                this.Log("Service Endpoint not available! ServiceEndpointId: {0}", wfparam.ServiceEndpointId);
                return serviceOutputXml;
            }

            XmlDocument doc = new XmlDocument();

            // Loaded before the XSL transform, so the output is appended to the original event XML
            // rather than to the transformed request.
            doc.LoadXml(serviceInputXml);

            if (!string.IsNullOrEmpty(wfparam.XSLString))
            {
                serviceInputXml = XmlTransformer.Transform(serviceInputXml, wfparam.XSLString);
            }

            this.Log("Service Input xml: {0}", serviceInputXml);
            serviceOutputXml = CelloServiceEndpointProxy.InvokeServiceById(wfparam.ServiceEndpointId, eventParameter.TenantId, serviceInputXml);
            this.Log("Service output xml: {0}", serviceOutputXml);
            serviceOutputXml = XmlHelper.StripNamespaces(serviceOutputXml);

            // The wrapper is named from the endpoint, so an endpoint named "Orders" gives an
            // OrdersOutput element as the last child of the root.
            XmlElement wrapper = doc.CreateElement(epoint.Name + "Output");
            wrapper.InnerXml = serviceOutputXml;
            doc.DocumentElement.AppendChild(wrapper);
            serviceOutputXml = doc.OuterXml;
            
            return serviceOutputXml;
        }

        private void Log(string message, params object[] args)
        {
            // Inserts message into a template first; the second Format then fills message's own
            // placeholders from args.
            message = string.Format(
                CultureInfo.InvariantCulture, "EventId: {0}, TenantId: {1}, UserId: {2}, Message: {3}",
                this.eventObj.EventId, this.eventObj.TenantId, this.eventObj.UserId, message);
            LogService.Write(LogCategory, string.Format(CultureInfo.InvariantCulture, message, args));
        }

        #endregion
    }
}
