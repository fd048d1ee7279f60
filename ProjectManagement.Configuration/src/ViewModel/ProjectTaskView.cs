/*
 * Extends the ProjectTask model with the parent project's name, owner, manager and date range. Its
 * descriptor names the ProjectTasks table, the Id key, the TenantId column and four
 * ProjectTaskView privileges.
 */
using NorbeVex.Model;
using ProjectManagement.Model;
using System;

namespace ProjectManagement.Configuration.ViewModel
{
    [EntityDescriptor(SchemaTableName = "ProjectTasks", PrimaryKeyName = "Id", DisplayColumnName = "Name", ExtnSchemaTableName = "", TenantIdColumnName = "TenantId", SchemaTableConnectionStringName = "ApplicationConnectionString", ExtnSchemaTableConnectionStringName = "",
        IsExtensible = false, Privileges = "View_ProjectTaskView,Add_ProjectTaskView,Delete_ProjectTaskView,Edit_ProjectTaskView")]
    [EntityIdentifier(Name="ProjectTask")]
    public class ProjectTaskView:ProjectTask
    {
        public string ProjectName { get; set; }
        public string ProjectOwnerName { get; set; }
        /// <summary>
        /// Both project dates are non-nullable and hold DateTime.MinValue until they are assigned.
        /// </summary>
        public DateTime ProjectStartDate { get; set; }
        public DateTime ProjectEndDate { get; set; }
        public string ProjectManagerName { get; set; }
    }
}
