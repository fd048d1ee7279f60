using System;
using System.Collections.Generic;
using NorbeVex.Model;

namespace ProjectManagement.Model
{
    /// <summary>
    /// Represents the seach condition for employee task.
    /// </summary>
    public class EmployeeTaskSearchCondition : SearchCondition
    {
        /// <summary>
        /// Set explicitly by the caller, unlike ProjectTask, whose tenant comes from the user
        /// identity.
        /// </summary>
        private Guid tenantId;
        /// <summary>
        /// Employee ids are strings here while task ids are GUIDs.
        /// </summary>
        private string employeeId;
        private Guid taskId;
        /// <summary>
        /// Null by default, and not the same as an empty list.
        /// </summary>
        private List<Guid> projectTaskIdList;
        private Guid createdById;

        /// <summary>
        /// Gets or sets TenantId
        /// </summary>
        /// <value>TenantID</value>
        public Guid TenantId
        {
            get { return this.tenantId; }
            set { this.tenantId = value; }
        }
        /// <summary>
        /// Gets or sets EmployeeId
        /// </summary>
        /// <value>EmployeeId</value>
        public string EmployeeId
        {
            get { return this.employeeId; }
            set { this.employeeId = value; }
        }
        /// <summary>
        /// Gets or sets TaskId
        /// </summary>
        /// <value>TaskID</value>
        public Guid TaskId
        {
            get { return this.taskId; }
            set { this.taskId = value; }
        }
        /// <summary>
        /// Gets or sets ProjectTaskIds
        /// </summary>
        /// <value>ProjectTask ids</value>
        public List<Guid> ProjectTaskIds
        {
            get { return this.projectTaskIdList; }
            set { this.projectTaskIdList = value; }
        }
        /// <summary>
        /// Lower-case property name kept as spelled; defaults to Guid.Empty when unset.
        /// </summary>
        public Guid createdBy
        {
            get { return this.createdById; }
            set { this.createdById = value; }
        }

    }
}
