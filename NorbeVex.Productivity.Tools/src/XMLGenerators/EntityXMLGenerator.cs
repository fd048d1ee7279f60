/*
 * Writes one Entity XML file per BaseEntity-derived type found in the comma-separated assemblies
 * named by the EntityXMLGenAssembly setting, skipping types whose file already exists. Each file
 * holds a single Entity element whose table, extension-table and connection names come from the
 * type's EntityIdentifierAttribute and EntityDescriptorAttribute, with defaults taken from the
 * type name or identifier when those are unset. Privileges and Features are split from comma lists
 * on the descriptor, and Fields lists value-typed and string properties, enriched by each
 * property's EntityFieldDescriptor. Output goes under a folder resolved from the current HTTP
 * context, so a live request is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model.DataManagement;
using System.Xml;
using System.Reflection;
using NorbeVex.Model;
using System.IO;
using NorbeVex.Productivity.Tools.Util;
using System.Configuration;

namespace NorbeVex.Productivity.Tools.XMLGenerators
{
    /// <summary>
    /// Represents the xml generation for entity assembly
    /// </summary>
    public class EntityXMLGenerator
    {
        public static void Generate()
        {
            // Property names that never become Field elements; the match is exact and
            // case-sensitive.
            string[] entitiesToExclude = { "IntegerIdentifier", "GuidIdentifier", "IsTrackingOn" };

            String assemblyNames = System.Configuration.ConfigurationManager.AppSettings["EntityXMLGenAssembly"];

            if (string.IsNullOrEmpty(assemblyNames))
            {
                return;
            }

            Type type = typeof(BaseEntity);

            // Split without trimming, so in a setting such as A, B the second name carries a
            // leading space and will not match an assembly named B.
            List<String> assemblyCollection = assemblyNames.Split(',').ToList();
            IEnumerable<Type> entityCollection = new List<Type>();
            foreach (String assembly in assemblyCollection)
            {
                entityCollection = entityCollection.Concat
                    (AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assembly).SelectMany(s => s.GetTypes()).Where
                          (p => type.IsAssignableFrom(p) && p.Name != type.Name));

            }

            string folderPath = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["EntityXMLDir"]) ? System.Configuration.ConfigurationManager.AppSettings["EntityXMLDir"] : @"Modules/";
            // File names are appended directly, so the folder must end with a separator; with the
            // default folder, type Order yields the application root plus
            // /Modules/OrderEntity.xml.
            folderPath = string.Format("{0}/{1}", System.Web.HttpContext.Current.Server.MapPath(""), folderPath);

            foreach (var entityType in entityCollection)
            {
                // A document is created for every type, but it is only filled and saved when no
                // file exists yet.
                XmlDocument document = new XmlDocument();

                if (!File.Exists(string.Format("{0}{1}Entity.xml", folderPath, entityType.Name)))
                {
                    XmlElement root = document.CreateElement("EntityConfiguration");
                    XmlElement entityNode = document.CreateElement("Entities");
                    root.AppendChild(entityNode);
                    document.AppendChild(root);

                    EntityIdentifierAttribute identityAttribute = new EntityIdentifierAttribute();
                    object[] customAttributesEntityIdentifierAttribute = entityType.GetCustomAttributes(typeof(EntityIdentifierAttribute), false);
                    if (customAttributesEntityIdentifierAttribute != null)
                    {
                        // An absent attribute gives null from the empty array and is replaced by a
                        // default instance below, so reading Name never throws, though Name itself
                        // may be null.
                        identityAttribute = (EntityIdentifierAttribute)customAttributesEntityIdentifierAttribute.FirstOrDefault();
                    }
                    if (identityAttribute == null)
                    {
                        identityAttribute = new EntityIdentifierAttribute();
                    }

                    EntityDescriptorAttribute descriptor = new EntityDescriptorAttribute();
                    object[] customAttributesEntityDescriptorAttribute = entityType.GetCustomAttributes(typeof(EntityDescriptorAttribute), false);
                    if (customAttributesEntityDescriptorAttribute != null)
                    {
                        // Same fallback as for the identifier: a type without a descriptor gets a
                        // default one, so every descriptor property read below falls back to its
                        // default value.
                        descriptor = (EntityDescriptorAttribute)customAttributesEntityDescriptorAttribute.FirstOrDefault();
                    }
                    if (descriptor == null)
                    {
                        descriptor = new EntityDescriptorAttribute();
                    }

                    //create entity node with attribute            
                    XmlElement entity = document.CreateElement("Entity");
                    entity.SetAttribute("Identifier", identityAttribute.Name == null ? string.Empty : identityAttribute.Name);
                    entity.SetAttribute("EntityName", descriptor.EntityName == null ? entityType.Name : descriptor.EntityName);
                    // SchemaTableName falls back to the identifier name, which is itself null when
                    // the type has no identifier attribute.
                    entity.SetAttribute("SchemaTableName", descriptor.SchemaTableName == null ? identityAttribute.Name : descriptor.SchemaTableName);
                    entity.SetAttribute("SchemaTableConnectionStringName", descriptor.SchemaTableConnectionStringName == null ? string.Empty : descriptor.SchemaTableConnectionStringName);
                    // The extension table default appends Extn to the identifier: identifier Order
                    // gives OrderExtn, and a missing identifier name gives just Extn.
                    entity.SetAttribute("ExtnSchemaTableName", descriptor.ExtnSchemaTableName == null ? identityAttribute.Name + "Extn" : descriptor.ExtnSchemaTableName);
                    entity.SetAttribute("ExtnSchemaTableConnectionStringName", descriptor.ExtnSchemaTableConnectionStringName == null ? string.Empty : descriptor.ExtnSchemaTableConnectionStringName);
                    // Written in bool.ToString form, True or False.
                    entity.SetAttribute("IsExtensible", descriptor.IsExtensible.ToString());
                    entity.SetAttribute("TenantIdColumnName", descriptor.TenantIdColumnName == null ? string.Empty : descriptor.TenantIdColumnName);
                    
                    XmlElement privilegesNode = document.CreateElement("Privileges");
                    entity.AppendChild(privilegesNode);

                    // Split always returns at least one item, so the count test only guards
                    // against null; an empty string produces one empty Privilege element, and
                    // items are not trimmed, so Read, Write gives Read and a Write with a leading
                    // space.
                    if (descriptor.Privileges != null && descriptor.Privileges.Split(',').Count() > 0)
                    {
                        foreach (string privilege in descriptor.Privileges.Split(','))
                        {
                            XmlElement privilegeNode = document.CreateElement("Privilege");
                            privilegeNode.InnerText = privilege;
                            privilegesNode.AppendChild(privilegeNode);
                        }
                    }

                    XmlElement featuresNode = document.CreateElement("Features");
                    entity.AppendChild(featuresNode);
                    // Same comma handling as Privileges, appended after the Privileges node so the
                    // child order is Privileges, Features, Fields.
                    if (descriptor.Features != null && descriptor.Features.Split(',').Count() > 0)
                    {
                        foreach (string feature in descriptor.Features.Split(','))
                        {
                            XmlElement featureNode = document.CreateElement("Feature");
                            featureNode.InnerText = feature;
                            featuresNode.AppendChild(featureNode);
                        }
                    }

                    //create fields node
                    XmlElement fieldsNode = document.CreateElement("Fields");
                    entity.AppendChild(fieldsNode);

                    //create field with attributes for each property of assembly
                    foreach (PropertyInfo info in entityType.GetProperties())
                    {
                        if (!entitiesToExclude.Contains(info.Name))
                        {
                            // IsValueType already admits every struct, including enums, DateTime,
                            // Guid and all nullable types, so the test in effect keeps value types
                            // and string; class-typed properties such as collections or other
                            // entities are left out.
                            if (info.PropertyType.IsValueType || info.PropertyType == typeof(string) || info.PropertyType == typeof(int)
                                || info.PropertyType == typeof(Int16) || info.PropertyType == typeof(Int32) || info.PropertyType == typeof(int?)
                                || info.PropertyType == typeof(Int16?) || info.PropertyType == typeof(Int32?) || info.PropertyType == typeof(float)
                                || info.PropertyType == typeof(Single) || info.PropertyType == typeof(decimal) || info.PropertyType == typeof(Decimal)
                                || info.PropertyType == typeof(bool) || info.PropertyType == typeof(Boolean) || info.PropertyType == typeof(Double))
                            {
                                object[] customAttributesEntityFieldDescriptor = info.GetCustomAttributes(typeof(EntityFieldDescriptor), false);
                                EntityFieldDescriptor fieldDescriptor = new EntityFieldDescriptor();
                                if (customAttributesEntityFieldDescriptor != null)
                                {
                                    // A property without the attribute gets a default descriptor,
                                    // so its Identifier comes from the property name and IsUnique
                                    // from the default instance.
                                    fieldDescriptor = (EntityFieldDescriptor)customAttributesEntityFieldDescriptor.FirstOrDefault();
                                }
                                if (fieldDescriptor == null)
                                {
                                    fieldDescriptor = new EntityFieldDescriptor();
                                }

                                XmlElement fieldNode = document.CreateElement("Field");
                                fieldNode.SetAttribute("Identifier", fieldDescriptor.FieldId == null ? info.Name : fieldDescriptor.FieldId);
                                fieldNode.SetAttribute("Name", info.Name);
                                // Nullable and other generic types pass their first type
                                // argument's name, so an int? property passes Int32 rather than
                                // Nullable`1.
                                if (info.PropertyType.GenericTypeArguments.Count() > 0)
                                {
                                    fieldNode.SetAttribute("TypeID", Util.Util.GetDatatypeNameFromDataType(info.PropertyType.GenericTypeArguments.FirstOrDefault().Name));
                                }
                                else
                                {
                                    fieldNode.SetAttribute("TypeID", Util.Util.GetDatatypeNameFromDataType(info.PropertyType.Name));
                                }
                                fieldNode.SetAttribute("IsUnique", fieldDescriptor.IsUnique.ToString());
                                // Optional attributes are written only when the descriptor
                                // supplies a non-empty value.
                                if (!string.IsNullOrEmpty(fieldDescriptor.PickupListId))
                                {
                                    fieldNode.SetAttribute("PickupListId", fieldDescriptor.PickupListId);
                                }
                                if (!string.IsNullOrEmpty(fieldDescriptor.ReferenceColumnName))
                                {
                                    // ReferenceColumnName feeds both MappedColumnName and
                                    // ReferenceColumnName, so the two attributes always appear
                                    // together with the same value.
                                    fieldNode.SetAttribute("MappedColumnName", fieldDescriptor.ReferenceColumnName);
                                }
                                if (!string.IsNullOrEmpty(fieldDescriptor.ReferenceColumnName))
                                {
                                    fieldNode.SetAttribute("ReferenceColumnName", fieldDescriptor.ReferenceColumnName);
                                }
                                if (!string.IsNullOrEmpty(fieldDescriptor.ReferenceEntityId))
                                {
                                    fieldNode.SetAttribute("ReferenceEntityId", fieldDescriptor.ReferenceEntityId);
                                }
                                if (!string.IsNullOrEmpty(fieldDescriptor.ReferenceTableName))
                                {
                                    fieldNode.SetAttribute("ReferenceTableName", fieldDescriptor.ReferenceTableName);
                                }
                                if (!string.IsNullOrEmpty(fieldDescriptor.RegExpression))
                                {
                                    fieldNode.SetAttribute("ValidationRegEx", fieldDescriptor.RegExpression);
                                }
                                fieldsNode.AppendChild(fieldNode);
                            }
                        }
                    }

                    // The entity is attached only after all its child nodes are built, and the
                    // root holds exactly one Entity.
                    entityNode.AppendChild(entity);

                    // Created on the first write; an existing folder is left as it is.
                    Directory.CreateDirectory(folderPath);
                    document.Save(string.Format("{0}{1}Entity.xml", folderPath, entityType.Name));
                }
            }

        }
    }
}
