/*
 * Describes entity metadata returned by EntityMetadatasClient. An EntityMetadataDTO holds table
 * and schema names, privilege and feature lists, and an array of EntityFieldMetadataDTO, each of
 * which may point to an EntityExtendedColumnDetailsDTO. All three types are plain settable
 * properties filled by JSON deserialization, with no logic of their own.
 */
using System;

namespace NorbeVex.RestApiSDK
{
    public class EntityMetadataDTO
    {
        public string entity_id { get; set; }
        public string entity_name { get; set; }
        /// <summary>
        /// Nullable, so this stays null when the JSON carries no tenant.
        /// </summary>
        public Nullable<Guid> tenant_id { get; set; }
        public string entity_schema { get; set; }
        public string referenced_schema { get; set; }
        public string schema_table_name { get; set; }
        public string extended_schema_table_name { get; set; }
        public string[] privileges { get; set; }
        public string[] features { get; set; }
        public EntityFieldMetadataDTO[] fields { get; set; }
        public string primary_key { get; set; }
        public string extn_schema_table_connection_name { get; set; }
        public bool is_extensible { get; set; }
        public string entity_schema_table_connection_string_name { get; set; }
        public string display_column_name { get; set; }
        public string tenant_id_column_name { get; set; }
    }

    public class EntityFieldMetadataDTO
    {
        public string field_id { get; set; }
        public string entity_id { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public string field_name { get; set; }
        public string type_id { get; set; }
        public string validation_regex { get; set; }
        public bool is_unique { get; set; }
        public int length { get; set; }
        public string pickup_list_id { get; set; }
        public string mapped_column_name { get; set; }
        public string reference_table_name { get; set; }
        public string reference_entity_id { get; set; }
        public string reference_column_name { get; set; }
        public string extn_columndetails_id { get; set; }
        /// <summary>
        /// column_details stays null when the JSON omits it, so code that reads it needs a null
        /// check.
        /// </summary>
        public EntityExtendedColumnDetailsDTO column_details { get; set; }
        /// <summary>
        /// activated_date and deactivated_date cannot hold null, so an omitted value leaves
        /// DateTime.MinValue.
        /// </summary>
        public DateTime activated_date { get; set; }
        public DateTime deactivated_date { get; set; }
    }

    public class EntityExtendedColumnDetailsDTO
    {
        public string id { get; set; }
        public string column_name { get; set; }
    }
}
