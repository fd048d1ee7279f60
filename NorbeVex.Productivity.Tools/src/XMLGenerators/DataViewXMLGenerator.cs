/*
 * Writes one DataView XML file per type derived from a given base type, found in the
 * comma-separated assemblies named by the DataViewXMLGenAssembly setting. For each type whose file
 * is not yet on disk, Generate builds a document with a Form view and a Grid view, each listing
 * every public property as a Field whose FieldType comes from GetDatatypeToFieldType. Existing
 * files are left as they are. The output folder is resolved against the web application root
 * through the current HTTP context, so the call needs a live request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model.DataManagement;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using System.Configuration;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.Productivity.Tools.XMLGenerators
{
    /// <summary>
    /// Represents the xml generation for entity assembly
    /// </summary>
    public static class DataViewXMLGenerator
    {
        #region Fields

        /// <summary>
        /// Removed case-insensitively from type names to form MainEntity, e.g. CustomerDto becomes
        /// Customer.
        /// </summary>
        private const string dtoPattern = "dto";

        #endregion

        #region Public Methods

        /// <summary>
        /// The base type passed in is excluded by name, and every subtype found in the listed
        /// loaded assemblies is processed.
        /// </summary>
        public static void Generate(Type type)
        {
            String assemblyNames = System.Configuration.ConfigurationManager.AppSettings["DataViewXMLGenAssembly"];

            if (string.IsNullOrEmpty(assemblyNames))
            {
                return;
            }

            // Names are compared exactly as split, so a space after a comma becomes part of the
            // next name and that assembly will not match.
            List<String> assemblyCollection = assemblyNames.Split(',').ToList();
            IEnumerable<Type> entityCollection = new List<Type>();
            foreach (String assembly in assemblyCollection)
            {
                // Concat is lazy; the assembly scan actually runs when the loop below enumerates
                // the collection.
                entityCollection = entityCollection.Concat
                    (AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assembly).SelectMany(s => s.GetTypes()).Where
                          (p => type.IsAssignableFrom(p) && p.Name != type.Name));

            }

            // File names are appended directly to this path, so it must end with a separator; with
            // the default Modules/ and type CustomerDto the file is the application root plus
            // /Modules/CustomerDtoDataView.xml.
            string folderPath = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DataViewXMLDir"]) ? System.Configuration.ConfigurationManager.AppSettings["DataViewXMLDir"] : @"Modules/";
            folderPath = string.Format("{0}/{1}", System.Web.HttpContext.Current.Server.MapPath(""), folderPath);

            var viewTypes = new string[] { "Form", "Grid" };
            Random random = new Random();
            foreach (var entityType in entityCollection)
            {
                // Files that already exist are never regenerated or overwritten.
                if (!File.Exists(string.Format("{0}{1}DataView.xml", folderPath, entityType.Name)))
                {
                    XmlDocument document = new XmlDocument();
                    XmlElement root = document.CreateElement("DataViewConfiguration");
                    XmlElement entityNode = document.CreateElement("DataViews");
                    root.AppendChild(entityNode);
                    document.AppendChild(root);

                    // One DataView per entry in viewTypes, named by suffix, e.g. CustomerDtoForm
                    // and CustomerDtoGrid.
                    for (int index = 0; index < viewTypes.Count(); index++)
                    {
                        // Random four-digit ID: Next(10000) gives 0 to 9999 and D4 pads it, so 42
                        // becomes 0042.
                        var identifier = random.Next(10000).ToString("D4");

                        //create entity node with attribute            
                        XmlElement dataView = document.CreateElement("DataView");
                        var name = string.Format("{0}{1}", entityType.Name, viewTypes[index]);
                        dataView.SetAttribute("Name", name);
                        dataView.SetAttribute("ID", identifier);
                        dataView.SetAttribute("Description", string.Format("field details for {0}", name));
                        // Regex.Replace removes every occurrence of dto in the name, not only a
                        // suffix.
                        dataView.SetAttribute("MainEntity", Regex.Replace(entityType.Name, dtoPattern, string.Empty, RegexOptions.IgnoreCase));

                        XmlElement featuresNode = document.CreateElement("Features");
                        var feature = document.CreateElement("Feature");
                        feature.InnerText = string.Format("{0}Feature", entityType.Name);
                        dataView.AppendChild(featuresNode);

                        //create fields node
                        XmlElement fieldsNode = document.CreateElement("Fields");

                        // Ordinal restarts at zero for each view, so Form and Grid number their
                        // fields identically, following the order GetProperties returns.
                        int count = 0;
                        //create field with attributes for each property of assembly
                        foreach (PropertyInfo info in entityType.GetProperties())
                        {
                            XmlElement fieldNode = document.CreateElement("Field");
                            fieldNode.SetAttribute("EntityFieldIdentifier", info.Name);
                            fieldNode.SetAttribute("FieldId", info.Name);
                            // For generic property types the first type argument is mapped
                            // instead, so Nullable<bool> maps as Boolean and List<DateTime> as
                            // Date.
                            if (info.PropertyType.GenericTypeArguments.Count() > 0)
                            {
                                fieldNode.SetAttribute("FieldType", GetDatatypeToFieldType(info.PropertyType.GenericTypeArguments.FirstOrDefault().Name));
                            }
                            else
                            {
                                fieldNode.SetAttribute("FieldType", GetDatatypeToFieldType(info.PropertyType.Name));
                            }
                            // Every field gets the same fixed flags; only names, type and ordinal
                            // vary between fields.
                            fieldNode.SetAttribute("IsEditable", "true");
                            fieldNode.SetAttribute("IsExtendedField", "false");
                            fieldNode.SetAttribute("IsFixed", "false");
                            fieldNode.SetAttribute("Description", info.Name);
                            fieldNode.SetAttribute("IsHidden", "false");
                            fieldNode.SetAttribute("IsVisible", "true");
                            fieldNode.SetAttribute("IsMandatory", "true");
                            fieldNode.SetAttribute("DisplayName", info.Name);
                            fieldNode.SetAttribute("Ordinal", count++.ToString());
                            fieldsNode.AppendChild(fieldNode);
                        }

                        dataView.AppendChild(fieldsNode);
                        entityNode.AppendChild(dataView);
                    }

                    // Created just before saving; this does nothing if the folder already exists.
                    Directory.CreateDirectory(folderPath);
                    document.Save(string.Format("{0}{1}DataView.xml", folderPath, entityType.Name));
                }
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// get DataType
        /// </summary>
        /// <param name="dataType">The dataType.</param>
        /// <returns>enum of type</returns>
        private static string GetDatatypeToFieldType(string dataType)
        {
            // Names are matched exactly and case-sensitively: Boolean spellings give Boolean,
            // DateTime, TimeSpan and DateTimeOffset spellings give Date, and anything else, such
            // as Int32 or String, falls back to SingleLine; a null or blank name returns null.
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                if (dataType.Equals("bool") || dataType.Equals("Boolean") || dataType.Equals("System.Boolean") || dataType.Equals("Boolean?") || dataType.Equals("bool?"))
                {
                    return FieldType.Boolean.ToString();
                }
                if (dataType.Equals("System.DateTime") || dataType.Equals("DateTime") || dataType.Equals("DateTime?") || dataType.Equals("TimeSpan") || dataType.Equals("TimeSpan?") || dataType.Equals("DateTimeOffset"))
                {
                    return FieldType.Date.ToString();
                }
                return FieldType.SingleLine.ToString();
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
