/*
 * Decides a workflow condition by running a stored procedure and turning its single returned value
 * into a boolean, and stores the procedure definition as XML. Construction registers an output
 * parameter named Result. Evaluate then finds a connection string, passes the definition and the
 * instance's routed tasks to SpService, and treats a null result as false.
 */
using NorbeVex.Library;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Task condition based on stored procedure
    /// </summary>
    [Serializable]
    [DataContract]
    public class SPTaskCondition : ITaskCondition, IWFXMLSerializable
    {
        /// <summary>
        /// Holds the procedure name, execution type, parameter mappings and connection settings
        /// that Evaluate reads; it is nested whole inside this condition's XML.
        /// </summary>
        [DataMember]
        public SPDefinition SpDefinition { get; set; }

        /// <summary>
        /// Gets or sets Condition expression
        /// </summary>
        [DataMember]
        public string ConditionExpression { get; set; }

        /// <summary>
        /// Chains with an empty name so even a default instance carries the Result output mapping.
        /// </summary>
        public SPTaskCondition() : this(string.Empty)
        {
        }

        public SPTaskCondition(string spName)
        {
            SpDefinition = new SPDefinition();
            SpDefinition.SPName = spName;
            SpDefinition.InputMappings.Add(
                new SpInputMapping
                    {
                        Direction = ParameterDirection.Output,
                        ParameterName = "Result"
                    });
        }

        public bool Evaluate(WorkflowInstance workFlowInstance)
        {
            string connectionString = SpDefinition.ConnectionString;
            // An explicit ConnectionString wins; the named configuration entry is read only when
            // it is empty, and a missing entry yields an empty string here rather than an
            // exception.
            if (string.IsNullOrEmpty(connectionString) && !string.IsNullOrEmpty(SpDefinition.ConnectionStringName))
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[SpDefinition.ConnectionStringName];
                connectionString = settings != null ? settings.ConnectionString : string.Empty;
            }

            var spService = new SpService(connectionString);
            var routedTasks = workFlowInstance.RoutedTasks;

            var result = spService.InvokeSP(SpDefinition.SPName, SpDefinition.ExecutionType, SpDefinition.InputMappings, routedTasks);
            if (result == null)
            { 
                return false;
            }
            // Convert.ToBoolean passes a boolean through, turns a nonzero number into true and
            // zero into false, and maps the strings True or False to their values; any other
            // string throws FormatException.
            return Convert.ToBoolean(result);
        }

        /// <summary>
        /// Serialize SP details to XML
        /// </summary>
        /// <returns>XML string</returns>
        public string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("SPTaskCondition");
            doc.AppendChild(root);

            var spDefinitionElement = doc.CreateElement("SpDefinition");
            spDefinitionElement.InnerXml = SpDefinition.SerailizeToXML();
            root.AppendChild(spDefinitionElement);

            return doc.InnerXml;
        }

        /// <summary>
        /// De serialize SP details from XML
        /// </summary>
        /// <param name="xml">XML string</param>
        public void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);

            var xelement = doc.SelectSingleNode("/SPTaskCondition/SpDefinition");
            // Replaces the definition built by the constructor with a fresh one filled only from
            // the XML; if the SpDefinition node is missing, xelement is null and the next line
            // throws.
            SpDefinition = new SPDefinition();
            SpDefinition.DeSerailizeFromXML(xelement.InnerXml);
        }
    }
}
