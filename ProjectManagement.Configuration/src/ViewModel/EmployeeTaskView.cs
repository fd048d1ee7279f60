/*
 * Extends the EmployeeTask model with display text for the related project, project task,
 * employee, owner and manager. Its descriptor names the EmployeeTasks table, the Id key, the
 * TenantId column and four AssignTask privileges.
 */
using NorbeVex.Model;
using ProjectManagement.Model;
using System;


namespace ProjectManagement.Configuration.ViewModel
{
    [EntityDescriptor(SchemaTableName = "EmployeeTasks", PrimaryKeyName = "Id", DisplayColumnName = "Name", TenantIdColumnName = "TenantId", SchemaTableConnectionStringName = "ApplicationConnectionString",
        IsExtensible = false, Privileges = "View_AssignTask,Add_AssignTask,Delete_AssignTask,Edit_AssignTask")]
    [EntityIdentifier(Name="EmployeeTask")]
    public class EmployeeTaskView:EmployeeTask
    {
        public string ProjectName { get; set; }
        public string ProjectOwner { get; set; }
        public string ProjectTaskName { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// Non-nullable, so it reads as Guid.Empty until it is set.
        /// </summary>
        public Guid ProjectId { get; set; }
        public string ProjectManager { get; set; }
    }
}
