/*
 * Builds a registry of entity metadata, keyed by entity identifier, from fluent calls, from
 * attribute-marked types found by reflection, or from an XML document, and can serialise that
 * registry back to XML. Fluent calls work through CurrentEntity: Add(string) creates an entry and
 * makes it current, and the With* and Extensible methods then edit that current entry, so Add must
 * come first. Add<T> and AddFromAssembly (and through it Scan) hand attribute-marked types to
 * AddType, which reads class and property attributes and skips identifiers already present.
 * ReadFromXml replaces existing entries instead, and GenerateConfigXml writes the same element and
 * attribute names that ReadFromXml queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;
using NorbeVex.Configuration.Helper;

using System.Xml;
using NorbeVex.Library.Utilities;
using System.Diagnostics;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Entity configuration fluent class
    /// </summary>
    public class EntityConfig
    {
        /// <summary>
        /// Configured entities keyed by entity identifier
        /// </summary>
        internal Dictionary<string, EntityMetaData> Entities = new Dictionary<string, EntityMetaData>();

        /// <summary>
        /// Current entity meta data
        /// </summary>
        private EntityMetaData CurrentEntity { get; set; }

        /// <summary>
        /// Init special initialisation of adding an entity with abstract function.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public EntityConfig Add<T>()
        {
            // Attribute lookup ignores inherited attributes because the inherit flag is false, so
            // a subclass of a marked type is not itself treated as marked.
            Type type = typeof(T);
            var attr = type.GetCustomAttributes(typeof(EntityIdentifierAttribute), false);
            var entDesc = type.GetCustomAttributes(typeof(EntityDescriptorAttribute), false);

            // Both the identifier and the descriptor attribute must be present for the attribute
            // path; otherwise only the class name is registered with the defaults of Add(string),
            // e.g. class Order gives identifier Order and primary key Order_Id.
            if (attr != null && attr.Length > 0 && entDesc != null && entDesc.Length > 0)
            {
                // The identifier attribute's Name is passed as given here, with no fallback to the
                // class name as AddFromAssembly has.
                AddType((attr[0] as EntityIdentifierAttribute).Name, entDesc[0] as EntityDescriptorAttribute, type);
            }
            else
            {
                Add(typeof(T).Name);
            }

            return this;
        }
        /// <summary>
        /// Configures Entity identifier
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public EntityConfig WithEntityIdentifier(string identifier)
        {
            // Entities is keyed by identifier, so the old key is removed before the new one is
            // registered; Add(identifier) then creates a fresh default entry under the new key and
            // makes it the current entity.
            Entities.Remove(CurrentEntity.EntityIdentifier);
            CurrentEntity.EntityIdentifier = identifier;
            Add(identifier);

            return this;
        }

        /// <summary>
        /// Entity name
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public EntityConfig WithEntityName(string entityName)
        {
            CurrentEntity.EntityName = entityName;
            return this;
        }

        /// <summary>
        /// Tenant identifier column name
        /// </summary>
        /// <param name="tenantIdColumnName"></param>
        /// <returns></returns>
        public EntityConfig WithTenantIdColumnName(string tenantIdColumnName)
        {
            CurrentEntity.TenantIdColumnName = tenantIdColumnName;
            return this;
        }

        /// <summary>
        /// Configures Entity identifier primary key column
        /// </summary>
        /// <param name="primaryKeyName"></param>
        /// <returns></returns>
        public EntityConfig WithPrimaryKey(string primaryKeyName)
        {
            CurrentEntity.PrimaryKeyName = primaryKeyName;
            return this;
        }

        /// <summary>
        /// Configures Entity identifier table name
        /// </summary>
        /// <param name="schemaTableName"></param>
        /// <returns></returns>
        public EntityConfig WithSchemaTableName(string schemaTableName)
        {
            CurrentEntity.SchemaTableName = schemaTableName;
            return this;
        }

        /// <summary>
        /// Configures Entity display field name
        /// </summary>
        /// <param name="displayColumnName"></param>
        /// <returns></returns>
        public EntityConfig WithDisplayColumnName(string displayColumnName)
        {
            CurrentEntity.DisplayColumnName = displayColumnName;
            return this;
        }

        /// <summary>
        /// Configures Entity extended schema(view) table name
        /// </summary>
        /// <param name="extendedSchemaTableName"></param>
        /// <returns></returns>
        public EntityConfig WithExtendedSchemaTableName(string extendedSchemaTableName)
        {
            CurrentEntity.ExtendedSchemaTableName = extendedSchemaTableName;
            return this;
        }

        /// <summary>
        /// Configures Entity schema table connection string name
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <returns></returns>
        public EntityConfig WithConnectionStringName(string connectionStringName)
        {
            CurrentEntity.EntitySchemaTableConnectionStringName = connectionStringName;
            return this;
        }

        /// <summary>
        /// Configures Entity extended schema(view) table connection string name
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <returns></returns>
        public EntityConfig WithExtendedConnectionStringName(string connectionStringName)
        {
            CurrentEntity.ExtnSchemaTableConnectionName = connectionStringName;
            return this;
        }

        /// <summary>
        /// Configures reference entity id
        /// </summary>
        /// <param name="referenceSchemaName"></param>
        /// <returns></returns>
        public EntityConfig WithRefernceSchema(string referenceSchemaName)
        {
            CurrentEntity.ReferencedSchema = referenceSchemaName;
            return this;
        }

        /// <summary>
        /// Configures Entity as extensible.
        /// </summary>
        ///<param name="value" type="bool"></param>
        /// <returns></returns>
        public EntityConfig Extensible()
        {
            return Extensible(true);
        }

        /// <summary>
        /// Configures Entity as extensible.
        /// </summary>
        ///<param name="value" type="bool"></param>
        /// <returns></returns>
        public EntityConfig Extensible(bool value)
        {
            CurrentEntity.IsExtensible = value;
            return this;
        }

        /// <summary>
        /// Configures the fields inside an entity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityFieldConfigFunction"></param>
        /// <returns></returns>
        public EntityConfig WithFields<T>(Action<EntityFieldConfig<T>> entityFieldConfigFunction) where T : class
        {
            // The field builder uses the identifier it receives only in its duplicate-field error
            // message.
            EntityFieldConfig<T> ent = new EntityFieldConfig<T>(CurrentEntity.EntityIdentifier);
            entityFieldConfigFunction(ent);
            // The builder's dictionary is assigned as a whole, replacing any fields the entity had
            // before rather than merging with them.
            CurrentEntity.FieldsMetaData = ent.Fields;
            return this;
        }

        /// <summary>
        /// Configures the privileges for an entity
        /// </summary>
        /// <param name="privilegeFunction"></param>
        /// <returns></returns>
        public EntityConfig WithPrivileges(Action<FluentList<string>> privilegeFunction)
        {
            // The list is created once and kept, so repeated WithPrivileges calls append to the
            // same list.
            if (CurrentEntity.EntityPrivileges == null)
            {
                CurrentEntity.EntityPrivileges = new FluentList<string>();
            }
            // The stored collection is cast back to FluentList<string> so the callback gets the
            // fluent API; every path in this class that creates the list stores a FluentList.
            privilegeFunction((FluentList<string>)CurrentEntity.EntityPrivileges);

            return this;
        }

        /// <summary>
        /// Configures the features for an entity
        /// </summary>
        /// <param name="featureFunction"></param>
        /// <returns></returns>
        public EntityConfig WithFeatures(Action<FluentList<string>> featureFunction)
        {
            // Features follow the same lazy-create-then-append rule as privileges.
            if (CurrentEntity.EntityFeatures == null)
            {
                CurrentEntity.EntityFeatures = new FluentList<string>();
            }
            featureFunction((FluentList<string>)CurrentEntity.EntityFeatures);

            return this;
        }

        /// <summary>
        /// Add entity defaulted with entity identifier and name to the config table
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EntityConfig Add(string name)
        {
            // Defaults derive from the name: Add("Order") yields table Order, primary key
            // Order_Id, extended table OrderExtn and IsExtensible true, while EntityName,
            // privileges, features and fields stay unset.
            CurrentEntity = new EntityMetaData
            {
                EntityIdentifier = name,
                PrimaryKeyName = name + "_Id",
                SchemaTableName = name,
                ExtendedSchemaTableName = name + "Extn",
                IsExtensible = true
            };
            // On a duplicate identifier the entry already stored is kept and only a trace message
            // is written, so the earlier configuration wins.
            if (!Entities.ContainsKey(CurrentEntity.EntityIdentifier))
            {
                Entities.Add(CurrentEntity.EntityIdentifier, CurrentEntity);
            }
            else
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Duplicate entity identifier found {0}", name));
            }

            return this;
        }

        /// <summary>
        /// Scans through all assemblies in the current app domain for marked Entity Id and Descriptors and configure the entity.
        /// This method does not configure explicit declared entities.
        /// </summary>
        /// <returns></returns>
        public EntityConfig Scan()
        {
            // Only assemblies already loaded into the app domain are scanned; assemblies loaded
            // later are not seen. Identifiers already registered are skipped by AddType, so
            // explicitly added entities keep their settings.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AddFromAssembly(assembly);
            }

            return this;
        }

        /// <summary>
        /// Scans an assemblies for marked Entity Id and Descriptors and configure the entity
        /// </summary>
        /// <returns></returns>
        public EntityConfig AddFromAssembly(Assembly assembly)
        {
            // The query is deferred and runs over assembly.GetTypes() when enumerated. A type
            // qualifies through the identifier attribute alone; an empty Name falls back to the
            // class name, and a missing descriptor is replaced by one whose only set value is the
            // primary key, e.g. type Invoice with an unnamed identifier gives id Invoice and key
            // Invoice_Id.
            var types = from t in assembly.GetTypes()
                        let attrs = t.GetCustomAttributes(typeof(EntityIdentifierAttribute), false)
                        where attrs != null && attrs.Count() > 0
                        let entityId = string.IsNullOrEmpty((attrs[0] as EntityIdentifierAttribute).Name) ? t.Name : (attrs[0] as EntityIdentifierAttribute).Name
                        let entDesc = t.GetCustomAttributes(typeof(EntityDescriptorAttribute), false)
                        let orEntDesc = (entDesc == null || entDesc.Count() <= 0) ? new EntityDescriptorAttribute { PrimaryKeyName = entityId + "_Id" } : entDesc[0] as EntityDescriptorAttribute
                        select new { Type = t, EntityId = entityId, Attribute = orEntDesc };
            // An assembly with no marked types adds nothing and the config is returned unchanged.
            if (types != null && types.Count() > 0)
            {
                foreach (var item in types)
                {
                    AddType(item.EntityId, item.Attribute, item.Type);
                }
            }
            return this;
        }

        /// <summary>
        /// Scans an assemblies for marked Entity Id and Descriptors and configures the entity for the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public EntityConfig AddFromAssemblyOf<T>()
        {
            AddFromAssembly(typeof(T).Assembly);
            return this;
        }

        /// <summary>
        /// Internal method to add entity to the entities dictionary and configures the fields inside an entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="attribute"></param>
        /// <param name="type"></param>
        private void AddType(string entityId, EntityDescriptorAttribute attribute, Type type)
        {
            // First registration wins: an identifier already present from any source is left
            // untouched and this type's attributes are ignored.
            if (!Entities.ContainsKey(entityId))
            {
                // EntityName falls back to the identifier when the descriptor leaves it null;
                // privilege and feature lists always start empty here, whereas Add(string) leaves
                // them null until WithPrivileges or WithFeatures runs.
                EntityMetaData entity = new EntityMetaData
                {
                    EntityName = attribute.EntityName ?? entityId,
                    EntityIdentifier = entityId,
                    PrimaryKeyName = attribute.PrimaryKeyName,
                    SchemaTableName = attribute.SchemaTableName,
                    DisplayColumnName = attribute.DisplayColumnName,
                    EntitySchemaTableConnectionStringName = attribute.SchemaTableConnectionStringName,
                    ExtendedSchemaTableName = attribute.ExtnSchemaTableName,
                    ExtnSchemaTableConnectionName = attribute.ExtnSchemaTableConnectionStringName,
                    EntityPrivileges = new FluentList<string>(),
                    EntityFeatures = new FluentList<string>(),
                    IsExtensible = attribute.IsExtensible,
                    TenantIdColumnName = attribute.TenantIdColumnName
                };
                //entity privileges
                if (!string.IsNullOrEmpty(attribute.Privileges))
                {
                    // Comma-separated values are split and trimmed, e.g. "Read, Write" becomes
                    // Read and Write; a trailing comma leaves an empty string entry.
                    entity.EntityPrivileges.AddRange(attribute.Privileges.Split(',').Select(p => p.Trim()));
                }

                //entity features
                if (!string.IsNullOrEmpty(attribute.Features))
                {
                    // Features use the same split-and-trim rule as privileges.
                    entity.EntityFeatures.AddRange(attribute.Features.Split(',').Select(f => f.Trim()));
                }

                // Field metadata comes from the type's own public instance properties, as built by
                // GetFields.
                entity.FieldsMetaData = GetFields(type);

                if (entity.FieldsMetaData != null && entity.FieldsMetaData.Count > 0)
                {
                    // Fields whose descriptor named no entity are stamped with this entity's
                    // identifier; a field whose descriptor named another entity keeps that value.
                    entity.FieldsMetaData.Values.ToList().Where(x => string.IsNullOrEmpty(x.EntityId)).ToList().ForEach(y => y.EntityId = entityId);
                }
                Entities.Add(entity.EntityIdentifier, entity);
            }
        }

        /// <summary>
        /// Internal method to get the entity fields
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static Dictionary<string, EntityFieldMetaData> GetFields(Type type)
        {
            Dictionary<string, EntityFieldMetaData> fields = new Dictionary<string, EntityFieldMetaData>();
            // DeclaredOnly leaves out properties inherited from base classes, and Instance leaves
            // out static properties.
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (properties != null)
            {
                foreach (var prop in properties)
                {
                    //ignore none framework types
                    if (!ReflectionHelper.IsFrameWorkType(prop.PropertyType))
                    {
                        // Properties whose type ReflectionHelper.IsFrameWorkType rejects are
                        // skipped and never become fields.
                        continue;
                    }

                    EntityFieldMetaData field = new EntityFieldMetaData();
                    var fieldAttr = prop.GetCustomAttributes(typeof(EntityFieldDescriptor), false);

                    if (fieldAttr != null && fieldAttr.Count() > 0)
                    {
                        // Only the first EntityFieldDescriptor on the property is read.
                        EntityFieldDescriptor attribute = fieldAttr[0] as EntityFieldDescriptor;

                        //ignore field
                        if (attribute.Ignore)
                        {
                            // An Ignore descriptor drops the property before any field value is
                            // set.
                            continue;
                        }

                        // Identifier, name and type each fall back to the property when the
                        // descriptor leaves them empty, e.g. property Total with FieldName
                        // "Amount" gives identifier Total and name Amount.
                        field.EntityFieldIdentifier = string.IsNullOrEmpty(attribute.FieldId) ? prop.Name : attribute.FieldId;
                        field.Name = string.IsNullOrEmpty(attribute.FieldName) ? prop.Name : attribute.FieldName;
                        field.TypeID = string.IsNullOrEmpty(attribute.FieldTypeId) ? DataViewUtility.GetEntityFieldDataType(prop.PropertyType) : attribute.FieldTypeId;
                        field.IsUnique = attribute.IsUnique;
                        field.ReferenceTableName = attribute.ReferenceTableName;
                        field.MappedColumnName = attribute.ReferenceColumnName;
                        field.ReferenceEntityId = attribute.ReferenceEntityId;
                        field.PickupListId = attribute.PickupListId;
                        field.ValidationRegEx = attribute.RegExpression;
                        field.EntityId = attribute.EntityId;
                    }
                    else
                    {
                        //Using Property Name as Field Identifer and Field Name, type from Property Type
                        field.EntityFieldIdentifier = field.Name = prop.Name;
                        // With no descriptor, identifier and name are both the property name and
                        // the type id is derived from the property's CLR type.
                        field.TypeID = DataViewUtility.GetEntityFieldDataType(prop.PropertyType);
                    }
                    // Dictionary.Add throws ArgumentException if two properties resolve to the
                    // same identifier, e.g. two descriptors sharing one FieldId.
                    fields.Add(field.EntityFieldIdentifier, field);
                }
            }
            return fields;
        }

        #region Xml Related Functions

        /// <summary>
        /// Configures the entities from an xml string
        /// </summary>
        /// <param name="xmlContent"></param>
        /// <returns></returns>
        public EntityConfig ReadFromXml(string xmlContent)
        {
            // The XPath below is relative to the document node, so entities are found only when
            // the root element is EntityConfiguration.
            XmlDocument doc = CelloConfigurationHelper.LoadXml(xmlContent);
            XmlNodeList entityNodes = doc.SelectNodes("EntityConfiguration/Entities/Entity");

            if (entityNodes != null && entityNodes.Count > 0)
            {
                foreach (XmlElement entityNode in entityNodes)
                {
                    EntityMetaData entityMetaData = new EntityMetaData();
                    // XmlElement.GetAttribute returns an empty string for a missing attribute, so
                    // values read with it become empty rather than null; EntityName alone falls
                    // back, to the identifier, when GetOptionalAttribute yields null.
                    entityMetaData.EntityIdentifier = entityNode.GetAttribute("Identifier");
                    entityMetaData.EntityName = entityNode.GetOptionalAttribute("EntityName") ?? entityMetaData.EntityIdentifier;
                    entityMetaData.SchemaTableName = entityNode.GetAttribute("SchemaTableName");
                    entityMetaData.EntitySchemaTableConnectionStringName = entityNode.GetAttribute("SchemaTableConnectionStringName");
                    entityMetaData.ExtendedSchemaTableName = entityNode.GetAttribute("ExtnSchemaTableName");
                    entityMetaData.ExtnSchemaTableConnectionName = entityNode.GetAttribute("ExtnSchemaTableConnectionStringName");
                    // Boolean.Parse accepts only true or false in any letter case, so IsExtensible
                    // must be present: a missing attribute yields an empty string and Parse throws
                    // FormatException.
                    entityMetaData.IsExtensible = Boolean.Parse(entityNode.GetAttribute("IsExtensible"));
                    entityMetaData.TenantIdColumnName = entityNode.GetOptionalAttribute("TenantIdColumnName");
                    entityMetaData.PrimaryKeyName = entityNode.GetAttribute("PrimaryKeyName");
                    entityMetaData.DisplayColumnName = entityNode.GetOptionalAttribute("DisplayColumnName");

                    // An XML entity replaces any entry with the same identifier, dropping its
                    // earlier fields, privileges and features. The entry must be stored before the
                    // helper calls that follow, because they look it up in Entities by identifier.
                    if (Entities.ContainsKey(entityMetaData.EntityIdentifier))
                    {
                        Entities[entityMetaData.EntityIdentifier] = entityMetaData;
                    }
                    else
                    {
                        Entities.Add(entityMetaData.EntityIdentifier, entityMetaData);
                    }

                    //privilege and features
                    ReadEntityPrivilegesAndFeatures(entityNode, entityMetaData);

                    //entity fields
                    ReadEntityFields(entityNode, entityMetaData);
                }
            }

            //add entities to features
            CelloConfigurator.AddEntitiesToFeatures();

            return this;
        }

        /// <summary>
        /// Internal method to configure entity fields
        /// </summary>
        /// <param name="entityElement"></param>
        /// <param name="entity"></param>
        private void ReadEntityFields(XmlElement entityElement, EntityMetaData entity)
        {
            // Only Fields/Field elements directly under this Entity element are read.
            XmlNodeList entityFieldNodes = entityElement.SelectNodes("Fields/Field");

            if (entityFieldNodes != null && entityFieldNodes.Count > 0)
            {
                // The field dictionary is created only when at least one Field node exists; with
                // none, FieldsMetaData is left unset for the freshly read entity.
                Entities[entity.EntityIdentifier].FieldsMetaData = new Dictionary<string, EntityFieldMetaData>();
                foreach (XmlElement entityfieldNode in entityFieldNodes)
                {
                    EntityFieldMetaData field = new EntityFieldMetaData();
                    field.EntityFieldIdentifier = entityfieldNode.GetAttribute("Identifier");
                    field.Name = entityfieldNode.GetAttribute("Name");
                    field.TypeID = DataViewUtility.GetEntityFieldDataType(entityfieldNode.GetOptionalAttribute("TypeID"));
                    // IsUnique is fetched through GetOptionalAttribute with a type argument and
                    // then parsed, so whatever it returns must be a valid Boolean string.
                    field.IsUnique = Boolean.Parse(entityfieldNode.GetOptionalAttribute("IsUnique", typeof(bool)));
                    field.PickupListId = entityfieldNode.GetOptionalAttribute("PickupListId");
                    // Length is parsed with the invariant culture, so the result does not depend
                    // on the current thread culture.
                    field.Length = Int32.Parse(entityfieldNode.GetOptionalAttribute("Length", typeof(Int32)), CultureInfo.InvariantCulture);
                    field.MappedColumnName = entityfieldNode.GetOptionalAttribute("MappedColumnName");
                    field.ReferenceColumnName = entityfieldNode.GetOptionalAttribute("ReferenceColumnName");
                    field.ReferenceEntityId = entityfieldNode.GetOptionalAttribute("ReferenceEntityId");
                    field.ReferenceTableName = entityfieldNode.GetOptionalAttribute("ReferenceTableName");
                    field.ValidationRegEx = entityfieldNode.GetOptionalAttribute("ValidationRegEx");

                    // A second Field with the same Identifier makes Dictionary.Add throw
                    // ArgumentException, stopping the whole read.
                    Entities[entity.EntityIdentifier].FieldsMetaData.Add(field.EntityFieldIdentifier, field);
                }
            }
        }

        /// <summary>
        /// Internal method to read entity privileges and features
        /// </summary>
        /// <param name="entityElement"></param>
        /// <param name="entity"></param>
        private void ReadEntityPrivilegesAndFeatures(XmlElement entityElement, EntityMetaData entity)
        {
            //Privileges
            XmlNodeList privilegeNodes = entityElement.SelectNodes("Privileges/Privilege");
            // Privilege and feature lists are replaced only when at least one child node exists;
            // each entry is the element's InnerText as written, without trimming.
            if (privilegeNodes != null && privilegeNodes.Count > 0)
            {
                Entities[entity.EntityIdentifier].EntityPrivileges = new FluentList<string>();
                foreach (XmlElement privilege in privilegeNodes)
                {
                    Entities[entity.EntityIdentifier].EntityPrivileges.Add(privilege.InnerText);
                }
            }

            //features
            XmlNodeList featureNodes = entityElement.SelectNodes("Features/Feature");

            // Features are read the same way, from Features/Feature children.
            if (featureNodes != null && featureNodes.Count > 0)
            {
                Entities[entity.EntityIdentifier].EntityFeatures = new FluentList<string>();
                foreach (XmlElement feature in featureNodes)
                {
                    Entities[entity.EntityIdentifier].EntityFeatures.Add(feature.InnerText);
                }
            }
        }

        /// <summary>
        /// Generate Xml from the entities configured through the fluent interface.
        /// </summary>
        /// <returns></returns>
        public string GenerateConfigXml()
        {
            // The document mirrors the paths ReadFromXml queries:
            // EntityConfiguration/Entities/Entity, with Privileges, Features and Fields children
            // under each Entity.
            XmlDocument doc = new XmlDocument();
            XmlElement entityConfigElement = doc.CreateElement("EntityConfiguration");
            XmlElement entitiesElement = doc.CreateElement("Entities");
            entityConfigElement.AppendChild(entitiesElement);
            doc.AppendChild(entityConfigElement);

            foreach (KeyValuePair<string, EntityMetaData> item in Entities)
            {
                XmlElement entityElement = doc.CreateElement("Entity");
                entityElement.SetAttribute("Identifier", item.Value.EntityIdentifier);
                entityElement.SetAttribute("EntityName", item.Value.EntityName);
                entityElement.SetOptionalAttribute("SchemaTableName", item.Value.SchemaTableName);
                entityElement.SetOptionalAttribute("SchemaTableConnectionStringName", item.Value.EntitySchemaTableConnectionStringName);
                entityElement.SetOptionalAttribute("ExtnSchemaTableName", item.Value.ExtendedSchemaTableName);
                entityElement.SetOptionalAttribute("ExtnSchemaTableConnectionStringName", item.Value.ExtnSchemaTableConnectionName);
                // bool.ToString gives True or False, which Boolean.Parse in ReadFromXml accepts.
                entityElement.SetAttribute("IsExtensible", item.Value.IsExtensible.ToString());
                // PrimaryKeyName and DisplayColumnName are written so ReadFromXml restores them.
                entityElement.SetAttribute("TenantIdColumnName", item.Value.TenantIdColumnName);
                entityElement.SetOptionalAttribute("PrimaryKeyName", item.Value.PrimaryKeyName);
                entityElement.SetOptionalAttribute("DisplayColumnName", item.Value.DisplayColumnName);

                //privileges
                XmlElement privsElement = doc.CreateElement("Privileges");
                // Privileges, Features and Fields containers are written even when empty; on
                // reading, an empty container is treated like a missing one and the list is left
                // unset.
                entityElement.AppendChild(privsElement);
                if (item.Value.EntityPrivileges != null && item.Value.EntityPrivileges.Count > 0)
                {
                    foreach (string priv in item.Value.EntityPrivileges)
                    {
                        XmlElement privElement = doc.CreateElement("Privilege");
                        privElement.InnerText = priv;
                        privsElement.AppendChild(privElement);
                    }
                }

                XmlElement featuresElement = doc.CreateElement("Features");
                entityElement.AppendChild(featuresElement);
                if (item.Value.EntityFeatures != null && item.Value.EntityFeatures.Count > 0)
                {
                    foreach (string feature in item.Value.EntityFeatures)
                    {
                        XmlElement featureElement = doc.CreateElement("Feature");
                        featureElement.InnerText = feature;
                        featuresElement.AppendChild(featureElement);
                    }
                }

                //fields
                XmlElement fieldsElement = doc.CreateElement("Fields");
                entityElement.AppendChild(fieldsElement);
                if (item.Value.FieldsMetaData != null && item.Value.FieldsMetaData.Count > 0)
                {
                    foreach (KeyValuePair<string, EntityFieldMetaData> field in item.Value.FieldsMetaData)
                    {
                        XmlElement fieldElement = doc.CreateElement("Field");
                        fieldElement.SetAttribute("Identifier", field.Value.EntityFieldIdentifier);
                        fieldElement.SetAttribute("Name", field.Value.Name);
                        fieldElement.SetOptionalAttribute("TypeID", field.Value.TypeID);
                        // IsUnique is written only when true; false passes an empty string to
                        // SetOptionalAttribute.
                        fieldElement.SetOptionalAttribute("IsUnique", field.Value.IsUnique ? field.Value.IsUnique.ToString() : string.Empty);
                        fieldElement.SetOptionalAttribute("PickupListId", field.Value.PickupListId);
                        // Length is written only when positive, e.g. 50 becomes "50"; zero or a
                        // negative value passes an empty string.
                        fieldElement.SetOptionalAttribute("Length", field.Value.Length > 0 ? field.Value.Length.ToString(CultureInfo.InvariantCulture) : string.Empty);
                        fieldElement.SetOptionalAttribute("MappedColumnName", field.Value.MappedColumnName);
                        fieldElement.SetOptionalAttribute("ReferenceColumnName", field.Value.ReferenceColumnName);
                        fieldElement.SetOptionalAttribute("ReferenceEntityId", field.Value.ReferenceEntityId);
                        fieldElement.SetOptionalAttribute("ReferenceTableName", field.Value.ReferenceTableName);
                        fieldElement.SetOptionalAttribute("ValidationRegEx", field.Value.ValidationRegEx);
                        fieldsElement.AppendChild(fieldElement);
                    }
                }
                // Each Entity element is attached after its children are built, in the order
                // Entities enumerates.
                entitiesElement.AppendChild(entityElement);
            }

            // OuterXml returns the markup without an XML declaration, since none is added to the
            // document.
            return doc.OuterXml;
        }
        #endregion //Xml
    }
}
