/*
 * Describes one project task as a serializable data contract that the entity descriptor maps to
 * the dbo.ProjectTask table, with extra columns in dbo.ProjectTaskExtn and tenant filtering on
 * TenantId. Each property is a DataMember backed by a private field, except TenantId, which has no
 * field and is worked out from the current user identity on every read. The tasks that the service
 * proxies add, update, search and fetch travel in this shape.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library;
using NorbeVex.Model;




namespace ProjectManagement.Model
{
    /// <summary>
    /// Represents a projectTask information.
    /// </summary>
    [DataContract]
    [Serializable]
    //Represents the primary entity discription
    [
       EntityDescriptor(
           SchemaTableName = "dbo.ProjectTask",
           PrimaryKeyName = "Id",
           DisplayColumnName = "Name",
           ExtnSchemaTableName = "dbo.ProjectTaskExtn",
           TenantIdColumnName = "TenantId",
           SchemaTableConnectionStringName = "ProjectModuleConnectionString",
           ExtnSchemaTableConnectionStringName = "ProjectModuleConnectionString",
           IsExtensible = true,
           //Specifies privileges enabled in All Category Entity
           Privileges = "View_ProjectTask,Add_ProjectTask,Delete_ProjectTask,Edit_ProjectTask,Search_ProjectTask"
           )
    ]
    [EntityIdentifier(Name = "ProjectTask")]
    public class ProjectTask : TenantTransactionalEntity
    {

        /// <summary>
        /// Backs Id, which the descriptor names as the primary key column.
        /// </summary>
        private Guid _projectTaskId;
        private Guid _projectId;
        private string _taskName;
        private string _taskDescription;
        /// <summary>
        /// Estimated dates are non-nullable, so a task that never gets them holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime _estimated_StartDate;
        private DateTime _estimated_EndDate;
        //Boolean & Enums
        private bool _status;
        /// <summary>
        /// CreatedBy and CreatedOn are required values, while the update pair below is nullable and
        /// stays null until someone assigns it.
        /// </summary>
        private Guid _createdBy;
        private DateTime _createdOn;
        private Guid? _updatedBy;
        private DateTime? _updatedOn;
        private string _taskPriority;
        private string _taskGroup;
        private string _taskType;
        /// <summary>
        /// Actual dates and hours are nullable, so "not started" or "not recorded" stays separate
        /// from a real value such as 0 hours.
        /// </summary>
        private DateTime? _actual_StartDate;
        private DateTime? _actual_EndDate;

        /// <summary>
        /// A null here means no estimate, which is different from an estimate of 0.0.
        /// </summary>
        private double? _estimated_Hours;
        private double? _actual_Hours;
        /// <summary>
        /// Gets or sets the project task identifier.
        /// </summary>
        /// <value>The project task identifier.</value>
        [DataMember]
        public Guid Id
        {
            get { return _projectTaskId; }
            set { _projectTaskId = value; }
        }


        /// <summary>
        /// Gets TenantId
        /// </summary>
        [DataMember]
        public override Guid TenantId
        {
            // Every read parses UserIdentity.TenantID again, so the value follows whoever the
            // current user is. Guid.Parse throws if that string is null or not in GUID form.
            get
            {
                return Guid.Parse(UserIdentity.TenantID);
            }
            // Anything assigned, including a value filled in during deserialization, is discarded,
            // so callers cannot store a task under another tenant through this property.
            set
            {
                //Intentional
            }
        }

        /// <summary>
        /// Links the task to its parent project; no check here confirms that the project exists.
        /// </summary>
        [DataMember]
        public Guid ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; }
        }
        [DataMember]
        public string TaskName
        {
            get { return _taskName; }
            set { _taskName = value; }
        }

        [DataMember]
        public string TaskDescription
        {
            get { return _taskDescription; }
            set { _taskDescription = value; }
        }

        [DataMember]
        public DateTime Estimated_StartDate
        {
            get { return _estimated_StartDate; }
            set { _estimated_StartDate = value; }
        }

        [DataMember]
        public DateTime Estimated_EndDate
        {
            get { return _estimated_EndDate; }
            set { _estimated_EndDate = value; }
        }

        [DataMember]
        public bool Status
        {
            get { return _status; }
            set { _status = value; }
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
        public string TaskPriority
        {
            get { return _taskPriority; }
            set { _taskPriority = value; }
        }

        [DataMember]
        public string TaskGroup
        {
            get { return _taskGroup; }
            set { _taskGroup = value; }
        }

        [DataMember]
        public string TaskType
        {
            get { return _taskType; }
            set { _taskType = value; }
        }

        [DataMember]
        public DateTime? Actual_StartDate
        {
            get { return _actual_StartDate; }
            set { _actual_StartDate = value; }
        }

        [DataMember]
        public DateTime? Actual_EndDate
        {
            get { return _actual_EndDate; }
            set { _actual_EndDate = value; }
        }

        [DataMember]
        public double? Estimated_Hours
        {
            get { return _estimated_Hours; }
            set { _estimated_Hours = value; }
        }

        [DataMember]
        public double? Actual_Hours
        {
            get { return _actual_Hours; }
            set { _actual_Hours = value; }
        }
    }
}
