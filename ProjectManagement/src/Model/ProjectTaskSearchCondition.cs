using System;
using System.Collections.Generic;
using NorbeVex.Model;

namespace ProjectManagement.Model
{
    /// <summary>
    /// Represents a ProjectTask search condition.
    /// </summary>
    public class ProjectTaskSearchCondition : SearchCondition
    {
        /// <summary>
        /// Unset filter values keep their defaults: null for the name and lists, DateTime.MinValue
        /// for dates, false for status, Guid.Empty for the project.
        /// </summary>
        private string taskName;
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// A bool cannot express "any status", so false is always passed on as a value.
        /// </summary>
        private bool taskStatus;
        private Guid projectId;
        /// <summary>
        /// The id lists start as null rather than empty, so callers must tell a missing filter from
        /// an empty list.
        /// </summary>
        private List<Guid> projectIdList;
        private List<Guid> projectTaskIdList;

        /// <summary>
        /// Gets or sets the ProjectTask name.
        /// </summary>
        /// <value>ProjectTask Name.</value>
        public string ProjectTaskName
        {
            get { return this.taskName; }
            set { this.taskName = value; }
        }
        /// <summary>
        /// Gets or sets ProjectTask start date.
        /// </summary>
        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }
        /// <summary>
        /// Gets or sets ProjectTask end date.
        /// </summary>
        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }
        /// <summary>
        /// Gets or sets ProjectTask status.
        /// </summary>
        public bool ProjectTaskStatus
        {
            get { return this.taskStatus; }
            set { this.taskStatus = value; }
        }
        /// <summary>
        /// Gets or sets the Project id.
        /// </summary>
        /// <value>Project Id.</value>
        public Guid ProjectId
        {
            get { return this.projectId; }
            set { this.projectId = value; }
        }
        /// <summary>
        /// Gets or sets the projectIds.
        /// </summary>
        /// <value>Project ids.</value>
        public List<Guid> projectIds
        {
            // Lower-case property name; callers bind to it as spelled.
            get { return this.projectIdList; }
            set { this.projectIdList = value; }
        }
        /// <summary>
        /// Gets or sets the projecttaskIds.
        /// </summary>
        /// <value>projecttask ids.</value>
        public List<Guid> projectTaskIds
        {
            get { return this.projectTaskIdList; }
            set { this.projectTaskIdList = value; }
        }
    }
}
