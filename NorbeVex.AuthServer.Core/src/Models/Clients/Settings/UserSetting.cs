/*
 * One user attribute as an entity row, mapped by the UserSettings set of ClientSettingsEntities:
 * user id, attribute id and value, creator and creation time, nullable update fields and a status
 * flag.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Clients.Settings
{
    public class UserSetting
    {
        public System.Guid UserSetting_UserID { get; set; }
        public string UserSetting_AttributeID { get; set; }
        public string UserSetting_AttributeValue { get; set; }
        public System.Guid UserSetting_CreatedBy { get; set; }
        public System.DateTime UserSetting_CreatedOn { get; set; }
        public Nullable<System.Guid> UserSetting_UpdatedBy { get; set; }
        public Nullable<System.DateTime> UserSetting_UpdatedOn { get; set; }
        public bool UserSetting_Status { get; set; }
    }
}
