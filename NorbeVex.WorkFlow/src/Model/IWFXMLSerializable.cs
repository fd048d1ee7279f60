using System;
using System.Linq;
using System.Security.Principal;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// DeSerailizeFromXML must accept whatever SerailizeToXML produces, because definitions are
    /// stored as that XML. The member names keep their spelling.
    /// </summary>
    public interface IWFXMLSerializable
    {
        /// <summary>
        /// Serializes as XML
        /// </summary>
        /// <returns></returns>
        String SerailizeToXML();

        /// <summary>
        /// DeSerializes from XML
        /// </summary>
        /// <param name="xml">The XML</param>
        void DeSerailizeFromXML(String xml);
    }
}
