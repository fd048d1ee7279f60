using System;
using System.Runtime.Serialization;

namespace ProjectManagement.Model
{
    /// <summary>
    /// Represents a Task type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TaskType
    {
        /// <summary>
        /// Same layout as TaskGroup: every property here, including the status, is a
        /// DataMember.
        /// </summary>
        private Guid taskTypeId;
        private string taskTypeName;
        private Boolean taskTypeStatus;
        /// <summary>
        /// Nullable tenant, so a type may belong to no tenant.
        /// </summary>
        private Guid? tenantId;
        private Guid createdBy;
        private DateTime createdOn;
        private Guid? updatedBy;
        private DateTime? updatedOn;

        /// <summary>
        /// Gets or sets task type id.
        /// </summary>
        [DataMember]
        public Guid TaskType_Id
        {
            get
            {
                return taskTypeId;
            }
            set
            {
                taskTypeId = value;
            }
        }
        /// <summary>
        /// Gets or sets task type name.
        /// </summary>
        [DataMember]
        public string TaskType_Name
        {
            // Stored as given; empty, null or repeated names are not rejected here.
            get
            {
                return taskTypeName;
            }
            set
            {
                taskTypeName = value;
            }
        }
        /// <summary>
        /// Gets or sets task type status.
        /// </summary>
        [DataMember]
        public Boolean TaskType_Status
        {
            // Like TaskGroup_Status, this status is serialized, so it keeps its value across a
            // service call.
            get
            {
                return taskTypeStatus;
            }
            set
            {
                taskTypeStatus = value;
            }
        }
        /// <summary>
        /// Gets or sets task type tenant id.
        /// </summary>
        [DataMember]
        public Guid? TaskType_TenantId
        {
            get
            {
                return tenantId;
            }
            set
            {
                tenantId = value;
            }
        }
        /// <summary>
        /// Gets or sets task type created by.
        /// </summary>
        [DataMember]
        public Guid TaskType_CreatedBy
        {
            // Non-nullable audit fields default to Guid.Empty and DateTime.MinValue when never
            // set.
            get
            {
                return createdBy;
            }
            set
            {
                createdBy = value;
            }
        }
        /// <summary>
        /// Gets or sets task type created on.
        /// </summary>
        [DataMember]
        public DateTime TaskType_CreatedOn
        {
            get
            {
                return createdOn;
            }
            set
            {
                createdOn = value;
            }
        }
        /// <summary>
        /// Gets or sets task type updated by.
        /// </summary>
        [DataMember]
        public Guid? TaskType_UpdatedBy
        {
            get
            {
                return updatedBy;
            }
            // Update audit fields stay null until the first change.
            set
            {
                updatedBy = value;
            }
        }
        /// <summary>
        /// Gets or sets task type updated on.
        /// </summary>
        [DataMember]
        public DateTime? TaskType_UpdatedOn
        {
            get
            {
                return updatedOn;
            }
            set
            {
                updatedOn = value;
            }
        }

    }
}
