/*
 * Stores workflow definitions, their task and router item rows and their designer UI model in SQL
 * tables, all through WorkflowDbHelper.Execute. Definition reads share one select that joins the
 * owning WorkFlow row and skips soft-deleted rows. ReadDefinitions turns each row into a
 * WorkflowDefinition by deserializing its XML and then setting the column values over it. Lookups
 * by workflow, tenant and filter share ScopeFilter and AddScope, which treat null and empty tenant
 * or filter ids alike. A published definition saved without a version gets the next number in its
 * scope before the upsert, and item and UI model saves delete any earlier row before inserting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Workflow definitions (their items kept as the definition's XML), their task and router
    /// rows and the designer's UI model in the workflow database. A tenant's definition is the
    /// published one of the highest version for its workflow, tenant and filter; an empty tenant
    /// or filter stands for the default one.
    /// </summary>
    public class WorkFlowDefinitionDAL : IWorkFlowDefinitionDAL
    {
        /// <summary>
        /// Status = 1 marks a live row and DeleteWorkflowDefinition sets 0, so every read built on
        /// this select hides deleted definitions. The LEFT JOIN keeps definitions whose workflow
        /// row is absent.
        /// </summary>
        private const string DefinitionColumns = "SELECT D.WfDefinitionId, D.WfId, D.TenantId, D.FilterId, D.DefinitionXml, D.Version, D.WfDefinitionStatus, D.CreatedBy, D.CreatedOn, D.UpdatedBy, D.UpdatedOn, " +
            "W.Name, W.Description, W.TenantId AS WfTenantId, W.ActiveVersion, W.WFInputFinderType FROM WFDefinition D LEFT JOIN WorkFlow W ON D.WfId = W.WfId WHERE D.Status = 1";

        /// <summary>
        /// ISNULL maps a stored NULL to '' and AddScope sends '' for a null argument. A null or
        /// empty tenant or filter therefore matches rows stored either way, which is how the
        /// default tenant and filter are found.
        /// </summary>
        private const string ScopeFilter = " AND D.WfId = @wfId AND ISNULL(D.TenantId, '') = @tenantId AND ISNULL(D.FilterId, '') = @filterId";

        public WorkflowDefinition GetWorkflowDefinition(string workflowId, string tenantId, string filterId)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);
            // Versions come newest first, so FirstOrDefault picks the highest published version,
            // or null if there is none.
            return ReadDefinitions(DefinitionColumns + ScopeFilter + " AND D.WfDefinitionStatus = 'Published' ORDER BY D.Version DESC",
                cmd => AddScope(cmd, workflowId, tenantId, filterId)).FirstOrDefault();
        }

        public List<WorkflowDefinition> GetAllWorkflowDefinitions(string workflowId, string tenantId, string filterId)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);
            // Returns every live definition of the scope whatever its status, newest version
            // first.
            return ReadDefinitions(DefinitionColumns + ScopeFilter + " ORDER BY D.Version DESC", cmd => AddScope(cmd, workflowId, tenantId, filterId));
        }

        public WorkflowDefinition GetWorkflowDefinition(string workflowDefinitionId)
        {
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            // Returns null when the id is unknown or the definition is deleted.
            return ReadDefinitions(DefinitionColumns + " AND D.WfDefinitionId = @id", cmd => cmd.Parameters.AddWithValue("@id", workflowDefinitionId)).FirstOrDefault();
        }

        public Dictionary<string, WorkflowDefinition> GetWorkflowDefinitions(List<string> workflowDefinitionIds)
        {
            var definitions = new Dictionary<string, WorkflowDefinition>();
            // Ids are de-duplicated and looked up with one query each. Ids with no live definition
            // are left out of the dictionary, and a null list gives an empty one.
            foreach (string id in (workflowDefinitionIds ?? new List<string>()).Distinct())
            {
                WorkflowDefinition definition = GetWorkflowDefinition(id);
                if (definition != null)
                {
                    definitions[id] = definition;
                }
            }
            return definitions;
        }

        public void SaveWorkflowDefinition(WorkflowDefinition workflowDefinition)
        {
            Guard.Null("workflowDefinition", workflowDefinition, false);
            // Only a published definition with no positive version is numbered here; drafts keep
            // the version they carry.
            if (workflowDefinition.Status == WorkflowDefinitionStatus.Published && workflowDefinition.Version <= 0)
            {
                int latest = 0;
                // MAX runs over all live definitions of the scope, whatever their status. Versions
                // 1, 2 and 3 give 4; an empty scope returns NULL, which is read as 0 and gives 1.
                Execute("SELECT MAX(D.Version) FROM WFDefinition D WHERE D.Status = 1" + ScopeFilter,
                    cmd => AddScope(cmd, workflowDefinition.WfId.ToString(), workflowDefinition.TenantId, workflowDefinition.FilterId),
                    reader => latest = reader[0] == DBNull.Value ? 0 : Convert.ToInt32(reader[0]));
                workflowDefinition.Version = latest + 1;
            }

            // The XML is stored on the passed object too, so the caller holds what was written.
            workflowDefinition.DefinitionXml = workflowDefinition.SerailizeToXML();
            // This is an upsert on the definition id. An update leaves WfId, CreatedBy, CreatedOn
            // and Status alone, and an insert always creates a live row.
            Execute("declare @count int; set @count = (SELECT COUNT(WfDefinitionId) FROM WFDefinition WHERE WfDefinitionId = @id); " +
                "if @count > 0 UPDATE WFDefinition SET DefinitionXml = @xml, Version = @version, WfDefinitionStatus = @status, TenantId = @tenantId, FilterId = @filterId, " +
                "UpdatedBy = @user, UpdatedOn = GETDATE() WHERE WfDefinitionId = @id " +
                "else INSERT INTO WFDefinition (WfDefinitionId, WfId, TenantId, FilterId, DefinitionXml, Version, WfDefinitionStatus, CreatedBy, CreatedOn, Status) " +
                "VALUES (@id, @wfId, @tenantId, @filterId, @xml, @version, @status, @createdBy, GETDATE(), 1);", cmd =>
            {
                cmd.Parameters.AddWithValue("@id", workflowDefinition.DefinitionId);
                cmd.Parameters.AddWithValue("@wfId", workflowDefinition.WfId);
                // Empty tenant and filter ids are stored as NULL, which ScopeFilter reads back as
                // ''.
                cmd.Parameters.AddWithValue("@tenantId", string.IsNullOrEmpty(workflowDefinition.TenantId) ? (object)DBNull.Value : workflowDefinition.TenantId);
                cmd.Parameters.AddWithValue("@filterId", string.IsNullOrEmpty(workflowDefinition.FilterId) ? (object)DBNull.Value : workflowDefinition.FilterId);
                cmd.Parameters.AddWithValue("@xml", workflowDefinition.DefinitionXml);
                cmd.Parameters.AddWithValue("@version", workflowDefinition.Version);
                cmd.Parameters.AddWithValue("@status", workflowDefinition.Status.ToString());
                cmd.Parameters.AddWithValue("@createdBy", (object)workflowDefinition.CreatedBy ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@user", (object)workflowDefinition.UpdatedBy ?? DBNull.Value);
            }, null);
        }

        public void DeleteWorkflowDefinition(string workflowDefinitionId)
        {
            // This is a soft delete: the row stays with Status 0, and its task, router and UI
            // model rows are not touched.
            Execute("UPDATE WFDefinition SET Status = 0, UpdatedOn = GETDATE() WHERE WfDefinitionId = @id", cmd => cmd.Parameters.AddWithValue("@id", workflowDefinitionId), null);
        }

        public WFUIModelDictionary GetWorkflowUIModel(string workflowDefinitionId)
        {
            // The model stays null when no UI model row exists; if several rows came back, the
            // last one read would win.
            WFUIModelDictionary uiModel = null;
            Execute("SELECT UIModelXml FROM WFDefinitionUIModel WHERE WfDefinitionId = @id", cmd => cmd.Parameters.AddWithValue("@id", workflowDefinitionId), reader =>
            {
                uiModel = new WFUIModelDictionary();
                uiModel.DeSerailizeFromXML(reader[0] as string);
            });
            return uiModel;
        }

        public void SaveWorkflowUIModel(string workflowDefinitionId, WFUIModelDictionary uiModel)
        {
            // Deleting before inserting keeps at most one UI model row per definition.
            DeleteWorkflowUIModel(workflowDefinitionId);
            Execute("INSERT INTO WFDefinitionUIModel (WfDefinitionId, UIModelXml) VALUES (@id, @xml)", cmd =>
            {
                cmd.Parameters.AddWithValue("@id", workflowDefinitionId);
                cmd.Parameters.AddWithValue("@xml", uiModel.SerailizeToXML());
            }, null);
        }

        public void DeleteWorkflowUIModel(string workflowDefinitionId)
        {
            Execute("DELETE FROM WFDefinitionUIModel WHERE WfDefinitionId = @id", cmd => cmd.Parameters.AddWithValue("@id", workflowDefinitionId), null);
        }

        public void SaveTaskDefinition(TaskDefinition taskDefinition)
        {
            SaveItem("WFTaskDefinition", taskDefinition.TaskId, taskDefinition.WorkFlowDefinitionId, taskDefinition.TaskCode, taskDefinition.TaskName,
                taskDefinition.SerailizeToXML(), taskDefinition.CreatedBy, taskDefinition.UpdatedBy);
        }

        public void SaveRouterDefinition(TaskRouterDefinition taskRouterDefinition)
        {
            // Routers have no code, so the code column is NULL.
            SaveItem("WFRouterDefinition", taskRouterDefinition.RouterId, taskRouterDefinition.WorkFlowDefinitionId, null, taskRouterDefinition.RouterName,
                taskRouterDefinition.SerailizeToXML(), taskRouterDefinition.CreatedBy, taskRouterDefinition.UpdatedBy);
        }

        public void DeleteTaskDefinition(string taskDefinitionId, string workflowDefinitionId)
        {
            // DeleteItems takes the definition id first and the item id last, the reverse of this
            // method's parameters.
            DeleteItems("WFTaskDefinition", workflowDefinitionId, taskDefinitionId);
        }

        public void DeleteTaskDefinition(string workflowDefinitionId)
        {
            // A null item id removes every task row of the definition.
            DeleteItems("WFTaskDefinition", workflowDefinitionId, null);
        }

        public void DeleteRouterDefinition(string routerDefinitionId, string workflowDefinitionId)
        {
            DeleteItems("WFRouterDefinition", workflowDefinitionId, routerDefinitionId);
        }

        public void DeleteRouterDefinition(string workflowDefinitionId)
        {
            DeleteItems("WFRouterDefinition", workflowDefinitionId, null);
        }

        public bool CanCopyDefinition(string workflowDefinitionId, string workFlowId, string tenantId, string filterId)
        {
            int drafts = 0;
            // Counts the other live drafts in the same scope; copying is allowed only when there
            // are none.
            Execute("SELECT COUNT(D.WfDefinitionId) FROM WFDefinition D WHERE D.Status = 1 AND D.WfDefinitionStatus = 'Draft' AND D.WfDefinitionId <> @id" + ScopeFilter, cmd =>
            {
                // A null or empty id is sent as the empty GUID's text, so the parameter always
                // carries a GUID value to compare with.
                cmd.Parameters.AddWithValue("@id", string.IsNullOrEmpty(workflowDefinitionId) ? Guid.Empty.ToString() : workflowDefinitionId);
                AddScope(cmd, workFlowId, tenantId, filterId);
            }, reader => drafts = Convert.ToInt32(reader[0]));
            return drafts == 0;
        }

        /// <summary>
        /// Called only with the two item table names, which go into the SQL text. Deleting the same
        /// item id first makes a save replace the earlier row.
        /// </summary>
        private static void SaveItem(string table, Guid id, Guid workflowDefinitionId, string code, string name, string xml, string createdBy, string updatedBy)
        {
            DeleteItems(table, workflowDefinitionId.ToString(), id.ToString());
            Execute("INSERT INTO " + table + " (ItemId, WfDefinitionId, Code, Name, DefinitionXml, CreatedBy, CreatedOn, UpdatedBy, Status) " +
                "VALUES (@id, @definitionId, @code, @name, @xml, @createdBy, GETDATE(), @updatedBy, 1)", cmd =>
            {
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@definitionId", workflowDefinitionId);
                cmd.Parameters.AddWithValue("@code", (object)code ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@name", (object)name ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@xml", xml);
                cmd.Parameters.AddWithValue("@createdBy", (object)createdBy ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@updatedBy", (object)updatedBy ?? DBNull.Value);
            }, null);
        }

        private static void DeleteItems(string table, string workflowDefinitionId, string itemId)
        {
            // Without an item id the statement deletes every row of the definition in that table.
            Execute("DELETE FROM " + table + " WHERE WfDefinitionId = @definitionId" + (itemId == null ? string.Empty : " AND ItemId = @id"), cmd =>
            {
                cmd.Parameters.AddWithValue("@definitionId", workflowDefinitionId);
                if (itemId != null) cmd.Parameters.AddWithValue("@id", itemId);
            }, null);
        }

        private static void AddScope(SqlCommand cmd, string workflowId, string tenantId, string filterId)
        {
            cmd.Parameters.AddWithValue("@wfId", workflowId);
            cmd.Parameters.AddWithValue("@tenantId", tenantId ?? string.Empty);
            cmd.Parameters.AddWithValue("@filterId", filterId ?? string.Empty);
        }

        private static List<WorkflowDefinition> ReadDefinitions(string query, Action<SqlCommand> addParameters)
        {
            var definitions = new List<WorkflowDefinition>();
            Execute(query, addParameters, reader =>
            {
                var definition = new WorkflowDefinition();
                // The XML is deserialized first, so the column values set after it take precedence
                // over what the XML holds.
                definition.DeSerailizeFromXML(reader["DefinitionXml"] as string);
                // The Guid casts expect non-null id columns.
                definition.DefinitionId = (Guid)reader["WfDefinitionId"];
                definition.WfId = (Guid)reader["WfId"];
                definition.TenantId = reader["TenantId"] as string;
                definition.FilterId = reader["FilterId"] as string;
                definition.DefinitionXml = reader["DefinitionXml"] as string;
                definition.Version = Convert.ToInt32(reader["Version"]);
                definition.Status = (WorkflowDefinitionStatus)Enum.Parse(typeof(WorkflowDefinitionStatus), reader["WfDefinitionStatus"].ToString());
                definition.CreatedBy = reader["CreatedBy"] as string;
                // A NULL date becomes DateTime.MinValue.
                definition.CreatedOn = reader["CreatedOn"] as DateTime? ?? DateTime.MinValue;
                definition.UpdatedBy = reader["UpdatedBy"] as string;
                definition.UpdatedOn = reader["UpdatedOn"] as DateTime? ?? DateTime.MinValue;
                // WfModel stays null when the joined Name is NULL, as for a definition with no
                // workflow row.
                definition.WfModel = reader["Name"] == DBNull.Value ? null : new WorkflowModel
                {
                    Id = definition.WfId,
                    Name = reader["Name"] as string,
                    Description = reader["Description"] as string,
                    TenantId = reader["WfTenantId"] as string,
                    ActiveVersion = reader["ActiveVersion"] == DBNull.Value ? 0 : Convert.ToInt32(reader["ActiveVersion"]),
                    WFInputFinderType = reader["WFInputFinderType"] as string
                };
                definitions.Add(definition);
            });
            return definitions;
        }

        private static void Execute(string query, Action<SqlCommand> addParameters, Action<IDataReader> readRow)
        {
            WorkflowDbHelper.Execute(query, addParameters, readRow);
        }
    }
}
