#pragma warning disable 1591

namespace Resources {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ProjectManagementResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProjectManagementResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.ProjectManagementResource", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string e_AddorUpdateProject {
            get {
                return ResourceManager.GetString("e_AddorUpdateProject", resourceCulture);
            }
        }
        
        internal static string e_AddorUpdateProjectTask {
            get {
                return ResourceManager.GetString("e_AddorUpdateProjectTask", resourceCulture);
            }
        }
        
        internal static string e_AssignableTaskList {
            get {
                return ResourceManager.GetString("e_AssignableTaskList", resourceCulture);
            }
        }
        
        internal static string e_AssignTask {
            get {
                return ResourceManager.GetString("e_AssignTask", resourceCulture);
            }
        }
        
        internal static string e_Comments {
            get {
                return ResourceManager.GetString("e_Comments", resourceCulture);
            }
        }
        
        internal static string e_DeleteEmployeeTaskId {
            get {
                return ResourceManager.GetString("e_DeleteEmployeeTaskId", resourceCulture);
            }
        }
        
        internal static string e_DuplictaeProjectName {
            get {
                return ResourceManager.GetString("e_DuplictaeProjectName", resourceCulture);
            }
        }
        
        internal static string e_DuplictaeProjectTaskName {
            get {
                return ResourceManager.GetString("e_DuplictaeProjectTaskName", resourceCulture);
            }
        }
        
        internal static string e_EditEmployeeTask {
            get {
                return ResourceManager.GetString("e_EditEmployeeTask", resourceCulture);
            }
        }
        
        internal static string e_EditProject {
            get {
                return ResourceManager.GetString("e_EditProject", resourceCulture);
            }
        }
        
        internal static string e_EditProjectTask {
            get {
                return ResourceManager.GetString("e_EditProjectTask", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskDelete {
            get {
                return ResourceManager.GetString("e_EmployeeTaskDelete", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskDeleted {
            get {
                return ResourceManager.GetString("e_EmployeeTaskDeleted", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskId {
            get {
                return ResourceManager.GetString("e_EmployeeTaskId", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskNull {
            get {
                return ResourceManager.GetString("e_EmployeeTaskNull", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskunauthorizedAccessForAssign {
            get {
                return ResourceManager.GetString("e_EmployeeTaskunauthorizedAccessForAssign", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskunauthorizedAccessForDelete {
            get {
                return ResourceManager.GetString("e_EmployeeTaskunauthorizedAccessForDelete", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskunauthorizedAccessForSearch {
            get {
                return ResourceManager.GetString("e_EmployeeTaskunauthorizedAccessForSearch", resourceCulture);
            }
        }
        
        internal static string e_EmployeeTaskunauthorizedAccessForTaskStatus {
            get {
                return ResourceManager.GetString("e_EmployeeTaskunauthorizedAccessForTaskStatus", resourceCulture);
            }
        }
        
        internal static string e_EndDate {
            get {
                return ResourceManager.GetString("e_EndDate", resourceCulture);
            }
        }
        
        internal static string e_GtEndDate {
            get {
                return ResourceManager.GetString("e_GtEndDate", resourceCulture);
            }
        }
        
        internal static string e_InValidDeleteRequest {
            get {
                return ResourceManager.GetString("e_InValidDeleteRequest", resourceCulture);
            }
        }
        
        internal static string e_Notavailable {
            get {
                return ResourceManager.GetString("e_Notavailable", resourceCulture);
            }
        }
        
        internal static string e_ParameterEmptyOrNull {
            get {
                return ResourceManager.GetString("e_ParameterEmptyOrNull", resourceCulture);
            }
        }
        
        internal static string e_ProjectDeleted {
            get {
                return ResourceManager.GetString("e_ProjectDeleted", resourceCulture);
            }
        }
        
        internal static string e_ProjectIdNull {
            get {
                return ResourceManager.GetString("e_ProjectIdNull", resourceCulture);
            }
        }
        
        internal static string e_ProjectName {
            get {
                return ResourceManager.GetString("e_ProjectName", resourceCulture);
            }
        }
        
        internal static string e_ProjectNotFound {
            get {
                return ResourceManager.GetString("e_ProjectNotFound", resourceCulture);
            }
        }
        
        internal static string e_ProjectOwner {
            get {
                return ResourceManager.GetString("e_ProjectOwner", resourceCulture);
            }
        }
        
        internal static string e_ProjectReferred {
            get {
                return ResourceManager.GetString("e_ProjectReferred", resourceCulture);
            }
        }
        
        internal static string e_ProjectTaskDeleted {
            get {
                return ResourceManager.GetString("e_ProjectTaskDeleted", resourceCulture);
            }
        }
        
        internal static string e_ProjectTaskIdNull {
            get {
                return ResourceManager.GetString("e_ProjectTaskIdNull", resourceCulture);
            }
        }
        
        internal static string e_ProjectTaskNotFound {
            get {
                return ResourceManager.GetString("e_ProjectTaskNotFound", resourceCulture);
            }
        }
        
        internal static string e_ProjectTaskReferred {
            get {
                return ResourceManager.GetString("e_ProjectTaskReferred", resourceCulture);
            }
        }
        
        internal static string e_ProjectType {
            get {
                return ResourceManager.GetString("e_ProjectType", resourceCulture);
            }
        }
        
        internal static string e_ProjectunauthorizedAccessForDelete {
            get {
                return ResourceManager.GetString("e_ProjectunauthorizedAccessForDelete", resourceCulture);
            }
        }
        
        internal static string e_ProjectunauthorizedAccessForEdit {
            get {
                return ResourceManager.GetString("e_ProjectunauthorizedAccessForEdit", resourceCulture);
            }
        }
        
        internal static string e_SearchEmployeeTask {
            get {
                return ResourceManager.GetString("e_SearchEmployeeTask", resourceCulture);
            }
        }
        
        internal static string e_SearchProject {
            get {
                return ResourceManager.GetString("e_SearchProject", resourceCulture);
            }
        }
        
        internal static string e_SearchProjectTask {
            get {
                return ResourceManager.GetString("e_SearchProjectTask", resourceCulture);
            }
        }
        
        internal static string e_StartDate {
            get {
                return ResourceManager.GetString("e_StartDate", resourceCulture);
            }
        }
        
        internal static string e_StartDateLessToday {
            get {
                return ResourceManager.GetString("e_StartDateLessToday", resourceCulture);
            }
        }
        
        internal static string e_StartDateLessTodayForEdit {
            get {
                return ResourceManager.GetString("e_StartDateLessTodayForEdit", resourceCulture);
            }
        }
        
        internal static string e_TaskAssigned {
            get {
                return ResourceManager.GetString("e_TaskAssigned", resourceCulture);
            }
        }
        
        internal static string e_TaskAssignedEvent {
            get {
                return ResourceManager.GetString("e_TaskAssignedEvent", resourceCulture);
            }
        }
        
        internal static string e_TaskAssignedNotifcation {
            get {
                return ResourceManager.GetString("e_TaskAssignedNotifcation", resourceCulture);
            }
        }
        
        internal static string e_TaskEndDate {
            get {
                return ResourceManager.GetString("e_TaskEndDate", resourceCulture);
            }
        }
        
        internal static string e_TaskName {
            get {
                return ResourceManager.GetString("e_TaskName", resourceCulture);
            }
        }
        
        internal static string e_TaskStartDate {
            get {
                return ResourceManager.GetString("e_TaskStartDate", resourceCulture);
            }
        }
        
        internal static string e_TaskStartDateGtProjectEndate {
            get {
                return ResourceManager.GetString("e_TaskStartDateGtProjectEndate", resourceCulture);
            }
        }
        
        internal static string e_TaskunauthorizedAccessForAddUpdate {
            get {
                return ResourceManager.GetString("e_TaskunauthorizedAccessForAddUpdate", resourceCulture);
            }
        }
        
        internal static string e_TaskunauthorizedAccessForDelete {
            get {
                return ResourceManager.GetString("e_TaskunauthorizedAccessForDelete", resourceCulture);
            }
        }
        
        internal static string e_TaskunauthorizedAccessForSearch {
            get {
                return ResourceManager.GetString("e_TaskunauthorizedAccessForSearch", resourceCulture);
            }
        }
        
        internal static string e_unauthorizedAccessExceptionForAddUpdate {
            get {
                return ResourceManager.GetString("e_unauthorizedAccessExceptionForAddUpdate", resourceCulture);
            }
        }
        
        internal static string e_unauthorizedAccessExceptionForSearch {
            get {
                return ResourceManager.GetString("e_unauthorizedAccessExceptionForSearch", resourceCulture);
            }
        }
        
        internal static string e_UpdateTaskStatus {
            get {
                return ResourceManager.GetString("e_UpdateTaskStatus", resourceCulture);
            }
        }
        
        internal static string e_UserDetailException {
            get {
                return ResourceManager.GetString("e_UserDetailException", resourceCulture);
            }
        }
        
        internal static string e_ViewDashBoard {
            get {
                return ResourceManager.GetString("e_ViewDashBoard", resourceCulture);
            }
        }
        
        internal static string h1_ProjectDetails {
            get {
                return ResourceManager.GetString("h1_ProjectDetails", resourceCulture);
            }
        }
        
        internal static string h_AssignNewTask {
            get {
                return ResourceManager.GetString("h_AssignNewTask", resourceCulture);
            }
        }
        
        internal static string h_Privilege {
            get {
                return ResourceManager.GetString("h_Privilege", resourceCulture);
            }
        }
        
        internal static string h_ProjectDetails {
            get {
                return ResourceManager.GetString("h_ProjectDetails", resourceCulture);
            }
        }
        
        internal static string h_ProjectForAdd {
            get {
                return ResourceManager.GetString("h_ProjectForAdd", resourceCulture);
            }
        }
        
        internal static string h_ProjectForEdit {
            get {
                return ResourceManager.GetString("h_ProjectForEdit", resourceCulture);
            }
        }
        
        internal static string h_ProjectTaskDetails {
            get {
                return ResourceManager.GetString("h_ProjectTaskDetails", resourceCulture);
            }
        }
        
        internal static string h_ProjectTaskForAdd {
            get {
                return ResourceManager.GetString("h_ProjectTaskForAdd", resourceCulture);
            }
        }
        
        internal static string h_ProjectTaskForEdit {
            get {
                return ResourceManager.GetString("h_ProjectTaskForEdit", resourceCulture);
            }
        }
        
        internal static string h_ProjectTaskStatusGraph {
            get {
                return ResourceManager.GetString("h_ProjectTaskStatusGraph", resourceCulture);
            }
        }
        
        internal static string h_Roles {
            get {
                return ResourceManager.GetString("h_Roles", resourceCulture);
            }
        }
        
        internal static string h_Settings {
            get {
                return ResourceManager.GetString("h_Settings", resourceCulture);
            }
        }
        
        internal static string h_UnApprovedProject {
            get {
                return ResourceManager.GetString("h_UnApprovedProject", resourceCulture);
            }
        }
        
        internal static string h_UserInformation {
            get {
                return ResourceManager.GetString("h_UserInformation", resourceCulture);
            }
        }
        
        internal static string i_completeTask {
            get {
                return ResourceManager.GetString("i_completeTask", resourceCulture);
            }
        }
        
        internal static string i_EmployeeTask {
            get {
                return ResourceManager.GetString("i_EmployeeTask", resourceCulture);
            }
        }
        
        internal static string i_NoPrivilege {
            get {
                return ResourceManager.GetString("i_NoPrivilege", resourceCulture);
            }
        }
        
        internal static string i_NoProject {
            get {
                return ResourceManager.GetString("i_NoProject", resourceCulture);
            }
        }
        
        internal static string i_NoProjectTask {
            get {
                return ResourceManager.GetString("i_NoProjectTask", resourceCulture);
            }
        }
        
        internal static string i_NoRoles {
            get {
                return ResourceManager.GetString("i_NoRoles", resourceCulture);
            }
        }
        
        internal static string i_NoSettings {
            get {
                return ResourceManager.GetString("i_NoSettings", resourceCulture);
            }
        }
        
        internal static string i_RejectTask {
            get {
                return ResourceManager.GetString("i_RejectTask", resourceCulture);
            }
        }
        
        internal static string lbl_Approve {
            get {
                return ResourceManager.GetString("lbl_Approve", resourceCulture);
            }
        }
        
        internal static string lbl_ApproveOrReject {
            get {
                return ResourceManager.GetString("lbl_ApproveOrReject", resourceCulture);
            }
        }
        
        internal static string lbl_Assign {
            get {
                return ResourceManager.GetString("lbl_Assign", resourceCulture);
            }
        }
        
        internal static string lbl_AssignedTask {
            get {
                return ResourceManager.GetString("lbl_AssignedTask", resourceCulture);
            }
        }
        
        internal static string lbl_AssignTask {
            get {
                return ResourceManager.GetString("lbl_AssignTask", resourceCulture);
            }
        }
        
        internal static string lbl_Completed {
            get {
                return ResourceManager.GetString("lbl_Completed", resourceCulture);
            }
        }
        
        internal static string lbl_Contactemail {
            get {
                return ResourceManager.GetString("lbl_Contactemail", resourceCulture);
            }
        }
        
        internal static string lbl_CreateTask {
            get {
                return ResourceManager.GetString("lbl_CreateTask", resourceCulture);
            }
        }
        
        internal static string lbl_Days {
            get {
                return ResourceManager.GetString("lbl_Days", resourceCulture);
            }
        }
        
        internal static string lbl_EmailID {
            get {
                return ResourceManager.GetString("lbl_EmailID", resourceCulture);
            }
        }
        
        internal static string lbl_Endate {
            get {
                return ResourceManager.GetString("lbl_Endate", resourceCulture);
            }
        }
        
        internal static string lbl_Hours {
            get {
                return ResourceManager.GetString("lbl_Hours", resourceCulture);
            }
        }
        
        internal static string lbl_IsShareUsers {
            get {
                return ResourceManager.GetString("lbl_IsShareUsers", resourceCulture);
            }
        }
        
        internal static string lbl_Language {
            get {
                return ResourceManager.GetString("lbl_Language", resourceCulture);
            }
        }
        
        internal static string lbl_LoginUserID {
            get {
                return ResourceManager.GetString("lbl_LoginUserID", resourceCulture);
            }
        }
        
        internal static string lbl_Logo {
            get {
                return ResourceManager.GetString("lbl_Logo", resourceCulture);
            }
        }
        
        internal static string lbl_MemberSince {
            get {
                return ResourceManager.GetString("lbl_MemberSince", resourceCulture);
            }
        }
        
        internal static string lbl_Minutes {
            get {
                return ResourceManager.GetString("lbl_Minutes", resourceCulture);
            }
        }
        
        internal static string lbl_Months {
            get {
                return ResourceManager.GetString("lbl_Months", resourceCulture);
            }
        }
        
        internal static string lbl_Name {
            get {
                return ResourceManager.GetString("lbl_Name", resourceCulture);
            }
        }
        
        internal static string lbl_Progress {
            get {
                return ResourceManager.GetString("lbl_Progress", resourceCulture);
            }
        }
        
        internal static string lbl_ProjectManager {
            get {
                return ResourceManager.GetString("lbl_ProjectManager", resourceCulture);
            }
        }
        
        internal static string lbl_ProjectName {
            get {
                return ResourceManager.GetString("lbl_ProjectName", resourceCulture);
            }
        }
        
        internal static string lbl_ProjectOwner {
            get {
                return ResourceManager.GetString("lbl_ProjectOwner", resourceCulture);
            }
        }
        
        internal static string lbl_Reject {
            get {
                return ResourceManager.GetString("lbl_Reject", resourceCulture);
            }
        }
        
        internal static string lbl_Rejected {
            get {
                return ResourceManager.GetString("lbl_Rejected", resourceCulture);
            }
        }
        
        internal static string lbl_Skin {
            get {
                return ResourceManager.GetString("lbl_Skin", resourceCulture);
            }
        }
        
        internal static string lbl_StartDate {
            get {
                return ResourceManager.GetString("lbl_StartDate", resourceCulture);
            }
        }
        
        internal static string lbl_TaskName {
            get {
                return ResourceManager.GetString("lbl_TaskName", resourceCulture);
            }
        }
        
        internal static string lbl_TaskStatus {
            get {
                return ResourceManager.GetString("lbl_TaskStatus", resourceCulture);
            }
        }
        
        internal static string lbl_TenantCode {
            get {
                return ResourceManager.GetString("lbl_TenantCode", resourceCulture);
            }
        }
        
        internal static string lbl_TenantName {
            get {
                return ResourceManager.GetString("lbl_TenantName", resourceCulture);
            }
        }
        
        internal static string lbl_Theme {
            get {
                return ResourceManager.GetString("lbl_Theme", resourceCulture);
            }
        }
        
        internal static string lbl_TotalProject {
            get {
                return ResourceManager.GetString("lbl_TotalProject", resourceCulture);
            }
        }
        
        internal static string lbl_TotalProjectTask {
            get {
                return ResourceManager.GetString("lbl_TotalProjectTask", resourceCulture);
            }
        }
        
        internal static string lbl_UserID {
            get {
                return ResourceManager.GetString("lbl_UserID", resourceCulture);
            }
        }
        
        internal static string lbl_ViewEmployeeTask {
            get {
                return ResourceManager.GetString("lbl_ViewEmployeeTask", resourceCulture);
            }
        }
        
        internal static string lbl_ViewProject {
            get {
                return ResourceManager.GetString("lbl_ViewProject", resourceCulture);
            }
        }
        
        internal static string lbl_ViewProjectTask {
            get {
                return ResourceManager.GetString("lbl_ViewProjectTask", resourceCulture);
            }
        }
        
        internal static string lbl_Years {
            get {
                return ResourceManager.GetString("lbl_Years", resourceCulture);
            }
        }
        
        internal static string m_DeleteProject {
            get {
                return ResourceManager.GetString("m_DeleteProject", resourceCulture);
            }
        }
        
        internal static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        internal static string s_EmployeeTaskCreated {
            get {
                return ResourceManager.GetString("s_EmployeeTaskCreated", resourceCulture);
            }
        }
        
        internal static string s_EmployeeTaskDeleted {
            get {
                return ResourceManager.GetString("s_EmployeeTaskDeleted", resourceCulture);
            }
        }
        
        internal static string s_ProjectCreated {
            get {
                return ResourceManager.GetString("s_ProjectCreated", resourceCulture);
            }
        }
        
        internal static string s_ProjectDeleted {
            get {
                return ResourceManager.GetString("s_ProjectDeleted", resourceCulture);
            }
        }
        
        internal static string s_ProjectDetailsStatus {
            get {
                return ResourceManager.GetString("s_ProjectDetailsStatus", resourceCulture);
            }
        }
        
        internal static string s_ProjectTaskCreated {
            get {
                return ResourceManager.GetString("s_ProjectTaskCreated", resourceCulture);
            }
        }
        
        internal static string s_ProjectTaskDeleted {
            get {
                return ResourceManager.GetString("s_ProjectTaskDeleted", resourceCulture);
            }
        }
        
        internal static string s_TaskStatusUpdated {
            get {
                return ResourceManager.GetString("s_TaskStatusUpdated", resourceCulture);
            }
        }
        
        internal static string s_UpdateProject {
            get {
                return ResourceManager.GetString("s_UpdateProject", resourceCulture);
            }
        }
        
        internal static string s_UpdateProjectTask {
            get {
                return ResourceManager.GetString("s_UpdateProjectTask", resourceCulture);
            }
        }
        
        internal static string s_UpdateTaskStatus {
            get {
                return ResourceManager.GetString("s_UpdateTaskStatus", resourceCulture);
            }
        }
        
        internal static string t_ApprovedProject {
            get {
                return ResourceManager.GetString("t_ApprovedProject", resourceCulture);
            }
        }
        
        internal static string t_ApproveOrReject {
            get {
                return ResourceManager.GetString("t_ApproveOrReject", resourceCulture);
            }
        }
        
        internal static string t_CompleteTask {
            get {
                return ResourceManager.GetString("t_CompleteTask", resourceCulture);
            }
        }
        
        internal static string t_Configuration {
            get {
                return ResourceManager.GetString("t_Configuration", resourceCulture);
            }
        }
        
        internal static string t_DeleteTask {
            get {
                return ResourceManager.GetString("t_DeleteTask", resourceCulture);
            }
        }
        
        internal static string t_EmployeeTask {
            get {
                return ResourceManager.GetString("t_EmployeeTask", resourceCulture);
            }
        }
        
        internal static string t_EmployeeTaskForManager {
            get {
                return ResourceManager.GetString("t_EmployeeTaskForManager", resourceCulture);
            }
        }
        
        internal static string t_Estimates {
            get {
                return ResourceManager.GetString("t_Estimates", resourceCulture);
            }
        }
        
        internal static string t_HomeProject {
            get {
                return ResourceManager.GetString("t_HomeProject", resourceCulture);
            }
        }
        
        internal static string t_Project {
            get {
                return ResourceManager.GetString("t_Project", resourceCulture);
            }
        }
        
        internal static string t_ProjectDashBoard {
            get {
                return ResourceManager.GetString("t_ProjectDashBoard", resourceCulture);
            }
        }
        
        internal static string t_ProjectTask {
            get {
                return ResourceManager.GetString("t_ProjectTask", resourceCulture);
            }
        }
        
        internal static string t_RejectTask {
            get {
                return ResourceManager.GetString("t_RejectTask", resourceCulture);
            }
        }
        
        internal static string t_TaskInformation {
            get {
                return ResourceManager.GetString("t_TaskInformation", resourceCulture);
            }
        }
        
        internal static string t_TotalPrivilege {
            get {
                return ResourceManager.GetString("t_TotalPrivilege", resourceCulture);
            }
        }
        
        internal static string t_TotalRoles {
            get {
                return ResourceManager.GetString("t_TotalRoles", resourceCulture);
            }
        }
        
        internal static string t_TotalRoles_Privilege {
            get {
                return ResourceManager.GetString("t_TotalRoles_Privilege", resourceCulture);
            }
        }
        
        internal static string t_ViewProject {
            get {
                return ResourceManager.GetString("t_ViewProject", resourceCulture);
            }
        }
        
        internal static string t_WaitingForapproved {
            get {
                return ResourceManager.GetString("t_WaitingForapproved", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
