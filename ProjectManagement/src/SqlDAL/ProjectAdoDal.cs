/*
 * Persists Project rows with hand-written parameterised SQL through the shared query and DBAccess
 * helpers, overriding the EntityDAL create, fetch, search, update and delete hooks. Every
 * operation resolves the same named connection string. Reads go through
 * GetProjectDetailsFromReader. The search also joins ProjectTask rows and folds the flat result,
 * one row per project-task pair, back into one Project per Id with its tasks attached.
 * FormProjectSearchQuery builds the search SQL text and its parameters together on one command, so
 * the two must stay in step. Two further methods count rows: one detects a duplicate name within
 * the current tenant, the other finds tasks that still reference a project.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using NorbeVex.DAL;
using ProjectManagement.Model;
using ProjectManagement.DAL;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;

#endregion

namespace ProjectManagement.SqlDAL
{
    /// <summary>
    /// Project ADO DAL
    /// </summary>
    class ProjectAdoDal : EntityDAL<Project>, IProjectDAL
    {
        /// <summary>
        /// Gets the connection string name.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every query and DBAccess instance in this class looks up this same name, so changing
            // it moves all reads and writes together.
            return "ProjectModuleConnectionString";
        }

        /// <summary>
        /// Creates the specified data create request.
        /// </summary>
        /// <param name="dataCreateRequest">The data create request.</param>
        /// <returns></returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // The as-cast yields null for an entity that is not a Project, and the first property
            // access below would then throw a NullReferenceException.
            var proj = dataCreateRequest.Entity as Project;

            // Columns and values are matched by position, so the Nth column takes the Nth value
            // and both lists must be edited together. CreatedOn is filled by the server's
            // GETDATE() rather than by a parameter, and UpdatedBy and UpdatedOn are not set on
            // insert.
            var columns = new StringBuilder("(Id,TenantId,ProjectName,ProjectDescription,StartDate,EndDate,Project_Status, CreatedBy, CreatedOn, ProjectOwner, Type,ProjectStatus,ProjectManager)");
            var values = new StringBuilder("(@id,@tenantId,@projectName,@projectDescription,@startDate,@endDate,@status,@createdBy,GETDATE(),@projectOwner,@type,@projectStatus,@projectManager)");

            var dbInsert = new InsertQuery(GetConnectionStringName())
                {
                    Columns = columns,
                    Values = values,
                    PrimaryTableName = "PROJECT"
                };

            // The Id comes from the entity, so the caller must assign it before creating; the
            // method returns that Id rather than reading back a generated key.
            dbInsert.AddParameter("@id", proj.Id);
            dbInsert.AddParameter("@tenantId", proj.TenantId);
            dbInsert.AddParameter("@projectName", proj.ProjectName);
            // Description and end date use AddNullableParameter while the other fields use
            // AddParameter; GetProjectDetailsFromReader likewise treats EndDate as optional when
            // reading back.
            dbInsert.AddNullableParameter("@projectDescription", proj.ProjectDescription);
            dbInsert.AddParameter("@startDate", proj.StartDate);
            dbInsert.AddNullableParameter("@endDate", proj.EndDate);
            dbInsert.AddParameter("@status", proj.Project_Status);
            // When the entity carries no creator (Guid.Empty), the current user's id string is
            // parsed instead; Guid.Parse throws FormatException if that string is not a GUID.
            dbInsert.AddParameter("@createdBy", !proj.CreatedBy.Equals(Guid.Empty) ? proj.CreatedBy : Guid.Parse(NorbeVex.Library.UserIdentity.UserId));
            dbInsert.AddParameter("@projectOwner", proj.ProjectOwner);
            dbInsert.AddParameter("@type", proj.Type);
            dbInsert.AddParameter("@projectStatus", proj.ProjectStatus);
            dbInsert.AddParameter("@projectManager", proj.ProjectManager);

            var dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQuery(dbInsert);

            // Returns the caller-supplied Id in Guid's default hyphenated text form, which DoFetch
            // later turns back into a Guid with Guid.Parse.
            return proj.Id.ToString();
        }

        /// <summary>
        /// Does the delete.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        /// <returns></returns>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            var proj = dataDeleteRequest.Entity as Project;

            var deleteQuery = new DeleteQuery(GetConnectionStringName());
            // The statement text and the WHERE condition are held separately; the condition
            // matches only the row whose Id equals the entity's Id.
            deleteQuery.Query = new StringBuilder("Delete from  Project ");
            deleteQuery.Condition = new StringBuilder(" Id = @id");
            deleteQuery.AddParameter("@id", proj.Id);

            var dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQuery(deleteQuery);
        }

        /// <summary>
        /// Does the fetch.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns></returns>
        protected override Project DoFetch(DataFetchRequest dataFetchRequest)
        {
            // Identifier must be a GUID string; Guid.Parse throws FormatException otherwise,
            // before any query runs.
            var projectId = Guid.Parse(dataFetchRequest.Identifier);

            // FetchQuery receives the entity name, the fetch type and the request's operational
            // tenant id, while the SELECT text itself filters only by Id.
            var fetchQuery = new FetchQuery("Project", FetchType.Fetch, GetConnectionStringName(), dataFetchRequest.OperationalTenantId)
                {
                    SelectCondition = new StringBuilder("SELECT * FROM PROJECT ")
                };
            fetchQuery.FilterCondition = new StringBuilder(" Id = @id ");
            fetchQuery.AddParameter("@id", projectId);

            var dbAccess = new DBAccess(GetConnectionStringName());
            // The using block disposes the reader on every path, including the return inside it.
            using (IDataReader dataReader = dbAccess.ExecuteReader(fetchQuery))
            {
                // Stays null when no row matches, so an unknown id gives callers null rather than
                // an exception; only the first row is read.
                Project project = null;
                if (dataReader.Read())
                {
                    project = GetProjectDetailsFromReader(dataReader);
                }
                return project;
            }
        }

        #region Private Methods

        /// <summary>
        /// Gets the project details from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static Project GetProjectDetailsFromReader(IDataReader dataReader)
        {
            // Each column here is read through ToString and then parsed. A DBNull becomes an empty
            // string, so a DBNull in Id, TenantId, StartDate, Project_Status, CreatedBy or
            // CreatedOn makes the parse throw, while the string columns just become empty strings.
            // Identifier holds the Id as text.
            var projectInfo = new Project()
            {
                Id = Guid.Parse(dataReader["Id"].ToString()),
                Identifier = dataReader["Id"].ToString(),
                ProjectName = dataReader["ProjectName"].ToString(),
                ProjectDescription = dataReader["ProjectDescription"].ToString(),
                TenantId = Guid.Parse(dataReader["TenantId"].ToString()),
                StartDate = DateTime.Parse(dataReader["StartDate"].ToString()),
                Project_Status = bool.Parse(dataReader["Project_Status"].ToString()),
                CreatedBy = Guid.Parse(dataReader["CreatedBy"].ToString()),
                CreatedOn = DateTime.Parse(dataReader["CreatedOn"].ToString()),
                ProjectOwner = dataReader["ProjectOwner"].ToString(),
                Type = dataReader["Type"].ToString(),
                ProjectManager = dataReader["ProjectManager"].ToString(),
                ProjectStatus = dataReader["ProjectStatus"].ToString()
            };

            // A DBNull converts to an empty string and fails the IsNullOrEmpty test, so UpdatedBy
            // is only set when the column holds a value.
            if (dataReader["UpdatedBy"] != null && !string.IsNullOrEmpty(dataReader["UpdatedBy"].ToString()))
            {
                projectInfo.UpdatedBy = Guid.Parse(dataReader["UpdatedBy"].ToString());
            }

            // EndDate and UpdatedOn are optional: each is parsed only when its column text is
            // non-empty; otherwise the property keeps whatever the Project constructor gave it.
            if (!string.IsNullOrEmpty(dataReader["EndDate"].ToString()))
            {
                projectInfo.EndDate = DateTime.Parse(dataReader["EndDate"].ToString());
            }

            if (!string.IsNullOrEmpty(dataReader["UpdatedOn"].ToString()))
            {
                projectInfo.UpdatedOn = DateTime.Parse(dataReader["UpdatedOn"].ToString());
            }

            return projectInfo;
        }

        /// <summary>
        /// Gets the project task details from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static ProjectTask GetProjectTaskDetailsFromReader(IDataReader dataReader)
        {
            // Search rows come from a LEFT JOIN, so a project with no tasks yields one row whose
            // task columns are all DBNull. An empty ProjectId marks that row, and the null return
            // tells DoSearch to add no task.
            if (string.IsNullOrEmpty(dataReader["ProjectId"].ToString()))
            {
                return null;
            }
            // Task columns use the PT_ aliases set in FormProjectSearchQuery, which keep them
            // apart from the same-named project columns in P.*. TenantId is read from the
            // project's column, because the query selects no task tenant.
            var task = new ProjectTask()
            {
                Id = Guid.Parse(dataReader["PT_Id"].ToString()),
                Identifier = dataReader["PT_Id"].ToString(),
                ProjectId = Guid.Parse(dataReader["ProjectId"].ToString()),
                TenantId = Guid.Parse(dataReader["TenantId"].ToString()),
                TaskName = dataReader["TaskName"].ToString(),
                TaskDescription = dataReader["TaskDescription"].ToString(),
                Status = bool.Parse(dataReader["PT_Status"].ToString()),
                CreatedBy = Guid.Parse(dataReader["PT_CreatedBy"].ToString()),
                CreatedOn = DateTime.Parse(dataReader["PT_CreatedOn"].ToString())
            };
            if (dataReader["PT_UpdatedBy"] != null && !string.IsNullOrEmpty(dataReader["PT_UpdatedBy"].ToString()))
            {
                task.UpdatedBy = Guid.Parse(dataReader["PT_UpdatedBy"].ToString());
            }

            // The estimated start and end dates come from the aliased task StartDate and EndDate
            // and are set only when present.
            if (!string.IsNullOrEmpty(dataReader["PT_StartDate"].ToString()))
            {
                task.Estimated_StartDate = DateTime.Parse(dataReader["PT_StartDate"].ToString());
            }

            if (!string.IsNullOrEmpty(dataReader["PT_EndDate"].ToString()))
            {
                task.Estimated_EndDate = DateTime.Parse(dataReader["PT_EndDate"].ToString());
            }

            if (!string.IsNullOrEmpty(dataReader["PT_UpdatedOn"].ToString()))
            {
                task.UpdatedOn = DateTime.Parse(dataReader["PT_UpdatedOn"].ToString());
            }
            return task;
        }

        /// <summary>
        /// Does the search.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <returns></returns>
        protected override Dictionary<string, Project> DoSearch(DataSearchRequest dataSearchRequest)
        {
            // The search condition must be a ProjectSearchCondition, because
            // FormProjectSearchQuery reads its members without a null check.
            var projectSearchCondition = dataSearchRequest.SearchCondition as ProjectSearchCondition;
            // The command comes from the database's provider factory so that
            // FormProjectSearchQuery can add provider-specific parameters to it before the text is
            // assigned.
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var command = database.DbProviderFactory.CreateCommand();

            // Builds the SQL text and, as a side effect, adds every parameter the text references
            // to command.
            var sqlStatement = FormProjectSearchQuery(dataSearchRequest, projectSearchCondition, database, command, true);

            command.CommandText = sqlStatement;
            using (var reader = database.ExecuteReader(command))
            {
                var projectCollection = new Dictionary<string, Project>();
                Project project = null;
                ProjectTask item = null;

                // Each row is one project-task pair. For example, a project with three tasks
                // appears on three rows that share the same Id, and a project with no tasks
                // appears on one row.
                while (reader.Read())
                {
                    var id = reader["Id"].ToString();
                    // The first row for an Id builds the Project, and later rows with that Id
                    // reuse the same instance so their tasks gather on it. The rows need not be
                    // adjacent, since the lookup is by key.
                    project = (projectCollection.ContainsKey(id))
                              ? projectCollection[id]
                              : GetProjectDetailsFromReader(reader);

                    item = GetProjectTaskDetailsFromReader(reader);
                    if (item != null)
                    {
                        // In the three-task example, three tasks end up here on a single Project
                        // instance.
                        project.ProjectTasks.Add(item );
                    }
                    // The Project is stored only the first time its Id is seen, so each key maps
                    // to one Project and Add never meets a duplicate key.
                    if (!projectCollection.ContainsKey(id))
                    {
                        projectCollection.Add(id, project);
                    }

                }
                return projectCollection;
            }
        }

        /// <summary>
        /// Forms the project search query.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <param name="projectSearchCondition">The project search condition.</param>
        /// <param name="database">The database.</param>
        /// <param name="command">The command.</param>
        /// <param name="hasFilter">if set to <c>true</c> [has filter].</param>
        /// <returns></returns>
        private static string FormProjectSearchQuery(DataSearchRequest dataSearchRequest, ProjectSearchCondition projectSearchCondition, Database database, System.Data.Common.DbCommand command, bool hasFilter)
        {

            // P.* returns every project column under its own name, as GetProjectDetailsFromReader
            // expects, and the clashing task columns get PT_ aliases. The text ends in WHERE, so
            // the status clause below must be appended first to complete it.
            StringBuilder sqlStatement = new StringBuilder("SELECT P.*, PT.Id as PT_Id, PT.ProjectId, PT.TaskName, PT. TaskDescription, " +
                                                          " PT.StartDate as PT_StartDate, PT.EndDate as PT_EndDate, PT.Status as PT_Status," +
                                                          "PT.CreatedBy as PT_CreatedBy, PT.CreatedOn as PT_CreatedOn, " +
                                                          " PT.UpdatedBy as PT_UpdatedBy, PT.UpdatedOn as PT_UpdatedOn" +
                                                          " FROM Project AS P LEFT JOIN ProjectTask AS PT ON P.Id = PT.ProjectId WHERE ");
            // Status true gives Project_Status = 1, false gives 0, and null accepts both. The
            // WHERE is therefore never left empty, and every later clause can start with AND.
            sqlStatement.Append((projectSearchCondition.Status != null) ? ((bool)projectSearchCondition.Status ? " P.Project_Status = 1" : " P.Project_Status = 0 ") : "( P.Project_Status = 1 OR P.Project_Status = 0 ) ");
            // The tenant filter uses the current user's tenant from the shared identity, not a
            // value from the request.
            sqlStatement.Append(" AND P.TenantId = @tenantId ");
            DbHelper.AddParameter("@tenantId", NorbeVex.Library.UserIdentity.TenantID, database, command);

            if (!string.IsNullOrWhiteSpace(projectSearchCondition.ProjectName))
            {
                sqlStatement.Append(" AND P.ProjectName LIKE @projectName ");
                // The % wildcards are added to the value, making this a contains match: a name of
                // "web" matches "New website".
                DbHelper.AddParameter("@projectName", "%" + projectSearchCondition.ProjectName + "%", database, command);
            }
            if (projectSearchCondition.ProjectIds != null && projectSearchCondition.ProjectIds.Count > 0)
            {
                // The ids are written into the text as quoted literals rather than parameters; two
                // ids, for example, become P.Id in ('id1','id2').
                sqlStatement.Append(" AND P.Id in ('" + string.Join("','", projectSearchCondition.ProjectIds) + "') ");
            }
            // DateTime.MinValue means no bound. Otherwise each bound is inclusive and applied on
            // its own: StartDate on or after the given start, and EndDate on or before the given
            // end.
            if (projectSearchCondition.StartDate != DateTime.MinValue)
            {
                sqlStatement.Append(" AND P.StartDate >= @startDate ");
                DbHelper.AddParameter("@startDate", projectSearchCondition.StartDate, database, command);
            }
            if (projectSearchCondition.EndDate != DateTime.MinValue)
            {
                sqlStatement.Append(" AND P.EndDate <= @endDate ");
                DbHelper.AddParameter("@endDate", projectSearchCondition.EndDate, database, command);
            }

            // When both a manager id and an owner id are given, a project matches if either field
            // matches. When only one is given, that field alone must match.
            if (!string.IsNullOrWhiteSpace(projectSearchCondition.ManangerId) && !string.IsNullOrWhiteSpace(projectSearchCondition.ProjectOwnerId))
            {
                sqlStatement.Append(" AND ( P.ProjectOwner = @projectOwner OR P.ProjectManager = @projectManager) ");
                DbHelper.AddParameter("@projectManager", projectSearchCondition.ManangerId, database, command);
                DbHelper.AddParameter("@ProjectOwner", projectSearchCondition.ProjectOwnerId, database, command);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(projectSearchCondition.ManangerId))
                {
                    sqlStatement.Append(" AND ( P.ProjectManager = @projectManager) ");
                    DbHelper.AddParameter("@projectManager", projectSearchCondition.ManangerId, database, command);
                }

                if (!string.IsNullOrWhiteSpace(projectSearchCondition.ProjectOwnerId))
                {
                    sqlStatement.Append(" AND P.ProjectOwner = @projectOwner ");
                    DbHelper.AddParameter("@projectOwner", projectSearchCondition.ProjectOwnerId, database, command);
                }
            }
            // Each status gets its own numbered parameter. Two statuses, for example, give
            // @projectStatus0 and @projectStatus1 and the clause P.ProjectStatus in
            // (@projectStatus0,@projectStatus1).
            if (projectSearchCondition.ProjectStatus != null && projectSearchCondition.ProjectStatus.Count() > 0)
            {
                var statusParameters = new List<string>();
                int statusIndex = 0;
                foreach (var status in projectSearchCondition.ProjectStatus)
                {
                    var parameterName = "@projectStatus" + statusIndex++;
                    statusParameters.Add(parameterName);
                    DbHelper.AddParameter(parameterName, status, database, command);
                }
                sqlStatement.Append(" AND P.ProjectStatus in (" + string.Join(",", statusParameters) + ") ");
            }
            // Only the text is returned; the parameters already sit on the command passed in, so
            // the caller must run that same command.
            return sqlStatement.ToString();
        }

        #endregion
        /// <summary>
        /// Does the soft delete.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        /// <returns></returns>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {

        }

        /// <summary>
        /// Does the update.
        /// </summary>
        /// <param name="dataUpdateRequest">The data update request.</param>
        /// <returns></returns>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            // As in DoCreate, an entity that is not a Project gives null here.
            var project = dataUpdateRequest.Entity as Project;

            var columns = new StringBuilder();
            // Every editable column is rewritten on each update, so an unset property on the
            // entity overwrites the stored value. Id, TenantId, CreatedBy and CreatedOn are left
            // alone, and UpdatedOn takes the server time.
            columns.Append("UPDATE Project SET ProjectName = @projectName," +
                "ProjectDescription = @projectDescription,StartDate = @startDate," +
                "EndDate = @endDate, Project_Status = @status,UpdatedBy = @updatedBy, " +
                "UpdatedOn = GETDATE(), ProjectOwner = @projectOwner,Type = @type,ProjectStatus=@projectStatus,ProjectManager=@projectManager");
          
            var dbUpdate = new UpdateQuery(GetConnectionStringName())
            {
                Query = columns,
                Condition = new StringBuilder(" Id = @id"),
            };

            dbUpdate.AddParameter("@id", project.Id);
            dbUpdate.AddParameter("@projectName", project.ProjectName);
            dbUpdate.AddNullableParameter("@projectDescription", project.ProjectDescription);
            dbUpdate.AddParameter("@startDate", project.StartDate);
            dbUpdate.AddNullableParameter("@endDate", project.EndDate);
            dbUpdate.AddParameter("@status", project.Project_Status);
            // Falls back to the current user's id when the entity's UpdatedBy is Guid.Empty, the
            // same rule DoCreate applies to CreatedBy.
            dbUpdate.AddParameter("@updatedBy", !project.UpdatedBy.Equals(Guid.Empty) ? project.UpdatedBy : Guid.Parse(NorbeVex.Library.UserIdentity.UserId));
            dbUpdate.AddParameter("@projectOwner", project.ProjectOwner);
            dbUpdate.AddParameter("@type", project.Type);
            dbUpdate.AddParameter("@projectStatus", project.ProjectStatus);
            dbUpdate.AddParameter("@projectManager", project.ProjectManager);

            var dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQuery(dbUpdate);
        }

        /// <summary>
        /// Checks the duplicate project name.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <returns></returns>
        public bool CheckDuplicateProjectName(Guid projectId, string projectName)
        {
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var command = database.DbProviderFactory.CreateCommand();
            // Counts projects with the same name inside the current user's tenant.
            string sqlStatement = "SELECT COUNT(Id) FROM Project WHERE ProjectName = @projectName AND TenantId = @tenantId";
            // A non-empty projectId means an existing project is being saved, so its own row is
            // excluded; Guid.Empty is the new-project case, where any match counts. For example,
            // re-saving project A under its current name returns false.
            if (projectId != Guid.Empty)
            {
                sqlStatement += " AND Id != @id";
                DbHelper.AddParameter("@id", projectId, database, command);
            }
            command.CommandText = sqlStatement;
            DbHelper.AddParameter("@projectName", projectName, database, command);
            DbHelper.AddParameter("@tenantId", NorbeVex.Library.UserIdentity.TenantID, database, command);
            // ExecuteScalar returns the single COUNT value, and any count above zero reports a
            // duplicate.
            return Convert.ToInt32(database.ExecuteScalar(command)) > 0;
        }

        /// <summary>
        /// Determines whether [is project referred] [the specified projet id].
        /// </summary>
        /// <param name="projetId">The projet id.</param>
        /// <returns>
        ///   <c>true</c> if [is project referred] [the specified projet id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProjectReferred(Guid projetId)
        {
            // Any ProjectTask row that points at the id counts as a reference, whatever its
            // status.
            const string sqlStatement = "SELECT COUNT(Id) FROM ProjectTask WHERE ProjectId = @projectId";
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var command = database.DbProviderFactory.CreateCommand();
            command.CommandText = sqlStatement;
            DbHelper.AddParameter("@projectId", projetId, database, command);
            return Convert.ToInt32(database.ExecuteScalar(command)) > 0;
        }
    }

}
