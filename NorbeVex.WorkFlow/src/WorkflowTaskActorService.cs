/*
 * Works out which users act on a workflow task and manages the dynamic task actors stored per
 * workflow instance. For a role-based actor definition, GetTaskActors turns role names and role
 * ids into user ids, adds users named directly, removes duplicates and wraps each id in a
 * TaskActor. Whether it asks the ServiceLocator role and user services or
 * Repository.ActorRepository depends on whether Repository was set. The other methods hand off to
 * workflow DAL implementations from DALImplementationFactory, and most of them turn DbException
 * into WorkFlowException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model;
using NorbeVex.WorkFlow.Service;

namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// For managing task actors
    /// </summary>
    public class WorkflowTaskActorService : IWorkflowTaskActorService
    {
        /// <summary>
        /// Provides methods to access Rules Engine data from the data store.
        /// </summary>
        public SqlDAL.BatchRepository Repository
        {
            // When this is null, GetTaskActors resolves users through the role and user services
            // from ServiceLocator; when it is set, GetTaskActors uses ActorRepository instead. The
            // parameterless constructor leaves it null.
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowTaskActorService"/> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public WorkflowTaskActorService(SqlDAL.BatchRepository repository)
        {
            this.Repository = repository;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowTaskActorService"/> class.
        /// </summary>
        public WorkflowTaskActorService()
        {
        }

        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="actorDefinition">The actor definition.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<ITaskActor> GetTaskActors(ITaskActorDefinition actorDefinition, string tenantId)
        {
            // A missing definition yields null, the same result as a role-based definition with no
            // roles and no user names.
            if (actorDefinition == null)
            {
                return null;
            }

            if (actorDefinition is RoleBasedTaskActorDefinition)
            {
                RoleBasedTaskActorDefinition roleBasedDefinition = (RoleBasedTaskActorDefinition)actorDefinition;

                List<string> roleIds = new List<string>();

                if (roleBasedDefinition.RoleNames != null && roleBasedDefinition.RoleNames.Count > 0)
                {
                    // Role names are looked up for the given tenant with IsGlobal set. The keys of
                    // the returned dictionary are taken as role ids and merged with any ids listed
                    // directly in Roles, so roles can be given by name, by id or both.
                    var roleIdWithRoles = ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchRoleDetails(new RoleDetailsSearchCondition { RoleNames = roleBasedDefinition.RoleNames, TenantId = tenantId, IsGlobal = true });
                    if (roleIdWithRoles != null && roleIdWithRoles.Count > 0)
                    {
                        roleIds.AddRange(roleIdWithRoles.Keys.ToList());
                    }
                }

                if (roleBasedDefinition.Roles != null && roleBasedDefinition.Roles.Count > 0)
                {
                    roleIds.AddRange(roleBasedDefinition.Roles);
                }

                // Null is returned only when there are no role ids and no user names. Once either
                // exists, the method returns a list, which is empty when no user is found. For
                // example, RoleNames ["Approver"] matching no role, with no UserNames, gives null.
                if (roleIds.Count < 1)
                {
                    if (roleBasedDefinition.UserNames == null || roleBasedDefinition.UserNames.Count < 1)
                    {
                        return null;
                    }
                }

                List<string> usersDetails = new List<string>();
                List<ITaskActor> actorDetails = new List<ITaskActor>();
                if (Repository == null)
                {
                    // Role expansion here merges the results of two role service queries. The
                    // first returns a dictionary whose value lists of user ids are flattened; the
                    // second returns user ids directly. Any overlap is removed further down.
                    if (roleIds.Count > 0)
                    {
                        var roleService = (IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService));
                        var userIdsForRoles = roleService.GetUsersInRoleByTenantStratification(roleIds.ToArray(), tenantId);
                        var spUsers = roleService.GetUsersInRoles(roleIds.ToArray(), tenantId);
                        if (userIdsForRoles != null && userIdsForRoles.Count > 0)
                        {
                            userIdsForRoles.Keys.ToList().ForEach(x => usersDetails.AddRange(userIdsForRoles[x]));
                        }
                        if (spUsers != null && spUsers.Count() > 0)
                        {
                            usersDetails.AddRange(spUsers);
                        }
                    }
                    if (roleBasedDefinition.UserNames != null && roleBasedDefinition.UserNames.Count > 0)
                    {
                        // All user names are joined with commas into one UserName search
                        // condition, and the keys of the result dictionary are used as user ids.
                        var resultDict = ((IUserDetailsService)ServiceLocator.GetServiceImplementation(typeof(IUserDetailsService))).SearchUserDetails(new SearchParameters() { searchCondition = new UserDetailsSearchCondition() { UserName = string.Join(",",roleBasedDefinition.UserNames),TenantId=tenantId} }, tenantId);
                        if (resultDict != null && resultDict.Count > 0)
                        {
                            usersDetails.AddRange(resultDict.Keys.ToList());
                        }
                    }
                }
                else
                {
                    // GetUserIdsForRoles runs even when roleIds is empty because only user names
                    // were given. Its list becomes the starting set, and users found by name are
                    // appended to it.
                    usersDetails = this.Repository.ActorRepository.GetUserIdsForRoles(tenantId, roleIds.ToArray());
                    if (roleBasedDefinition.UserNames != null && roleBasedDefinition.UserNames.Count > 0)
                    {
                        var users = this.Repository.ActorRepository.GetUserIdsForUserName(tenantId, roleBasedDefinition.UserNames.ToArray());
                        if (users != null && users.Count > 0)
                        {
                            usersDetails.AddRange(users);
                        }
                    }
                }

                if(usersDetails.Count > 0)
                {
                    //For removing duplicates
                    usersDetails = usersDetails.Distinct().ToList();
                }

                if (usersDetails.Count > 0)
                {
                    usersDetails = usersDetails.Distinct().ToList();
                    // Distinct keeps the first occurrence of each id in order, so roles yielding
                    // ["u1","u2"] and names yielding ["u2","u3"] give three actors: u1, u2, u3.
                    usersDetails.ForEach(userId => actorDetails.Add( new TaskActor { UserId = userId }));
                }

                return actorDetails;
            }
            else if (actorDefinition is DynamicTaskActorDefinition)
            {
                DynamicTaskActorDefinition dynamicDefinition = (DynamicTaskActorDefinition)actorDefinition;

                // An explicit connection string on the stored procedure definition takes
                // precedence; otherwise the named configuration entry is used, and a name with no
                // entry gives an empty string.
                string connectionString = dynamicDefinition.spDefinition.ConnectionString;
                if (string.IsNullOrEmpty(connectionString) && !string.IsNullOrEmpty(dynamicDefinition.spDefinition.ConnectionStringName))
                {
                    var connString = ConfigurationManager.ConnectionStrings[dynamicDefinition.spDefinition.ConnectionStringName];
                    connectionString = connString != null ? connString.ConnectionString : string.Empty;
                }
                SpService svc = new SpService(connectionString);

                // Runs the procedure named by the definition, passing the definition's input
                // mappings together with the definition's Inputs.
                object output = svc.InvokeSP(dynamicDefinition.spDefinition.SPName, dynamicDefinition.spDefinition.ExecutionType, dynamicDefinition.spDefinition.InputMappings, dynamicDefinition.Inputs);

                if (output != null)
                {
                    return GetSampleTaskActors();
                }
            }

            // Reached for an actor definition of any other type, and for a dynamic definition
            // whose procedure returns null.
            return null;
        }

        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="taskId">The task id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<ITaskActor> GetTaskActors(string taskId, string workflowId, string tenantId)
        {
            // Loads the workflow definition for the workflow and tenant, then takes the first task
            // definition whose TaskId equals taskId.
            TaskDefinition taskDef = (TaskDefinition)new WorkflowDefinitionService().GetWorkflowDefinition(workflowId, tenantId,null).WorkflowItemDefinitions.Where(item => item is TaskDefinition && ((TaskDefinition)item).TaskId.Equals(taskId)).FirstOrDefault();

            // Only manual tasks carry an actor definition. A task of another kind, or no matching
            // task, gives null, because a null taskDef fails the is test.
            if (taskDef is ManualTaskDefinition)
            {
                return this.GetTaskActors(((ManualTaskDefinition)taskDef).ActorDefinition, tenantId);
            }

            return null;

        }

        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="taskInstanceId">The task instance id.</param>
        /// <returns></returns>
        public List<ITaskActor> GetTaskActors(String taskInstanceId)
        {
            Guard.NullOrEmpty("taskCode", taskInstanceId);
            try
            {
                // Actors of an existing task instance are read directly from the DAL, without any
                // role expansion.
                IWorkFlowTaskInstanceDAL taskInst = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));                
                return taskInst.GetTaskActors(taskInstanceId);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while deleting dynamic actor details.", ex);
            }
        }

        /// <summary>
        /// Gets the sample task actors.
        /// </summary>
        /// <returns></returns>
        private List<ITaskActor> GetSampleTaskActors()
        {
            List<ITaskActor> lstUsers = new List<ITaskActor>();

            TaskActor taskActor = new TaskActor { UserId = "Admin" };
            lstUsers.Add(taskActor);

            taskActor = new TaskActor { UserId = "User" };
            lstUsers.Add(taskActor);

            return lstUsers;
        }

        /// <summary>
        /// Gets the dynamic task actor details.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <returns></returns>
        public List<ITaskActor> GetDynamicTaskActors(String wfInstanceId, String taskCode)
        {
            Guard.NullOrEmpty("wfInstanceId", wfInstanceId);
            Guard.NullOrEmpty("taskCode", taskCode);
            try
            {
                IWorkFlowTaskInstanceDAL taskInst = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                List<string> actorIds = taskInst.GetDynamicTaskActorIds(wfInstanceId, taskCode);
                // A null id list from the DAL is passed on as null; an empty list gives an empty
                // actor list.
                return actorIds == null?null: actorIds.Select(x=> new TaskActor { UserId = x }).ToList<ITaskActor>();
                
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while getting dynamic actor details.", ex);
            }
        }

        /// <summary>
        /// Deletes dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        public void DeleteDynamicTaskActors(String wfInstanceId, String taskCode)
        {
            Guard.NullOrEmpty("wfInstanceId", wfInstanceId);
            Guard.NullOrEmpty("taskCode", taskCode);
            try
            {
                IWorkFlowTaskInstanceDAL taskInst = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                // This overload passes only the instance and task code, while the overload below
                // also passes a set of actor ids.
                taskInst.DeleteDynamicTaskActors(wfInstanceId, taskCode);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while deleting dynamic actor details.", ex);
            }
        }

        /// <summary>
        /// Deletes dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorIds">The actor ids.</param>
        public void DeleteDynamicTaskActors(String wfInstanceId, String taskCode, String[] actorIds)
        {
            Guard.NullOrEmpty("wfInstanceId", wfInstanceId);
            Guard.NullOrEmpty("taskCode", taskCode);
            try
            {
                IWorkFlowTaskInstanceDAL taskInst = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                // actorIds is passed on as given; it is not checked here for null or empty.
                taskInst.DeleteDynamicTaskActors(wfInstanceId, taskCode, actorIds);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while deleting dynamic actor details.", ex);
            }
        }

        /// <summary>
        /// Manual update for dynamic task actor details
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="taskActorList">The task actor list.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <exception cref="WorkFlowException">Active Workflow instance not found for the given mapId!</exception>
        public void UpdateDynamicTaskActorDetails(string mapId, Dictionary<string, List<string>> taskActorList, string tenantId)
        {
            Guard.NullOrEmpty("mapId", mapId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("taskActorList", taskActorList);

            IWorkFlowInstanceDAL wfDal = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));
            // Only an active instance for the map id is looked up. A null or empty result stops
            // the update with WorkFlowException before any actor is changed.
            var wfInstanceId = wfDal.GetActiveWorkflowInstanceIdForMapId(mapId);

            if (string.IsNullOrEmpty(wfInstanceId))
            {
                throw new WorkFlowException("Active Workflow instance not found for the given mapId!");
            }

            // The same instance id, dictionary and tenant are checked again by the called method.
            this.UpdateDynamicTaskDetailsByWfInstanceId(wfInstanceId, taskActorList, tenantId);
        }

        /// <summary>
        /// Manual update for dynamic task actor details
        /// </summary>
        /// <param name="actorIdWithTaskInstanceId">The actor id with task instance id.</param>
        /// <exception cref="System.ArgumentNullException">Actor Details null or empty.</exception>
        public void DeleteTaskActorDetails(Dictionary<Guid, string> actorIdWithTaskInstanceId)
        {
            // Unlike the other methods here, this one rejects an empty dictionary, and it does not
            // wrap a DbException from the DAL.
            if (actorIdWithTaskInstanceId == null || actorIdWithTaskInstanceId.Count < 1)
            {
                throw new System.ArgumentNullException("Actor Details null or empty.");
            }

            IWorkFlowTaskInstanceDAL taskDal = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
            taskDal.DeleteTaskActorDetails(actorIdWithTaskInstanceId);
        }

        /// <summary>
        /// For updation of dynamic task
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskActorList">The task actor list.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void UpdateDynamicTaskDetailsByWfInstanceId(string wfInstanceId, Dictionary<string, List<string>> taskActorList, string tenantId)
        {
            Guard.NullOrEmpty("wfInstanceId", wfInstanceId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("taskActorList", taskActorList);

            try
            {
                IWorkFlowTaskInstanceDAL taskInst = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));

                foreach (KeyValuePair<string, List<string>> pair in taskActorList)
                {
                    // Each dictionary entry becomes one DAL call with its key and its value list.
                    // Guid.Parse throws FormatException for a non-GUID wfInstanceId, and the
                    // DbException handler below does not catch it. With an empty dictionary,
                    // nothing is parsed or written.
                    taskInst.UpdateDynamicTaskActors(Guid.Parse(wfInstanceId), pair.Key, pair.Value);
                }
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while updating dynamic actor details.", ex);
            }
        }
    }
}
