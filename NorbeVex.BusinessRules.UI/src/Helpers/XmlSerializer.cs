/*
 * Converts decision table rule data to and from an XML string, and wraps DataContractSerializer so
 * any other object can round-trip through XML text. The decision-table Serialize writes a
 * DecisionTableRule root with ColumnGroups, Columns and Rows sections through WriteColumnElement
 * and WriteRowElement, then reads the built XDocument back as text. The matching Deserialize
 * rebuilds the column list first and registers one row property per column name and type through
 * the static CustomTypeHelper<DTRowData>. Only after that does it convert row values, because each
 * value's target type is looked up by its column name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Helper class for decision table serialilzation
    /// </summary>
    public static class XmlSerializer
    {
        /// <summary>
        /// serialize the dt rule data
        /// </summary>
        /// <param name="dtrule">The dt rule.</param>
        /// <returns>System.String.</returns>
        public static string Serialize(DecisionTableRuleData dtrule)
        {
            // Content written through the writer from CreateWriter reaches doc when the writer is
            // closed, so the Close call must come before Save.
            XDocument doc = new XDocument();
            XmlWriter xwriter = doc.CreateWriter();
            xwriter.WriteStartDocument();
            xwriter.WriteStartElement("DecisionTableRule");
            xwriter.WriteStartElement("ColumnGroups");
            // Distinct keeps first-seen order, so group names "A", "B", "A" across three columns
            // produce two Group elements, A then B. Deserialize ignores this section and reads
            // each column's own GroupName attribute instead.
            foreach (string group in dtrule.Columns.Select(c => c.GroupName).Distinct())
            {
                xwriter.WriteElementString("Group", group);
            }
            xwriter.WriteEndElement();
            xwriter.WriteStartElement("Columns");
            // Sorting on the type string puts "Action" columns before "Condition" columns, and
            // OrderBy is stable, so columns of the same type keep their input order.
            foreach (DTColumnDetails col in dtrule.Columns.OrderBy(c => c.SelectedColumnType))
            {
                WriteColumnElement(xwriter, col);
            }
            xwriter.WriteEndElement();
            xwriter.WriteStartElement("Rows");
            foreach (DTRowData row in dtrule.Rows)
            {
                WriteRowElement(xwriter, row);
            }
            xwriter.WriteEndElement();
            xwriter.WriteEndElement();
            xwriter.WriteEndDocument();
            xwriter.Close();
            // Save writes the XML declaration together with the content, and rewinding to position
            // zero lets the reader return it as one string.
            using (var ms = new MemoryStream())
            {
                doc.Save(ms);
                ms.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(ms);
                string xml = reader.ReadToEnd();
                return xml;
            }
        }

        /// <summary>
        /// Writes one Column element for each property that row.GetProperties() reports, storing
        /// its name, CLR type name and value as attributes. A null value becomes the marker text
        /// "x:Null", which Deserialize turns back into null.
        /// </summary>
        private static void WriteRowElement(XmlWriter xwriter, DTRowData row)
        {
            xwriter.WriteStartElement("Row");
            PropertyInfo info;
            object value;
            foreach (PropertyInfo property in row.GetProperties())
            {
                info = property;
                value = row.GetPropertyValue(info.Name);
                xwriter.WriteStartElement("Column");
                xwriter.WriteAttributeString("Name", info.Name);
                xwriter.WriteAttributeString("Type", info.PropertyType.ToString());
                // The invariant culture keeps output independent of the user's locale, so a double
                // 3.5 is always written "3.5" and never "3,5". Deserialize parses with the same
                // culture.
                xwriter.WriteAttributeString("Value", value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : "x:Null");
                xwriter.WriteEndElement();
            }
            xwriter.WriteEndElement();
        }

        /// <summary>
        /// Any SelectedColumnType other than exactly "Condition" is written as an ActionColumn, and
        /// Deserialize maps every element that is not a ConditionColumn back to "Action".
        /// </summary>
        private static void WriteColumnElement(XmlWriter xwriter, DTColumnDetails col)
        {
            if (col.SelectedColumnType == "Condition")
                xwriter.WriteStartElement("ConditionColumn");
            else
                xwriter.WriteStartElement("ActionColumn");
            xwriter.WriteAttributeString("Name", col.ColumnName);
            xwriter.WriteAttributeString("GroupName", col.GroupName);
            xwriter.WriteAttributeString("Description", col.Description);
            xwriter.WriteAttributeString("DisplayIndex", col.DisplayIndex.ToString());
            xwriter.WriteAttributeString("ControlType", col.SelectedControlType);
            // The variable name comes from SelectedVariable when one is set, otherwise from the
            // stored VariableName.
            xwriter.WriteAttributeString("Variable", col.SelectedVariable == null ? col.VariableName : col.SelectedVariable.Name);
            // The type is written with Type.ToString and read back with Type.GetType, so the name
            // must be resolvable by Type.GetType when loading.
            xwriter.WriteAttributeString("VariableType", col.ColumnDataType.ToString());
            xwriter.WriteAttributeString("Statement", col.Statement);
            xwriter.WriteAttributeString("IsMandatory", col.IsMandatory.ToString());
            xwriter.WriteEndElement();
        }

        /// <summary>
        /// Serialize the specified data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">The data.</param>
        /// <returns>System.String.</returns>
        public static string Serialize<T>(T data)
        {
            // DataContractSerializer writes UTF-8 into the stream, and the stream is rewound so
            // StreamReader reads the whole payload from its start.
            using (MemoryStream m = new MemoryStream())
            {
                DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(T));
                dataContractSerializer.WriteObject(m, data);
                m.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(m);
                string xml = reader.ReadToEnd();
                return xml;
            }
        }

        /// <summary>
        /// Deserializes the specified XML.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml">The XML.</param>
        /// <returns>T</returns>
        public static T Deserialize<T>(string xml)
        {
            // The input text is encoded as UTF-16 bytes before DataContractSerializer reads it.
            using (MemoryStream ms = new MemoryStream(UnicodeEncoding.Unicode.GetBytes(xml)))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                T data = (T)serializer.ReadObject(ms);
                return data;
            }
        }

        /// <summary>
        /// Deserializes the specified XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>DecisionTableRuleData.</returns>
        public static DecisionTableRuleData Deserialize(string xml)
        {
            DecisionTableRuleData newdtd = new DecisionTableRuleData();
            // Read as text, so the utf-8 declaration that Serialize writes doesn't contradict the bytes.
            using (StringReader ms = new StringReader(xml))
            {
                //read the column definitions
                XDocument xdoc = XDocument.Load(ms);
                // Descendants finds a Columns element at any depth, and the loop below visits
                // every element under it, so each ConditionColumn or ActionColumn becomes one
                // DTColumnDetails. If any expected attribute is absent, its .Value call throws.
                IEnumerable<XElement> columnElements = xdoc.Document.Descendants(XName.Get("Columns", ""));

                newdtd.Columns = new List<DTColumnDetails>();
                DTRowData newrow;
                foreach (XElement ce in columnElements.Descendants())
                {
                    string colName = ce.Attribute(XName.Get("Name")).Value;
                    // The type is resolved once and used both as the column's data type and as the
                    // type of the registered row property.
                    Type columnType = Type.GetType(ce.Attribute(XName.Get("VariableType")).Value);
                    // bool.Parse accepts the "True" and "False" text that bool.ToString writes,
                    // ignoring case, and throws on any other text.
                    bool isMandatory = bool.Parse(ce.Attribute(XName.Get("IsMandatory")).Value);
                    newdtd.Columns.Add(new DTColumnDetails()
                                           {
                                               ColumnName = ce.Attribute(XName.Get("Name")).Value,
                                               GroupName = ce.Attribute(XName.Get("GroupName")).Value,
                                               Description = ce.Attribute(XName.Get("Description")).Value,
                                               DisplayIndex = int.Parse(ce.Attribute(XName.Get("DisplayIndex")).Value),
                                               SelectedControlType = ce.Attribute(XName.Get("ControlType")).Value,
                                               Statement = ce.Attribute(XName.Get("Statement")).Value,
                                               IsMandatory = isMandatory,
                                               ColumnDataType = columnType,
                                               SelectedColumnType = ce.Name == "ConditionColumn" ? "Condition" : "Action"
                                           });
                    //add dynamic property to rowdata object
                    if (isMandatory)
                        CustomTypeHelper<DTRowData>.AddProperty(colName, columnType, new List<Attribute> { new RequiredAttribute() });
                    else
                        CustomTypeHelper<DTRowData>.AddProperty(colName, columnType);
                }

                newdtd.Rows = new List<DTRowData>();
                var rows = xdoc.Document.Descendants(XName.Get("Rows", ""));
                // Each Row holds Column children, and each child's Name selects the property type
                // registered during the column pass.
                foreach (var row in rows.Descendants("Row"))
                {
                    newrow = new DTRowData();
                    // IsIntialLoad stays true while the values are set and is cleared before the
                    // row is added to the list.
                    newrow.IsIntialLoad = true;
                    foreach (var r in row.Descendants())
                    {
                        string columnName = r.Attribute(XName.Get("Name")).Value;
                        Type columnType = CustomTypeHelper<DTRowData>.GetPropertyType(columnName);
                        string value = r.Attribute(XName.Get("Value")).Value;
                        object valueInCorrectType = null;
                        // The "x:Null" marker skips conversion and sets the property to null. Any
                        // other text is converted with the invariant culture, so "3.5" for a
                        // double column becomes 3.5.
                        if (value != "x:Null")
                            valueInCorrectType = Convert.ChangeType(value, columnType, CultureInfo.InvariantCulture);
                        newrow.SetPropertyValue(columnName, valueInCorrectType);
                    }
                    newrow.IsIntialLoad = false;
                    newdtd.Rows.Add(newrow);
                }
            }
            return newdtd;
        }
    }
}
