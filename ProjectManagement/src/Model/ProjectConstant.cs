/*
 * Shared string constants for the project module: connection name, notification and event names,
 * role names, UI resource keys, privilege names, task status values and workflow codes. The static
 * fields at the end are computed when the class is initialized, and hold entity identifiers taken
 * from fresh model instances.
 */
using System;
using NorbeVex.Model.LicenseManagement;

namespace ProjectManagement.Model
{
    /// <summary>
    /// Constants used in ProjectManagement module
    /// </summary>
    public static class ProjectConstant
    {
        /// <summary>
        /// Same name used in the EntityDescriptor attributes of Project and EmployeeTask.
        /// </summary>
        internal const string ConnectionString = "ProjectModuleConnectionString";
        public const string ProjectUsgae = "ProjectUsage";
        public const string TaskAssignedNotificationName = "Task Assigned Mail";
        public const string TaskStatusNotificationName = "Task Status Mail";
        /// <summary>
        /// Event names paired with the two notification names above.
        /// </summary>
        public const string TaskAssignedEvent = "Task_Assigned";
        public const string TaskStatusEvent = "Task_Status";
        public const string ProjectCreatedEvent = "Project_Created";
        /// <summary>
        /// Role names; these strings are used as given.
        /// </summary>
        public const string ManagerRole = "GR$Manager";
        public const string EmployeeRole = "GR$Employee";
        public const string ProjectOwnerRole = "GR$ProjectOwner";

        //UI Resources..
        public const string ProjectForm = "ProjectForm";
        /// <summary>
        /// Keys of forms, grids and lists, used as given.
        /// </summary>
        public const string UnApprovedProjectForm = "UnApprovedProjectForm";
        public const string ProjectGrid = "ProjectGrid";
        public const string ProjectTaskForm = "ProjectTaskForm";
        public const string ProjectTaskGrid = "ProjectTaskGrid";
        public const string EmployeeTaskForm = "EmployeeTaskForm";
        public const string EmployeeTaskGrid = "EmployeeTaskGrid";
        public const string EmployeeTaskViewForm = "EmployeeTaskViewForm";
        public const string ProjectOwnerList = "ProjectOwnerList";
        public const string ProjectManagerList = "ProjectManagerList";
        public const string ProjectPriorityList = "ProjectPriorityList";

        //Privilages
        public const string P_AddProject = "Add_Project";
        /// <summary>
        /// Edit_Project, Delete_Project, Search_Project and View_Project also appear in the
        /// Privileges list of Project's EntityDescriptor, so both must change together.
        /// </summary>
        public const string P_EditProject = "Edit_Project";
        public const string P_DeleteProject = "Delete_Project";
        public const string P_SearchProject = "Search_Project";
        public const string P_ViewProject = "View_Project";
        public const string P_ApprovalProject = "Approval_Project";
        public const string P_AddProjectTask = "Add_ProjectTask";
        public const string P_EditProjectTask = "Edit_ProjectTask";
        public const string P_DeleteProjectTask = "Delete_ProjectTask";
        public const string P_SearchProjectTask = "Search_ProjectTask";
        public const string P_ViewProjectTask = "View_ProjectTask";
        /// <summary>
        /// Assign_Task, Update_TaskStatus, Complete_Task and Reject_Task appear in no
        /// EntityDescriptor shown here.
        /// </summary>
        public const string P_AssignTask = "Assign_Task";
        public const string P_UpdateTaskStatus = "Update_TaskStatus";
        public const string P_DeleteEmployeeTask = "Delete_EmployeeTask";
        public const string P_SearchEmployeeTask = "Search_EmployeeTask";
        public const string P_ViewEmployeeTask = "View_EmployeeTask";
        public const string P_CompleteEmployeeTask = "Complete_Task";
        public const string P_RejectEmployeeTask = "Reject_Task";
         public const string P_ViewProjectDashboard = "View_ProjectDashboard";

        // Project Type
        public const string ProjectTypePickUpList = "06583c29-9b73-e311-a964-000c29c8e241";

        //Complete Task
        public const string CompleteTask = "Completed";
        /// <summary>
        /// Together with CompleteTask, these are the text values for a task's status.
        /// </summary>
        public const string ProgressTask = "Progress";
        public const string RejectTask = "Rejected";

        //Workflow
        public const string ProjectApprovalWorkflow = "0f074078-a29a-4592-9c1a-a2e3f570efd0";
        /// <summary>
        /// Approval task code, used as given.
        /// </summary>
        public const string ProjectApprovalTaskCode = "ProjectApproval";


        /// <summary>
        /// Action names, presumably for the approval step.
        /// </summary>
        public const string Approve = "Approve";
        public const string Reject = "Reject";

        /// <summary>
        /// A new Project is built only to read its EntityIdentifier, which also allocates its empty
        /// ProjectTasks set.
        /// </summary>
        public static string projectIdentifier = new Project().EntityIdentifier;
        public static string projectTaskIdentifier = new ProjectTask().EntityIdentifier;
        /// <summary>
        /// EmployeeTask needs no tenant lookup here, because the TenantId getter is not read during
        /// construction.
        /// </summary>
        public static string employeeTaskIdentifier = new EmployeeTask().EntityIdentifier;
    }
}
