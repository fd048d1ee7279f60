using System;
using System.Data.Entity;
using NorbeVex.Model;
using System.Linq;

namespace ProjectManagement.Model {
    /// <summary>
    /// DataContext class for the module
    /// </summary>
    public class ProjectManagementModelContext : CelloDbContext {

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionStringName">Connection String name</param>
        /// <param name="metadata">The meta-data resource to be used</param>
        /// <param name="privilege">The privilege to be used</param>
        /// <param name="entityIdentifier">Entity Identifier</param>
        /// <param name="applyTenantScope">Apply tenant scope for filtering data or not</param>
        /// <param name="autoTenantIsolation">Turns on automatic tenant isolation or not</param>
        /// <param name="elevatePrivilege">Is privileged context or not</param>
        public ProjectManagementModelContext(string connectionStringName, string metadata = "res://*/", string privilege = null, string entityIdentifier = null, bool applyTenantScope = false, bool autoTenantIsolation = true, bool elevatePrivilege = false)
            : base(connectionStringName, metadata, privilege, entityIdentifier, applyTenantScope, autoTenantIsolation, elevatePrivilege) {

        }

        #endregion

        #region Private Fields

        //Backing fields for the DbSets

        private DbSet<EmployeeTask> _employeeTasks;
        /// <summary>
        /// EF fills these sets. Reads should go through the Query properties so security filters
        /// apply.
        /// </summary>
        private DbSet<Project> _projects;
        private DbSet<ProjectTask> _projectTasks;
        #endregion

        #region DbSets

        public virtual DbSet<EmployeeTask> EmployeeTasks {
            get { return _employeeTasks; }
            set { _employeeTasks = value; }
        }

        /// <summary>
        /// This property returns an IQueryable instance for EmployeeTasks
        /// </summary>
        public virtual IQueryable<EmployeeTask> EmployeeTasksQuery {
            get {
		        // Raw EmployeeTasks skips ApplySecurity, so only this path is filtered.
		        return ApplySecurity<EmployeeTask>(EmployeeTasks);
            }
        }
        public virtual DbSet<Project> Projects {
            get { return _projects; }
            set { _projects = value; }
        }

        /// <summary>
        /// This property returns an IQueryable instance for Projects
        /// </summary>
        public virtual IQueryable<Project> ProjectsQuery {
            get {
		        // The base context applies privilege and tenant filtering to projects here.
		        return ApplySecurity<Project>(Projects);
            }
        }
        public virtual DbSet<ProjectTask> ProjectTasks {
            get { return _projectTasks; }
            set { _projectTasks = value; }
        }

        /// <summary>
        /// This property returns an IQueryable instance for ProjectTasks
        /// </summary>
        public virtual IQueryable<ProjectTask> ProjectTasksQuery {
            get {
		        // The same filtering applies to project tasks.
		        return ApplySecurity<ProjectTask>(ProjectTasks);
            }
        }
        #endregion


        /// <summary>
        /// OnModelCreating method
        /// </summary>
        /// <param name="modelBuilder">DbModelBuilder instance</param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }
    }
}
