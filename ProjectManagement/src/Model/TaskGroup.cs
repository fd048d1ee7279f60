using System;
using System.Runtime.Serialization;

namespace ProjectManagement.Model
{
    /// <summary>
    /// Represents a Task group.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TaskGroup
    {
        /// <summary>
        /// Fields back the prefixed properties one to one; nothing is validated on set.
        /// </summary>
        private Guid taskGroupId;
        private string taskGroupName;
        private Boolean taskGroupStatus;
        /// <summary>
        /// Nullable tenant, so a group may carry no tenant at all, unlike ProjectTask, whose tenant
        /// is fixed by the identity.
        /// </summary>
        private Guid? tenantId;
        private Guid createdBy;
        private DateTime createdOn;
        private Guid? updatedBy;
        private DateTime? updatedOn;

        /// <summary>
        /// Gets or sets task group id.
        /// </summary>
        [DataMember]
        public Guid TaskGroup_Id
        {
            get
            {
                return taskGroupId;
            }
            set
            {
                taskGroupId = value;
            }
        }
        /// <summary>
        /// Gets or sets task group name.
        /// </summary>
        [DataMember]
        public string TaskGroup_Name
        {
            // No trimming or empty check; a null or duplicate name is stored as given.
            get
            {
                return taskGroupName;
            }
            set
            {
                taskGroupName = value;
            }
        }
        /// <summary>
        /// Gets or sets task group status.
        /// </summary>
        [DataMember]
        public Boolean TaskGroup_Status
        {
            // Has a DataMember, so under the DataContract this status is sent and arrives as
            // set on the receiving side.
            get
            {
                return taskGroupStatus;
            }
            set
            {
                taskGroupStatus = value;
            }
        }
        /// <summary>
        /// Gets or sets task group tenant id.
        /// </summary>
        [DataMember]
        public Guid? TaskGroup_TenantId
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
        /// Gets or sets task group created by.
        /// </summary>
        [DataMember]
        public Guid TaskGroup_CreatedBy
        {
            // Non-nullable, so an unset creator is Guid.Empty, while the update fields stay null
            // until a change is recorded.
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
        /// Gets or sets task group created on.
        /// </summary>
        [DataMember]
        public DateTime TaskGroup_CreatedOn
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
        /// Gets or sets task group updated by.
        /// </summary>
        [DataMember]
        public Guid? TaskGroup_UpdatedBy
        {
            // Null means the group has never been updated.
            get
            {
                return updatedBy;
            }
            set
            {
                updatedBy = value;
            }
        }
        /// <summary>
        /// Gets or sets task group updated on.
        /// </summary>
        [DataMember]
        public DateTime? TaskGroup_UpdatedOn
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
