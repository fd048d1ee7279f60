/*
 * Serializable data contract for the assignment of one project task to one employee, mapped to
 * dbo.EmployeeTask on the project module connection with Id as primary key. Plain backing fields
 * carry the values, and ProjectTask is the navigation to the assigned task. TenantId is not held
 * in a field: it is read from the current user identity every time.
 */
using System;
using NorbeVex.Model;
using NorbeVex.Library;
using System.Runtime.Serialization;

namespace ProjectManagement.Model
{
    /// <summary>
    /// This class symbolizes the EmployeeTask entity
    /// </summary>
    [DataContract]
    [Serializable]
    [EntityIdentifier(Name = "EmployeeTask")]
    [EntityDescriptor(SchemaTableName = "dbo.EmployeeTask", PrimaryKeyName = "Id", TenantIdColumnName = "TenantId", SchemaTableConnectionStringName = "ProjectModuleConnectionString", IsExtensible = false, Privileges = "View_EmployeeTask,Add_EmployeeTask,Delete_EmployeeTask,Edit_EmployeeTask")]
    public class EmployeeTask : TenantTransactionalEntity
    {
        #region Fields
        
        private Guid _id;
        /// <summary>
        /// Id of the ProjectTask this assignment belongs to; the ProjectTask navigation property
        /// points to that same task.
        /// </summary>
        private Guid _projectTaskId;
        /// <summary>
        /// Stored as a string user id, unlike CreatedBy, which is a Guid.
        /// </summary>
        private string _employeeId;
        /// <summary>
        /// Free text; ProjectConstant defines Completed, Progress and Rejected as task status
        /// values.
        /// </summary>
        private string _taskStatus;
        private Guid _createdBy;
        private DateTime _createdOn;
        /// <summary>
        /// Nullable together with _updatedOn, so a record with no update can hold null in both.
        /// </summary>
        private Guid? _updatedBy;
        private DateTime? _updatedOn;
        private bool _status;

        #endregion

        #region Public Properties
		
		[DataMember]
		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

		[DataMember]
		public Guid ProjectTaskId
		{
			get { return _projectTaskId; }
			set { _projectTaskId = value; }
		}

		[DataMember]
		public string EmployeeId
		{
			get { return _employeeId; }
			set { _employeeId = value; }
		}

		[DataMember]
		public string TaskStatus
		{
			get { return _taskStatus; }
			set { _taskStatus = value; }
		}

        /// <summary>
        /// Each read parses UserIdentity.TenantID, so Guid.Parse throws FormatException when that
        /// value is not a GUID. Values assigned through the setter are discarded.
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
		public bool Status
		{
			get { return _status; }
			set { _status = value; }
		}

        #region Navigation Properties

        /// <summary>
        /// Virtual, so Entity Framework can override it for lazy loading of the related task.
        /// </summary>
        [DataMember]
        public virtual ProjectTask ProjectTask { get; set; }
        #endregion

        #endregion
    }
}
