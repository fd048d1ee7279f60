/*
 * One tenant attribute as an entity row, mapped by the TenantSettings set of
 * ClientSettingsEntities: tenant id, attribute id and value, creator and creation time, nullable
 * update fields and a status flag.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Clients.Settings
{
    public class TenantSetting
    {
        public System.Guid TenantSetting_TenantID { get; set; }
        public string TenantSetting_AttributeID { get; set; }
        public string TenantSetting_AttributeValue { get; set; }
        public System.Guid TenantSetting_CreatedBy { get; set; }
        public System.DateTime TenantSetting_CreatedOn { get; set; }
        public Nullable<System.Guid> TenantSetting_UpdatedBy { get; set; }
        public Nullable<System.DateTime> TenantSetting_UpdatedOn { get; set; }
        public bool TenantSetting_Status { get; set; }
    }
}
