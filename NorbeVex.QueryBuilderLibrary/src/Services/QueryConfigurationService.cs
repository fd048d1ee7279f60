/*
 * Reads the query-builder XML configuration and turns its AuditFields, Entity and Field elements
 * into model objects for callers that build queries. Each public lookup gets the document from
 * QueryXMLConfigurationManager, builds an XPath from its arguments, and hands the matched elements
 * to one of two private builders. PrepareEntityFieldData maps every child field of an entity
 * without filtering. PrepareEntityFieldDetails keeps only Table and PickupList fields and, for
 * tables, asks the data-management service and a DAL for the real schema. The class holds no
 * fields of its own, so calls can come in any order and results depend only on the configuration
 * document and those services.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using NorbeVex.Library;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.ServiceContracts.DataManagement;

#endregion

namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Provides an API to get configuration information about entities and fields.
    /// </summary>
    public class QueryConfigurationService : NorbeVex.Services.BaseService, IQueryConfigurationService
    {
        #region IQueryConfigurationService
        /// <summary>
        /// Returns all audit fields from the configuration.
        /// </summary>
        /// <returns>Field details dictionary.</returns>
        public Dictionary<string, AuditFields> GetAuditFieldsFromConfigurationFile()
        {
            // The document is fetched on every call rather than stored in the service, so each
            // lookup sees whatever QueryXMLConfigurationManager currently returns.
            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            const string auditFieldxPath = "QueryBuilderConfiguration/AuditFieldConfiguration/AuditFields/Field";
            XmlNodeList auditFieldList = xmlDoc.SelectNodes(auditFieldxPath);
            Dictionary<string, AuditFields> dictionary = new Dictionary<string, AuditFields>();
            // With no Field elements the loop is skipped and an empty dictionary comes back, never
            // null.
            if (auditFieldList.Count > 0)
            {
                foreach (XmlElement auditField in auditFieldList)
                {
                    AuditFields field = new AuditFields
                    {
                        FieldId = auditField.GetAttribute("Identifier"),
                        ReferenceTable = auditField.GetAttribute("ReferenceTable"),
                        ReferenceColumn = auditField.GetAttribute("ReferenceColumn"),
                        DisplayColumn = auditField.GetAttribute("DisplayColumn"),
                        DisplayName = auditField.GetAttribute("DisplayName"),
                        TenantColumnName = auditField.GetAttribute("TenantColumn"),
                        ReferenceEntity = auditField.GetAttribute("ReferenceEntity")
                    };
                    // An absent or empty ReferenceTableSchema attribute falls back to "dbo";
                    // GetAttribute yields an empty string for a missing attribute, which
                    // IsNullOrEmpty catches.
                    var refernceTableSchema = auditField.GetAttribute("ReferenceTableSchema");
                    field.ReferenceTableSchemaName = string.IsNullOrEmpty(refernceTableSchema) ? "dbo" : refernceTableSchema;
                    // Entries are keyed by the Identifier attribute; Dictionary.Add throws
                    // ArgumentException if two Field elements share the same Identifier.
                    dictionary.Add(field.FieldId, field);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns all field configuration for the given entityIds.
        /// </summary>
        /// <param name="entityIds">Entity identifiers.</param>
        /// <param name="tenantId">Tenant Id.</param>
        /// <returns>field configuration dictionary.</returns>
        public Dictionary<string, List<EntityFieldDetails>> GetEntityFieldDetailsFromConfig(List<string> entityIds, string tenantId)
        {
            // Only the list itself is checked; tenantId is not read anywhere in this method.
            Guard.Null(nameof(entityIds), entityIds);
            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            Dictionary<string, List<EntityFieldDetails>> entityFieldConfigDictionary = new Dictionary<string, List<EntityFieldDetails>>();
            foreach (string entityId in entityIds)
            {
                List<EntityFieldDetails> entityFieldDetails = new List<EntityFieldDetails>();
                string entityXpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{entityId}']";
                // SelectSingleNode takes the first Entity whose Identifier matches, so later
                // duplicates in the configuration are not seen.
                XmlNode entityNode = xmlDoc.SelectSingleNode(entityXpath);
                // Entities that are missing or have no children get no dictionary entry at all, so
                // callers must not assume every requested id appears as a key.
                if (entityNode == null || entityNode.ChildNodes == null || entityNode.ChildNodes.Count < 1)
                {
                    continue;
                }
                XmlElement parentNode = (XmlElement)entityNode;

                // Every child of the entity is passed on and cast to XmlElement inside
                // PrepareEntityFieldData, so the entity's children are expected to be elements.
                foreach (XmlNode xmlNode in entityNode.ChildNodes)
                {
                    EntityFieldDetails entityFieldData = PrepareEntityFieldData(parentNode, xmlNode);
                    if (entityFieldData != null)
                    {
                        entityFieldDetails.Add(entityFieldData);
                    }
                }
                // When the same id is requested twice, the later pass overwrites the earlier list;
                // both come from the same node, so the content is equal.
                if (entityFieldConfigDictionary.ContainsKey(entityId))
                {
                    entityFieldConfigDictionary[entityId] = entityFieldDetails;
                }
                else
                {
                    entityFieldConfigDictionary.Add(entityId, entityFieldDetails);
                }                
            }
            return entityFieldConfigDictionary;
        }

        /// <summary>
        /// Gets the reference field data.
        /// </summary>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="mappedColumnName">Name of the mapped column.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns>reference field details.</returns>
        public EntityFieldDetails GetReferenceFieldData(string entityId, string mappedColumnName, string tenantId)
        {
            // Both arguments must be non-empty; tenantId is only forwarded to the metadata lookup
            // for Table fields.
            Guard.NullOrEmpty(nameof(entityId), entityId);
            Guard.NullOrEmpty(nameof(mappedColumnName), mappedColumnName);

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            string xPath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{entityId}']/Field[@MappedColumnName='{mappedColumnName}']";
            XmlElement selectedFieldNode = (XmlElement)xmlDoc.SelectSingleNode(xPath);

            // A Field without attributes is treated as not configured and yields null, like a
            // missing node.
            if ((selectedFieldNode == null) || (selectedFieldNode.Attributes.Count == 0))
            {
                return null;
            }
            // This returns null as well for fields whose Type is neither Table nor PickupList, or
            // whose reference attributes are incomplete.
            return this.PrepareEntityFieldDetails(selectedFieldNode, mappedColumnName, tenantId);
        }

        /// <summary>
        /// Gets the reference column data for field information.
        /// </summary>
        /// <param name="referenceFieldDetails">The reference field details.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns>retrieve reference column data.</returns>
        public EntityFieldDetails GetReferenceColumnDataForFieldInfo(NorbeVex.Model.Reporting.EntityFieldInfo referenceFieldDetails, string tenantId)
        {
            Guard.Null("referenceField", referenceFieldDetails);
            Guard.NullOrEmpty("referenceField.MappedFieldName", referenceFieldDetails.MappedFieldName, true);
            Guard.Null(nameof(tenantId), tenantId);

            // An empty EntityName is not an error here: the method returns null so callers can
            // skip fields that have no owning entity.
            if (string.IsNullOrEmpty(referenceFieldDetails.EntityName))
            {
                return null;
            }

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            string xPath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{referenceFieldDetails.EntityName}']/Field[@MappedColumnName='{referenceFieldDetails.MappedFieldName}']";
            // The as-cast gives null instead of throwing if the XPath matches something other than
            // an element.
            XmlElement selectedFieldNode = xmlDoc.SelectSingleNode(xPath) as XmlElement;

            if ((selectedFieldNode == null) || (selectedFieldNode.Attributes.Count == 0))
            {
                return null;
            }

            return this.PrepareEntityFieldDetails(selectedFieldNode, referenceFieldDetails.MappedFieldName, tenantId);
        }

        /// <summary>
        /// Gets the reference column data.
        /// </summary>
        /// <param name="referenceFieldNames">The referenced field names formatted as EntityId.MappedColumnName.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns> gets the reference column data.</returns>
        public Dictionary<string, EntityFieldDetails> GetReferenceColumnData(List<string> referenceFieldNames, string tenantId)
        {
            // The list must contain at least one name, and tenantId must be non-null because Table
            // fields use it to load reference entity metadata.
            Guard.NullOrEmptyEnumerable(nameof(referenceFieldNames), referenceFieldNames);
            Guard.Null(nameof(tenantId), tenantId);

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            Dictionary<string, EntityFieldDetails> referredColumnDetails = new Dictionary<string, EntityFieldDetails>();

            foreach (string referenceFieldName in referenceFieldNames)
            {
                // The first pattern takes the run of non-dot characters at the start that is
                // followed by a dot, and the second takes the run after the last dot. For
                // "Order.CustomerId" this gives "Order" and "CustomerId"; for "A.B.C" it gives "A"
                // and "C"; for "Order" with no dot both fail and the name is skipped.
                Match entityNameMatch = Regex.Match(referenceFieldName, @"^[^.]+(?=\.)");
                Match mappedColumnNameMatch = Regex.Match(referenceFieldName, @"(?<=\.)[^.]+$");

                if (entityNameMatch.Success && mappedColumnNameMatch.Success)
                {
                    string entityId = entityNameMatch.Groups[0].ToString();
                    string mappedColumnName = mappedColumnNameMatch.Groups[0].ToString();

                    // Retrieve the reference column details from the configuration
                    string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{entityId}']/Field[@MappedColumnName='{mappedColumnName}']";
                    // SelectNodes is used instead of SelectSingleNode so that every Field sharing
                    // the mapped column name under that entity is collected.
                    XmlNodeList selectedFieldNodes = xmlDoc.SelectNodes(xpath);

                    if (selectedFieldNodes == null || selectedFieldNodes.Count == 0)
                    {
                        continue;
                    }
                    foreach (object item in selectedFieldNodes)
                    {
                        XmlElement selectedFieldNode = (XmlElement)(XmlNode)item;
                        // Fields that PrepareEntityFieldDetails rejects (other types, or missing
                        // reference table, column or picklist attributes) come back null and are
                        // skipped.
                        EntityFieldDetails entityFieldData = this.PrepareEntityFieldDetails(selectedFieldNode, mappedColumnName, tenantId);
                        if (entityFieldData == null)
                        {
                            continue;
                        }
                        // The shared result dictionary is filled in place; key choice and
                        // duplicate handling happen in PrepareReferenceFieldsList.
                        PrepareReferenceFieldsList(referredColumnDetails, entityFieldData);
                    }
                }
            }
            return referredColumnDetails;
        }

        /// <summary>
        /// Gets the reference entity id for table name.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="schemaName">Name of the schema.</param>
        /// <returns> gets the reference entity id.</returns>
        public string GetReferenceEntityIdForTableName(string tableName, string schemaName)
        {
            // Missing input yields an empty string rather than an exception, and
            // PrepareEntityFieldDetails stores that value directly as the entity identifier.
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(schemaName))
            {
                return string.Empty;
            }

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            // Both TableName and Schema must match exactly, so an Entity without a Schema
            // attribute is never found here, even though PrepareEntityFieldData treats such
            // entities as "dbo".
            string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@TableName='{tableName}'][@Schema='{schemaName}']";
            XmlElement selectedFieldNode = xmlDoc.SelectSingleNode(xpath) as XmlElement;

            if ((selectedFieldNode == null) || (selectedFieldNode.Attributes.Count == 0))
            {
                return string.Empty;
            }

            // The first matching entity's Identifier is returned; if the attribute is absent,
            // GetAttribute gives an empty string.
            return selectedFieldNode.GetAttribute("Identifier");
        }

        /// <summary>
        /// Gets the name of the mapped column name.
        /// </summary>
        /// <param name="primaryEntityId">The primary entity identifier.</param>
        /// <param name="referredEntityId">The referred entity identifier.</param>
        /// <returns>
        /// mapped column Id.
        /// </returns>
        public string GetMappedColumnNameSingle(string primaryEntityId, string referredEntityId)
        {
            // Unlike GetMappedColumnName, this returns only the first Field that refers to the
            // other entity.
            Guard.NullOrEmpty(nameof(primaryEntityId), primaryEntityId);
            Guard.NullOrEmpty(nameof(referredEntityId), referredEntityId);

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            string mappedColumnName = string.Empty;
            string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{primaryEntityId}']/Field[@ReferenceEntity='{referredEntityId}']";
            XmlElement selectedFieldNode = xmlDoc.SelectSingleNode(xpath) as XmlElement;
            if (selectedFieldNode != null)
            {
                mappedColumnName = selectedFieldNode.GetAttribute("MappedColumnName");
            }

            // A missing Field and a Field whose MappedColumnName is empty are both reported with
            // the same QueryConfigurationException.
            if (string.IsNullOrEmpty(mappedColumnName))
            {
                throw new QueryConfigurationException($"Mapped Column Name is not configured for the entities '{primaryEntityId}' - '{referredEntityId}'.");
            }

            return mappedColumnName;
        }

        /// <summary>
        /// Gets the name of the mapped column.
        /// </summary>
        /// <param name="primaryEntityId">The primary entity identifier.</param>
        /// <param name="referredEntityId">The referred entity identifier.</param>
        /// <returns>
        /// mapped column name.
        /// </returns>
        public Dictionary<string, string> GetMappedColumnName(string primaryEntityId, string referredEntityId)
        {
            Guard.NullOrEmpty(nameof(primaryEntityId), primaryEntityId);
            Guard.NullOrEmpty(nameof(referredEntityId), referredEntityId);

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{primaryEntityId}']/Field[@ReferenceEntity='{referredEntityId}']";
            // All Fields of the primary entity that point at the referred entity are collected,
            // because one entity may reference another through several columns.
            XmlNodeList selectedFieldNodes = xmlDoc.SelectNodes(xpath);
            
            if (selectedFieldNodes == null || selectedFieldNodes.Count == 0)
            {
                // An entity pair with no linking Field is a configuration error and throws instead
                // of returning an empty dictionary.
                throw new QueryConfigurationException($"Mapped Column Name is not configured for the entities '{primaryEntityId}' - '{referredEntityId}'.");
            }
            Dictionary<string, string> mappedColumnList = new Dictionary<string, string>();
            foreach (object item in selectedFieldNodes)
            {
                XmlElement selectedFieldNode = (XmlElement)(XmlNode)item;
                string mappedColumnName = selectedFieldNode.GetAttribute("MappedColumnName");
                // The first link is keyed by the bare referred entity id and later links get a
                // "(column)" suffix. With Order fields BillTo and ShipTo both referring to
                // Customer, the result is {"Customer": "BillTo", "Customer(ShipTo)": "ShipTo"}.
                if (!mappedColumnList.ContainsKey(referredEntityId))
                {
                    mappedColumnList.Add(referredEntityId, mappedColumnName);
                }
                else
                {
                    mappedColumnList.Add(referredEntityId + "(" + mappedColumnName + ")", mappedColumnName);
                }
            }

            if (mappedColumnList.Count == 0)
            {
                throw new QueryConfigurationException($"Mapped Column Name is not configured for the entities '{primaryEntityId}' - '{referredEntityId}'.");
            }

            return mappedColumnList;
        }

        /// <summary>
        /// Gets the name of the tenant column for entity.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <returns>
        /// tenant column name.
        /// </returns>
        public string GetTenantColumnForEntity(string entityIdentifier)
        {
            // Missing input and an unknown entity both give an empty string, as does an entity
            // without a TenantColumn attribute.
            if (string.IsNullOrEmpty(entityIdentifier))
            {
                return string.Empty;
            }

            string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@Identifier='{entityIdentifier}']";
            XmlElement selectedFieldNode = QueryXMLConfigurationManager.GetQueryXMLDocument().SelectSingleNode(xpath) as XmlElement;
            if (selectedFieldNode == null || selectedFieldNode.Attributes == null || selectedFieldNode.Attributes.Count == 0)
            {
                return string.Empty;
            }
            return selectedFieldNode.GetAttribute("TenantColumn");
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Prepares the reference fields list.
        /// </summary>
        /// <param name="referredColumnDetails">The referred column details.</param>
        /// <param name="referencedEntityFieldData">The referenced entity field data.</param>
        private static void PrepareReferenceFieldsList(Dictionary<string, EntityFieldDetails> referredColumnDetails, EntityFieldDetails referencedEntityFieldData)
        {
            // Only Table and PickupList entries are added; any other Type leaves the dictionary
            // unchanged.
            string key = string.Empty;
            switch (referencedEntityFieldData.Type)
            {
                case "Table":
                    {
                        // The first Table field for an entity uses the bare entity id as key, and
                        // later ones get the mapped column appended. For example "Customer", then
                        // "Customer(ShipToId)". Add still throws if that suffixed key already
                        // exists.
                        key = referencedEntityFieldData.EntityIdentifier;
                        if (referredColumnDetails.ContainsKey(key))
                        {
                            key = referencedEntityFieldData.EntityIdentifier + "(" + referencedEntityFieldData.MappedColumnName + ")";
                        }
                        referredColumnDetails.Add(key, referencedEntityFieldData);
                        break;
                    }
                case "PickupList":
                    {
                        // Picklist keys depend only on the mapped column name. The first entry
                        // wins, and later fields with the same column are silently dropped.
                        key = "PickupList(" + referencedEntityFieldData.MappedColumnName + ")";
                        if (!referredColumnDetails.ContainsKey(key))
                        {
                            referredColumnDetails.Add(key, referencedEntityFieldData);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Prepares the entity field data.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="xmlNode">The XML node.</param>
        /// <returns>
        /// prepare entity field data.
        /// </returns>
        private static EntityFieldDetails PrepareEntityFieldData(XmlElement parentNode, XmlNode xmlNode)
        {
            // An Entity element without a Schema attribute is treated as "dbo". For Schema="" and
            // TableName="Order", SchemaTableName becomes "dbo.Order".
            var parentNodeSchema = parentNode.GetAttribute("Schema");
            string entitySchemaName = string.IsNullOrEmpty(parentNodeSchema) ? "dbo" : parentNodeSchema;
            var parentNodeTableName = parentNode.GetAttribute("TableName");
            string parentNodeSchemaTableName = entitySchemaName + "." + parentNodeTableName;

            XmlElement node = (XmlElement)xmlNode;
            // MappedColumnName feeds MappedColumnName, ColumnName and ColumnId alike, so all three
            // hold the same value.
            EntityFieldDetails entityFieldInfo = new EntityFieldDetails
            {
                FieldIdentifier = node.GetAttribute("Identifier"),
                MappedColumnName = node.GetAttribute("MappedColumnName"),
                Type = node.GetAttribute("Type"),
                ColumnName = node.GetAttribute("MappedColumnName"),
                DisplayName = node.GetAttribute("DisplayName"),
                ColumnId = node.GetAttribute("MappedColumnName"),
                EntityIdentifier = parentNode.GetAttribute("Identifier"),
                SchemaName = entitySchemaName,
                SchemaTableName = parentNodeSchemaTableName,
                ReferenceEntityName = node.GetAttribute("ReferenceEntity")
            };

            // Without a DisplayName attribute the column name is shown instead.
            if (string.IsNullOrEmpty(entityFieldInfo.DisplayName))
            {
                entityFieldInfo.DisplayName = entityFieldInfo.ColumnName;
            }

            // Reference attributes are read only for the two known types. Other types still
            // produce an object, so this method never returns null.
            switch (entityFieldInfo.Type)
            {
                case "PickupList":
                    entityFieldInfo.ReferencePickListId = node.GetAttribute("ReferencePickListId");
                    entityFieldInfo.ReferencePickListName = node.GetAttribute("ReferencePickListName");
                    break;
                case "Table":
                    entityFieldInfo.ReferenceTableName = node.GetAttribute("ReferenceTable");
                    entityFieldInfo.ReferenceColumnName = node.GetAttribute("ReferenceColumn");
                    entityFieldInfo.DisplayColumnName = node.GetAttribute("DisplayColumn");
                    entityFieldInfo.TenantColumnName = node.GetAttribute("TenantColumn");
                    break;
            }
            return entityFieldInfo;
        }

        /// <summary>
        /// Prepares the field details.
        /// </summary>
        /// <param name="selectedFieldNode">The selected field node.</param>
        /// <param name="mappedColumnName">The mapped column name.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns> prepares the field details.</returns>
        private EntityFieldDetails PrepareEntityFieldDetails(XmlElement selectedFieldNode, string mappedColumnName, string tenantId)
        {
            // This check repeats the callers' checks. mappedColumnName is used only here, while
            // the stored name comes from the element itself.
            if ((selectedFieldNode == null) || (selectedFieldNode.Attributes.Count == 0) || string.IsNullOrEmpty(mappedColumnName))
            {
                return null;
            }
            EntityFieldDetails columnDetail = new EntityFieldDetails();
            columnDetail.FieldIdentifier = selectedFieldNode.GetAttribute("Identifier");
            columnDetail.MappedColumnName = selectedFieldNode.GetAttribute("MappedColumnName");
            columnDetail.Type = selectedFieldNode.GetAttribute("Type");
            columnDetail.ReferenceEntityName = selectedFieldNode.GetAttribute("ReferenceEntity");
            switch (columnDetail.Type)
            {
                case "Table":
                    columnDetail.ReferenceTableName = selectedFieldNode.GetAttribute("ReferenceTable");
                    columnDetail.ReferenceColumnName = selectedFieldNode.GetAttribute("ReferenceColumn");
                    // Table fields without both ReferenceTable and ReferenceColumn are rejected
                    // before any service or database call is made.
                    if (string.IsNullOrEmpty(columnDetail.ReferenceTableName) || string.IsNullOrEmpty(columnDetail.ReferenceColumnName))
                    {
                        return null;
                    }
                    columnDetail.DisplayColumnName = selectedFieldNode.GetAttribute("DisplayColumn");
                   
                    // The reference entity's metadata decides which connection string names the
                    // database holding the reference table. Without metadata, or without a
                    // configured name, "NorbeVexConnectionString" is used.
                    var entityMetadataService = ServiceLocator.Resolve<IDataManagementService>();
                    var referenceEntity = entityMetadataService.GetEntityMetaData(columnDetail.ReferenceEntityName, tenantId);
                    var queryEntityDAL = (IQueryEntityDAL)NorbeVex.Library.DataAccessLayer.DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
                    var connectionString = referenceEntity != null && !string.IsNullOrEmpty(referenceEntity.EntitySchemaTableConnectionStringName)?referenceEntity.EntitySchemaTableConnectionStringName: "NorbeVexConnectionString";
                    // The schema is taken from the database rather than from the configuration, so
                    // ReferenceSchemaTableName follows the table's real location.
                    var referenceEntitySchemaName = queryEntityDAL.GetSchemaForTableAndColumnWithConnectionString(columnDetail.ReferenceColumnName, columnDetail.ReferenceTableName, connectionString);
                    // EntityIdentifier is set only when the Field has no ReferenceEntity
                    // attribute. It is then looked up by table and schema, and becomes an empty
                    // string when no Entity matches.
                    if (string.IsNullOrEmpty(columnDetail.ReferenceEntityName))
                    {
                        var referencedEntityName = this.GetReferenceEntityIdForTableName(columnDetail.ReferenceTableName, referenceEntitySchemaName);
                        columnDetail.EntityIdentifier = referencedEntityName;
                    }
                    columnDetail.SchemaName = referenceEntitySchemaName;
                    // With schema "sales" and ReferenceTable "Customer", this yields
                    // "sales.Customer".
                    columnDetail.ReferenceSchemaTableName = columnDetail.SchemaName + "." + columnDetail.ReferenceTableName;
                    break;

                case "PickupList":
                    columnDetail.ReferencePickListName = selectedFieldNode.GetAttribute("ReferencePickListName");
                    columnDetail.ReferencePickListId = selectedFieldNode.GetAttribute("ReferencePickListId");

                    // A picklist needs both its id and its name; missing either one yields null.
                    if (string.IsNullOrEmpty(columnDetail.ReferencePickListId) || string.IsNullOrEmpty(columnDetail.ReferencePickListName))
                    {
                        return null;
                    }
                    break;
                // Only Table and PickupList fields produce a result from this builder.
                default: return null;
            }
            return columnDetail;
        }

        /// <summary>
        /// Gets the entity field details for schema table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="schemaName">Name of the schema.</param>
        /// <returns>
        /// gets the entity field details.
        /// </returns>
        public EntityFieldDetails GetEntityFieldDetailsForSchemaTable(string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(schemaName))
            {
                return null;
            }

            XmlDocument xmlDoc = QueryXMLConfigurationManager.GetQueryXMLDocument();
            // The match requires an explicit Schema attribute equal to schemaName, as in
            // GetReferenceEntityIdForTableName.
            string xpath = $"QueryBuilderConfiguration/EntityFieldConfiguration/Entity[@TableName='{tableName}'][@Schema='{schemaName}']";
            XmlElement selectedFieldNode = xmlDoc.SelectSingleNode(xpath) as XmlElement;

            if ((selectedFieldNode == null) || (selectedFieldNode.Attributes.Count == 0))
            {
                return null;
            }
            // Schema and table come from the arguments, not from the element, while the tenant
            // column, status column and identifier come from the matched Entity and are empty
            // strings when absent.
            EntityFieldDetails columnDetail = new EntityFieldDetails
            {
                SchemaName = schemaName,
                TableName = tableName,
                SchemaTableName = schemaName + "." + tableName,
                TenantColumnName = selectedFieldNode.GetAttribute("TenantColumn"),
                StatusColumnName = selectedFieldNode.GetAttribute("StatusColumn"),
                EntityIdentifier = selectedFieldNode.GetAttribute("Identifier")
            };

            return columnDetail;
        }
        #endregion
    }
}
