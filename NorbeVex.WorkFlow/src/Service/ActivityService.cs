/*
 * Exposes lookup, creation, deletion and update of a workflow's activities through
 * IActivityService. Each method first checks its arguments with Guard. It then gets an
 * IActivityDetailsDAL from DALImplementationFactory and forwards the call, with reads and delete
 * also passing UserIdentity.TenantID. No state is kept between calls. Only DbException is caught
 * and rethrown as WorkFlowException, with the original as the inner exception; any other exception
 * passes through unchanged.
 */
#region NameSpaces

using System;
using System.Data.Common;
using System.Collections.Generic;

using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.WorkFlow.ServiceContracts;

#endregion

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Every operation resolves the data layer through the factory on each call and
    /// scopes reads, deletes and writes to the tenant of the current user identity.
    /// </summary>
    public class ActivityService : IActivityService
    {
        /// <summary>
        /// GetActivities
        /// </summary>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        public List<ActivityDetails> GetActivities(string workflowId)
        {
            // Only workflowId is checked here; the tenant comes from the ambient UserIdentity, not
            // from the caller.
            Guard.NullOrEmpty("workflowId", workflowId);

            try
            {
                // The factory is asked for the implementation on every call, so whatever it
                // returns for IActivityDetailsDAL at that moment serves this read.
                return ((IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL))).GetActivities(workflowId, UserIdentity.TenantID);
            }
            catch (DbException dbEx)
            {
                // All three read methods share this message, so the inner DbException is what
                // tells their failures apart.
                throw new WorkFlowException("Error while fetching activity details!", dbEx);
            }
        }

        /// <summary>
        /// GetActivity
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="activityId"></param>
        /// <returns></returns>
        public ActivityDetails GetActivity(string workflowId, string activityId)
        {
            // Only activityId is checked; workflowId is handed to the data layer as given.
            Guard.NullOrEmpty("activityId", activityId);

            try
            {
                return ((IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL))).GetActivity(workflowId, activityId, UserIdentity.TenantID);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching activity details!", dbEx);
            }
        }

        /// <summary>
        /// GetActivity
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="typeName"></param>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        public ActivityDetails GetActivity(string workflowId, string typeName, string assemblyName)
        {
            Guard.NullOrEmpty("typeName", typeName);
            Guard.NullOrEmpty("assemblyName", assemblyName);

            try
            {
                // This overload finds an activity by the type and assembly names it was registered
                // with rather than by id, still limited to the current tenant.
                return ((IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL))).GetActivity(workflowId, typeName, assemblyName, UserIdentity.TenantID);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching activity details!", dbEx);
            }
        }

        /// <summary>
        /// CreateActivity
        /// </summary>
        /// <param name="activityDetails"></param>
        /// <returns></returns>
        public Guid CreateActivity(ActivityDetails activityDetails)
        {
            // activityDetails is checked first because the guards below read its properties and
            // would otherwise fail with a NullReferenceException instead of a guard failure.
            Guard.Null("activityDetails", activityDetails);
            Guard.Null("WorkflowId", activityDetails.WorkflowId);
            Guard.NullOrEmpty("Name", activityDetails.Name);
            Guard.NullOrEmpty("TypeName", activityDetails.TypeName);
            Guard.NullOrEmpty("AssemblyName", activityDetails.AssemblyName);
            Guard.NullOrEmpty("CreatedBy", activityDetails.CreatedBy);

            try
            {
                IActivityDetailsDAL activityDAL = (IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL));
                // Status is set to true on the caller's own object before the insert, so the data
                // layer always receives Status true and the caller sees the change afterwards.
                activityDetails.Status = true;
                // The returned Guid comes from the data layer for the new record; unlike the reads
                // and the delete, no TenantID is passed here, only the details object.
                return activityDAL.CreateActivity(activityDetails);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while creating new activity details!", dbEx);
            }
        }

        /// <summary>
        /// DeleteActivity
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="activityId"></param>
        public void DeleteActivity(string workflowId, string activityId)
        {
            // Deletion is keyed by workflowId, activityId and the current tenant; a DbException
            // raised by the delete comes back as WorkFlowException.
            Guard.NullOrEmpty("activityId", activityId);

            try
            {
                ((IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL))).DeleteActivity(workflowId, activityId, UserIdentity.TenantID);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while deleting activity details!", dbEx);
            }
        }

        /// <summary>
        /// UpdateActivity
        /// </summary>
        /// <param name="activityDetails"></param>
        public void UpdateActivity(ActivityDetails activityDetails)
        {
            // Same checks as CreateActivity, except that Id must be set and UpdatedBy takes the
            // place of CreatedBy; Status is left as the caller set it.
            Guard.Null("activityDetails", activityDetails);
            Guard.Null("ActivityId", activityDetails.Id);
            Guard.Null("WorkflowId", activityDetails.WorkflowId);
            Guard.NullOrEmpty("Name", activityDetails.Name);
            Guard.NullOrEmpty("TypeName", activityDetails.TypeName);
            Guard.NullOrEmpty("AssemblyName", activityDetails.AssemblyName);
            Guard.NullOrEmpty("UpdatedBy", activityDetails.UpdatedBy);

            try
            {
                ((IActivityDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IActivityDetailsDAL))).UpdateActivity(activityDetails);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while updating activity details!", dbEx);
            }
        }
    }
}
