/*
 * Search filter for projects that extends SearchCondition. Status is a nullable bool, and
 * ProjectIds and ProjectStatus are collections, so each of these can be left unset.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Model;

namespace ProjectManagement.Model
{
    /// <summary>
    /// This class is used to specify the project search condition.
    /// </summary>
    public class ProjectSearchCondition : SearchCondition
    {
        #region Public Properties

        public string ProjectName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Nullable, unlike Project_Status on Project, so null can mean no status filter.
        /// </summary>
        public bool? Status { get; set; }
        public string ProjectOwnerId { get; set; }
        public List<Guid> ProjectIds { get; set; }
        /// <summary>
        /// Name spelled as given; it holds a manager's user id string.
        /// </summary>
        public string ManangerId { get; set; }
        /// <summary>
        /// An array, so one search can match several ProjectStatus values.
        /// </summary>
        public string[] ProjectStatus { get; set; }
        #endregion
    }
}
