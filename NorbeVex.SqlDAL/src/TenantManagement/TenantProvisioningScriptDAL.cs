/*
 * Copies tenant-independent seed data (role privileges, pick-up list values, event templates and
 * notification templates) into one tenant by running raw SQL against a single configured
 * connection. Each public method builds one SQL text, binds its values through AddParameter and
 * runs it as a single non-query. The methods share no instance state; they share only the static
 * admin tenant id read from app settings. Template copies first map each source template id to a
 * fresh id in a temporary table, so that dependent locale and event rows can point at the new
 * copies.
 */
namespace NorbeVex.SqlDAL.TenantManagement
{
    using NorbeVex.DAL.TenantManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using System;
    using System.Configuration;
    using System.Data.Common;
    using System.Text;


    ///<summary>
    ///TenantProvisioningScriptDAL
    ///</summary>
    public class TenantProvisioningScriptDAL : ITenantProvisioningScriptDAL
    {
        /// <summary>
        /// Read once when the type is initialised. A missing or empty app setting falls back to the
        /// built-in id. Role privileges and event templates owned by this tenant are treated as
        /// global defaults to copy.
        /// </summary>
        public static string ProductAdminTenantId = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ProductAdminTenantId"]) ? ConfigurationManager.AppSettings["ProductAdminTenantId"] : "b590cd25-3093-df11-8deb-001ec9dab123";

        /// <summary>
        /// Names the connection entry passed to CelloDbFactory; CopyEventTemplates and
        /// CopyNotificationTemplates pass the same literal directly instead of calling this.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// The parameter is created through the command's own provider, so it matches the command
        /// type. A null value is stored as an empty string, so a null tenant or user id reaches SQL
        /// as '' rather than as a database NULL.
        /// </summary>
        private static void AddParameter(DbCommand dbCommand, string name, object value)
        {
            DbParameter parameter = dbCommand.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? string.Empty;
            dbCommand.Parameters.Add(parameter);
        }

        #region ITenantProvisioningScriptDAL Members

        ///<summary>
        /// Copy Global Roles to Specific Tenant
        ///</summary>
        ///<param name="tenantId"></param>
        public void CopyGlobalRoles(string tenantId)
        {
            // Copies every role privilege that has no tenant or belongs to the product admin
            // tenant, but only where the role itself has no tenant code. Each copy is stamped with
            // the new tenant, the current user, the current time and status 1.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append("INSERT INTO RolePrivileges (RolePrivilege_TenantId,RolePrivilege_RoleId,RolePrivilege_PrivilegeId,RolePrivilege_CreatedBy,RolePrivilege_CreatedOn,RolePrivilege_Status)");
            // DISTINCT collapses a role/privilege pair that exists both with a NULL tenant and
            // with the admin tenant. For example, role R with privilege P in both places yields a
            // single row for the new tenant.
            strBuilder.Append(" ( select distinct @TenantId,RolePrivilege_RoleId,RolePrivilege_PrivilegeId,@UserId,GETDATE(),1");
            strBuilder.Append(" FROM RolePrivileges RP INNER JOIN Roles RD on RD.Role_ID=RP.RolePrivilege_RoleID ");
            strBuilder.Append(" WHERE ([RolePrivilege_TenantID] IS NULL OR [RolePrivilege_TenantID]=@ProductAdminTenantId) and RD.Role_TenantCode IS NULL )");

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strBuilder.ToString();
            AddParameter(dbCommand, "@TenantId", tenantId);
            // The creator recorded on each copied row comes from UserIdentity.UserId; a null id
            // becomes '' through AddParameter.
            AddParameter(dbCommand, "@UserId", UserIdentity.UserId);
            AddParameter(dbCommand, "@ProductAdminTenantId", ProductAdminTenantId);
            db.ExecuteNonQuery(dbCommand);

        }

        ///<summary>
        /// Copy Global Pickup Lists to Specific Tenant
        ///</summary>
        ///<param name="tenantId"></param>
        public void CopyGlobalPickuplists(string tenantId)
        {
            // Takes only global values with status 1. Item ids and list ids are kept unchanged, so
            // the tenant's rows reuse the same ids as the global rows and differ only in tenant
            // code and audit columns.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append("INSERT INTO PickupListValue (PickupListValue_ItemId,PickupListValue_ItemName,PickupListValue_PickupListId,PickupListValue_Description,PickupListValue_TenantCode,PickupListValue_CreatedBy,PickupListValue_CreatedOn,PickupListValue_Status)");
            strBuilder.Append(" (SELECT PickupListValue_ItemId,PickupListValue_ItemName,PickupListValue_PickupListId,PickupListValue_Description,@TenantId,@UserId,GETDATE(),1");
            strBuilder.Append(" FROM PickupListValue P WHERE P.PickupListValue_TenantCode IS NULL AND P.PickupListValue_Status = 1)");

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strBuilder.ToString();
            AddParameter(dbCommand, "@TenantId", tenantId);
            AddParameter(dbCommand, "@UserId", UserIdentity.UserId);
            db.ExecuteNonQuery(dbCommand);

        }

        ///<summary>
        /// Copy default event templates to specific tenant
        ///</summary>
        ///<param name="tenantId"></param>
        public void CopyEventTemplates(string tenantId)
        {
            Database db = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
            Random rand = new Random();
            // Random.Next excludes its upper bound, so the suffix runs from 1 to 99998. The '#'
            // prefix makes this a SQL Server local temporary table, visible only to the session
            // that runs this batch.
            string tableName = "#TempIds_" + rand.Next(1, 99999).ToString();

            string category = "EventTemplate";

            StringBuilder query = new System.Text.StringBuilder();
            query.AppendFormat("CREATE TABLE {0} (OldTemplateId varchar(50),  NewTemplateId varchar(50), EventId varchar(50));", tableName);
            // The join yields one row per event template link, each with its own NEWID. A template
            // linked to two events therefore gets two new ids and is copied twice.
            query.AppendFormat("INSERT INTO {0} (OldTemplateId, NewTemplateId, EventId) select T.Template_Id, NEWID(), ET.EventTemplate_EventId from Template as T inner join EventTemplate as ET on T.Template_Id = ET.EventTemplate_TemplateId  where Template_Category='{1}' and Template_TenantId=@ProductAdminTenantId;", tableName, category);

            //insert Template
            query.Append("INSERT INTO Template(Template_Id, Template_TenantId, Template_Name, Template_Description, Template_Category, Template_CreatedBy, Template_CreatedOn, Template_Status)");
            // Each mapping row produces one new template for the tenant, keeping the source name,
            // description, category and creator but taking the current time and status 1.
            query.AppendFormat("select O.NewTemplateId,@TenantId, Template_Name, [Template_Description],[Template_Category],[Template_CreatedBy],GETDATE(),1 from Template as T inner join {0} as O on T.Template_Id = O.OldTemplateId;", tableName);

            //Insert LocaleTemplate
            query.Append("INSERT INTO LocaleTemplate([LocaleTemplate_TemplateId],[LocaleTemplate_LocaleId],[LocaleTemplate_Content],[LocaleTemplate_Id] ,[LocaleTemplate_LocaleName],[LocaleTemplate_CreatedBy],[LocaleTemplate_CreatedOn],[LocaleTemplate_Status])");
            // Only the template id is remapped and each locale row gets a new id; the original
            // audit columns and status are copied as they are.
            query.AppendFormat("select O.NewTemplateId, [LocaleTemplate_LocaleId],[LocaleTemplate_Content],NEWID() ,[LocaleTemplate_LocaleName],[LocaleTemplate_CreatedBy],[LocaleTemplate_CreatedOn],[LocaleTemplate_Status] from LocaleTemplate as L inner join {0} as O on L.LocaleTemplate_TemplateId= O.OldTemplateId;", tableName);

            //Insert EventTemplate            
            query.Append("INSERT INTO EventTemplate([EventTemplate_Id], [EventTemplate_EventId], [EventTemplate_TenantId], [EventTemplate_TemplateId])");
            // Links each stored event id to its new template for the tenant, straight from the
            // mapping table.
            query.AppendFormat("select NEWID(), EventId,@TenantId, NewTemplateId from {0};", tableName);

            // The drop runs in the same batch, and so in the same session in which the temporary
            // table exists.
            query.AppendFormat("Drop Table {0};", tableName);

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            AddParameter(dbCommand, "@TenantId", tenantId);
            AddParameter(dbCommand, "@ProductAdminTenantId", ProductAdminTenantId);
            // All statements go out in one ExecuteNonQuery call; the code shown opens no explicit
            // transaction around them.
            db.ExecuteNonQuery(dbCommand);
        }

        ///<summary>
        /// Copy Notification Templates to Specific Tenant
        ///</summary>
        ///<param name="tenantId"></param>
        public void CopyNotificationTemplates(string tenantId)
        {
            Database db = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
            Random rand = new Random();
            string tableName = "#TempIds_" + rand.Next(1, 99999).ToString();

            string category = "NotificationTemplate";

            StringBuilder query = new System.Text.StringBuilder();
            query.AppendFormat("CREATE TABLE {0} (OldTemplateId varchar(50),  NewTemplateId varchar(50));", tableName);
            query.AppendFormat("INSERT INTO {0} (OldTemplateId, NewTemplateId) ", tableName);
            // The joins can return one template several times when several notification details
            // use it, so the template ids are made distinct first and each template gets a single
            // new id and is copied once.
            query.Append("select X.Template_Id, NEWID() from (select distinct T.Template_Id from Template as T ");
            query.Append(" inner join EmailContentDetails as ECD on T.Template_Id = ECD.EmailContentDetails_TemplateId ");
            query.Append(" inner join NotificationDetails as ND on ND.NotificationDetails_ContentDetailsId = ECD.EmailContentDetails_ContentDetailsId ");
            // Only templates referenced by content details of notification details with no tenant
            // are taken. Unlike CopyEventTemplates, templates are not filtered by the admin
            // tenant.
            query.AppendFormat(" where T.Template_Category = '{0}' AND ND.NotificationDetails_TenantId IS NULL AND ECD.EmailContentDetails_TemplateId IS NOT NULL) as X;", category);

            //Insert template
            query.Append("INSERT INTO Template(Template_Id, Template_TenantId, Template_Name, Template_Description, Template_Category, Template_CreatedBy, Template_CreatedOn, Template_Status)");
            query.Append("select O.NewTemplateId,@TenantId, Template_Name, Template_Description,Template_Category,Template_CreatedBy,GETDATE(),1 from Template as T ");
            query.AppendFormat("inner join {0} as O on T.Template_Id = O.OldTemplateId;", tableName);

            //Insert LocaleTemplate
            query.Append("INSERT INTO LocaleTemplate(LocaleTemplate_TemplateId,LocaleTemplate_LocaleId,LocaleTemplate_Content,LocaleTemplate_Id,LocaleTemplate_LocaleName,LocaleTemplate_CreatedBy,LocaleTemplate_CreatedOn,LocaleTemplate_Status)");
            // As with event templates, locale rows keep their original audit columns and status.
            query.Append("select O.NewTemplateId,LocaleTemplate_LocaleId,LocaleTemplate_Content,NEWID(),LocaleTemplate_LocaleName,LocaleTemplate_CreatedBy,LocaleTemplate_CreatedOn,LocaleTemplate_Status from LocaleTemplate as L ");
            query.AppendFormat(" inner join {0} as O on L.LocaleTemplate_TemplateId= O.OldTemplateId;", tableName);

            // No EventTemplate rows are written here, so the mapping table is dropped right after
            // the locale copy.
            query.AppendFormat("Drop Table {0};", tableName);

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            AddParameter(dbCommand, "@TenantId", tenantId);
            // Only @TenantId is bound, because this batch uses neither @UserId nor
            // @ProductAdminTenantId.
            db.ExecuteNonQuery(dbCommand);
        }
        #endregion ITenantProvisioningScriptDAL Members
    }
}
