/*
 * Implements the same project data contract as the ADO version through an Entity Framework
 * context, with one short-lived context per call. Each context is built from a metadata string
 * that points at embedded conceptual, storage and mapping resources, plus an entity identifier and
 * a privilege name made from a prefix and that identifier. Create and the two checks pass null for
 * both. Writes attach the incoming Project and set its entity state before saving. Fetch and
 * search read through ProjectsQuery, and fetch and create set Identifier from Id.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using NorbeVex.DAL;
using NorbeVex.Model.DataManagement;
using ProjectManagement.DAL;
using System.Linq;
using System.Data.Entity;

#endregion
using ProjectManagement.Model;
namespace ProjectManagement.SqlDAL
{
    /// <summary>
    ///  ProjectDAL Entity DAL
    /// </summary>
    internal class ProjectDAL : EntityDAL<Project>, IProjectDAL
    {
        private static string projectIdentifier = new Project().EntityIdentifier;

        private static string _metadata = String.Format("res://{0}/{1}.csdl|res://{0}/{1}.ssdl|res://{0}/{1}.msl",
                                                        typeof(Project).Assembly.FullName,
                                                        "Model.ProjectManagementModel");

        /// <summary>
        /// Creates the specified create data request.
        /// </summary>
        /// <param name="dataCreateRequest">The data create request.</param>
        /// <returns>The new Created Identifier</returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            var project = dataCreateRequest.Entity as Project;

            // The two nulls pass no entity identifier and no privilege name, unlike the delete,
            // fetch, search and update calls.
            using (var context = DbContextHelper.GetContext(_metadata, null, null, false, true, false))
            {
                context.Projects.Add(project);
                context.SaveChanges();
                // Identifier is set from Id only after SaveChanges has written the row, and that
                // text is what the method returns.
                project.Identifier = project.Id.ToString();
                return project.Identifier;
            }
        }

        /// <summary>
        /// Deletes the specified delete data request.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        /// <returns></returns>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            var project = dataDeleteRequest.Entity as Project;

            using (var context = DbContextHelper.GetContext(
                                _metadata,
                                project.EntityIdentifier,
                                EntityPrivilegePrefix.DeletePrefix + project.EntityIdentifier,
                                false,
                                true,
                                false
                                ))
            {
                // Attaching the Project and marking it Deleted lets SaveChanges issue the delete
                // without first loading the row; the entity's key picks the row.
                context.Projects.Attach(project);
                context.Entry(project).State = EntityState.Deleted;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Fetches the specified data fetch request.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns></returns>
        protected override Project DoFetch(DataFetchRequest dataFetchRequest)
        {
            // Throws FormatException for a non-GUID identifier before any context is opened.
            var projectUniqueIdentifier = Guid.Parse(dataFetchRequest.Identifier);

            using (var context = DbContextHelper.GetContext(
                            _metadata,
                            ProjectConstant.projectIdentifier,
                            EntityPrivilegePrefix.SearchPrefix + ProjectConstant.projectIdentifier,
                            true,
                            true,
                            false
                            ))
            {
                // Returns null when no project has the id, and Identifier is filled only for a
                // project that was found.
                var project = context.ProjectsQuery.Where(x => x.Id == projectUniqueIdentifier).FirstOrDefault();
                if (project != null)
                    project.Identifier = project.Id.ToString();
                return project;
            }
        }

        /// <summary>
        /// Does the search.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <returns></returns>
        protected override Dictionary<string, Project> DoSearch(DataSearchRequest dataSearchRequest)
        {
            var projectSearchCondition = dataSearchRequest.SearchCondition as ProjectSearchCondition;

            using (var context = DbContextHelper.GetContext(_metadata,
                                                            ProjectConstant.projectIdentifier,
                                                            EntityPrivilegePrefix.SearchPrefix + ProjectConstant.projectIdentifier,
                                                            true, true, false))
            {
                // Include loads each project's ProjectTasks with it, matching the joined result
                // that the ADO search builds.
                var projectQuery = context.ProjectsQuery.Include("ProjectTasks");
                // Only the id list from the condition is applied here; with no ids, every project
                // visible through ProjectsQuery is returned.
                if (projectSearchCondition.ProjectIds != null && projectSearchCondition.ProjectIds.Count > 0)
                {
                    projectQuery = projectQuery.Where(c => projectSearchCondition.ProjectIds.Contains(c.Id));
                }

                // Keys are the Id text, and ToDictionary throws if two results share a key.
                var projectCollection = projectQuery.ToDictionary(c => c.Id.ToString(), c => c);

                return projectCollection;
            }
        }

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
            var project = dataUpdateRequest.Entity as Project;
            using (var context = DbContextHelper.GetContext(
                                _metadata,
                                project.EntityIdentifier,
                                 EntityPrivilegePrefix.EditPrefix + project.EntityIdentifier,
                                 true,
                                 true,
                                 false
                                 ))
            {
                // Marking the attached entity Modified makes SaveChanges write all its mapped
                // properties, not only the ones that changed.
                context.Projects.Attach(project);
                context.Entry(project).State = EntityState.Modified;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Checks the duplicate project name.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <returns></returns>
        public bool CheckDuplicateProjectName(Guid projectId, string projectName)
        {
            using (var context = DbContextHelper.GetContext(_metadata, null, null, false, true, false))
            {
                // Guid.Empty is the new-project case, where any project with the name counts.
                // Otherwise the project's own row is excluded, so keeping an unchanged name is not
                // a duplicate.
                if (projectId == Guid.Empty)
                {
                    return context.ProjectsQuery.Any(c => c.ProjectName.Equals(projectName));
                }
                else
                {
                    return context.ProjectsQuery.Any(c => c.Id != projectId && c.ProjectName.Equals(projectName));
                }
            }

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
            using (var context = DbContextHelper.GetContext(_metadata, null, null, false, true, false))
            {
                // True as soon as one task references the project, because Any stops at the first
                // match.
                return context.ProjectTasksQuery.Any(c => c.ProjectId.Equals(projetId));
            }
        }
    }
}
