/*
 * Serializable data contract for a project, mapped to dbo.Project with ProjectName as display
 * column. It is extensible through dbo.ProjectExtn, which uses the same connection. The
 * constructor gives ProjectTasks an empty HashSet, so tasks can be added without a null check.
 * ProjectOwner and ProjectManager hold user ids as strings. ProjectHelper sends them to the user
 * details proxy and compares ProjectOwner with a user id when granting permissions. TenantId is
 * not stored: it always reflects the current user's tenant.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Model;
using NorbeVex.Library;
using System.Runtime.Serialization;

namespace ProjectManagement.Model
{
    /// <summary>
    /// This class symbolizes the Project entity
    /// </summary>
    [DataContract]
    [Serializable]
    [EntityIdentifier(Name = "Project")]
    [EntityDescriptor(SchemaTableName = "dbo.Project", PrimaryKeyName = "Id", DisplayColumnName = "ProjectName", ExtnSchemaTableName = "dbo.ProjectExtn", TenantIdColumnName = "TenantId", SchemaTableConnectionStringName = "ProjectModuleConnectionString", ExtnSchemaTableConnectionStringName = "ProjectModuleConnectionString", IsExtensible = true, Privileges = "View_Project,Search_Project,Add_Project,Delete_Project,Edit_Project")]
    public class Project : TenantTransactionalEntity
    {
        #region Fields

        private Guid _id;
        private string _projectName;
        private string _projectDescription;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _project_Status;
        private Guid _createdBy;
        private DateTime _createdOn;
        private Guid? _updatedBy;
        private DateTime? _updatedOn;
        /// <summary>
        /// User id string. ProjectHelper uses it as a lookup key and compares it ordinally, so its
        /// case must match the user store.
        /// </summary>
        private string _projectOwner;
        private string _type;
        /// <summary>
        /// User id string, resolved to user details together with the owner in
        /// ProjectHelper.FillProjectOwnerAndManagerDetails.
        /// </summary>
        private string _projectManager;
        private string _projectStatus;
        private string _comments;
        /// <summary>
        /// Held as free text rather than as a Priority reference.
        /// </summary>
        private string _projectPriority;
        private double _cost;

        /// <summary>
	    /// Initializes a new instance of the Project class
	    /// </summary>
        public Project() 
        {
 			// HashSet prevents the same task instance from being added twice, and keeps the
 			// collection non-null for newly built projects.
 			ProjectTasks = new HashSet<ProjectTask>();
        }

        #endregion
        
        #region Public Properties
		
		[DataMember]
		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

        /// <summary>
        /// Parsed from UserIdentity.TenantID on every read, so Guid.Parse throws FormatException
        /// when that value is not a GUID. Values assigned through the setter are discarded.
        /// </summary>
        [DataMember]
		public override Guid TenantId
		{
            get
            {
                return Guid.Parse(UserIdentity.TenantID);
            }
            set
            {
            }
		}

		[DataMember]
		public string ProjectName
		{
			get { return _projectName; }
			set { _projectName = value; }
		}

		[DataMember]
		public string ProjectDescription
		{
			get { return _projectDescription; }
			set { _projectDescription = value; }
		}

		[DataMember]
		public DateTime StartDate
		{
			get { return _startDate; }
			set { _startDate = value; }
		}

		[DataMember]
		public DateTime EndDate
		{
			get { return _endDate; }
			set { _endDate = value; }
		}

		/// <summary>
		/// Boolean flag, kept separately from the free-text ProjectStatus property below.
		/// </summary>
		[DataMember]
		public bool Project_Status
		{
			get { return _project_Status; }
			set { _project_Status = value; }
		}

		[DataMember]
		public Guid CreatedBy
		{
			get { return _createdBy; }
			set { _createdBy = value; }
		}

		[DataMember]
		public DateTime CreatedOn
		{
			get { return _createdOn; }
			set { _createdOn = value; }
		}

		[DataMember]
		public Guid? UpdatedBy
		{
			get { return _updatedBy; }
			set { _updatedBy = value; }
		}

		[DataMember]
		public DateTime? UpdatedOn
		{
			get { return _updatedOn; }
			set { _updatedOn = value; }
		}

		[DataMember]
		public string ProjectOwner
		{
			get { return _projectOwner; }
			set { _projectOwner = value; }
		}

		[DataMember]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		[DataMember]
		public string ProjectManager
		{
			get { return _projectManager; }
			set { _projectManager = value; }
		}

		/// <summary>
		/// Free-text status; ProjectSearchCondition filters against an array of these values.
		/// </summary>
		[DataMember]
		public string ProjectStatus
		{
			get { return _projectStatus; }
			set { _projectStatus = value; }
		}

		[DataMember]
		public string Comments
		{
			get { return _comments; }
			set { _comments = value; }
		}

		[DataMember]
		public string ProjectPriority
		{
			get { return _projectPriority; }
			set { _projectPriority = value; }
		}

		[DataMember]
		public double Cost
		{
			get { return _cost; }
			set { _cost = value; }
		}
        

        #region Navigation Properties (Collection)

        /// <summary>
        /// Virtual collection of tasks, filled with an empty set by the constructor.
        /// </summary>
        [DataMember]
        public virtual ICollection<ProjectTask> ProjectTasks { get; set; }
        #endregion

        #endregion
    }
}
