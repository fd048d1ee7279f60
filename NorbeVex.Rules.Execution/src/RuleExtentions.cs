/*
 * Serialises a rule set's registered variables into an XML string. Each variable becomes one
 * element under a root element and carries its variable type as a type attribute. When working
 * memory is supplied, the element also holds the variable's current value as text.
 */
using System;
using System.Linq;
using NorbeVex.Rules.Core;
using System.Xml;

namespace NorbeVex.Rules.Execution
{
    public static class RuleExtentions
    {
        public static string ToXml(this VariableRegistry ruleVariables, IWorkingMemory vars=null)
        {
            // A null registry gives an empty string rather than a document with an empty root.
            if (ruleVariables == null)
                return string.Empty;
            XmlDocument xDoc = new XmlDocument();
            XmlElement root = xDoc.CreateElement("root");

            xDoc.AppendChild(root);

            foreach (RuleVariableInfo variables in ruleVariables.GetAll(x => true))
            {
                if (variables.Variable == null)
                    continue;
                string originalName = variables.Variable.Name;
                string key = originalName;
                // Only the part after the first underscore becomes the element name:
                // Customer_First_Name gives First_Name, while a name with no underscore is used
                // whole.
                if (key.Contains("_"))
                    key = key.Split(new char[] { '_' }, 2)[1];
                XmlElement varElements = xDoc.CreateElement(key);
                XmlAttribute attribute = xDoc.CreateAttribute("type");
                attribute.Value = variables.Type.ToString();
                varElements.Attributes.Append(attribute);
                
                // Without working memory, every element is empty and only its type attribute is
                // written.
                if(vars != null)
                {
                    string variableValue = null;
                    if (vars.ContainsKey(originalName))
                    {
                        variableValue = vars[originalName].ToString();
                    }
                    // For DataList variables, a value from the data list object takes priority
                    // over the plain working-memory value; this branch needs vars to be a
                    // WorkingMemory.
                    if (variables.Type.ToString() == VariableType.DataList.ToString())
                    {
                        var dataList = ((NorbeVex.Rules.Core.WorkingMemory)vars).GetDataListObject();
                        if (dataList != null && dataList[originalName] != null)
                        {
                            variableValue = dataList[originalName].ToString();
                        }
                    }

                    // When no value is found, the element has no text and serialises as a
                    // self-closing tag.
                    if (variableValue != null)
                    {
                        varElements.InnerText = variableValue;
                    }
                }

                root.AppendChild(varElements);
            }

            return xDoc.OuterXml;
        }
    }
}
