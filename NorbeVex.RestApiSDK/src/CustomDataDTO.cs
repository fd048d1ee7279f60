/*
 * Holds custom field values for one entity record: CustomDataDTO names the entity, the reference
 * id and an optional tenant, and holds FieldDataDTO field id/value pairs.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorbeVex.RestApiSDK
{
    public class CustomDataDTO
    {
        [Required]
        public string entity_id { get; set; }

        [Required]
        public string ref_id { get; set; }
        public Nullable<Guid> tenant_id { get; set; }

        [Required]
        public FieldDataDTO[] data { get; set; }
    }

    public class FieldDataDTO
    {
        [Required]
        public string field_id { get; set; }

        [Required]
        public string value { get; set; }
    }
}
