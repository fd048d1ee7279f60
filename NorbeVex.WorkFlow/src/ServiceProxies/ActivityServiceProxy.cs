/*
 * Forwards activity reads and writes for a workflow to whichever IActivityService implementation
 * ServiceLocator returns, resolving it afresh inside every method and holding no state of its own.
 * Results and exceptions from the service come back to the caller unchanged, and if the located
 * object does not implement IActivityService the cast throws InvalidCastException before any
 * service call is made.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.ServiceProxies
{
    public static class ActivityServiceProxy
    {
        public static List<ActivityDetails> GetActivities(string workflowId)
        {
            return ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).GetActivities(workflowId);
        }

        public static ActivityDetails GetActivity(string workflowId, string activityId)
        {
            return ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).GetActivity(workflowId, activityId);
        }

        /// <summary>
        /// Looks up an activity by its type and assembly names rather than by activity id; the
        /// compiler picks this overload over the one above by argument count, three strings here
        /// against two.
        /// </summary>
        public static ActivityDetails GetActivity(string workflowId, string typeName, string assemblyName)
        {
            return ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).GetActivity(workflowId, typeName, assemblyName);
        }

        public static Guid CreateActivity(ActivityDetails activityDetails)
        {
            return ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).CreateActivity(activityDetails);
        }

        public static void DeleteActivity(string workflowId, string activityId)
        {
            ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).DeleteActivity(workflowId, activityId);
        }

        public static void UpdateActivity(ActivityDetails activityDetails)
        {
            ((IActivityService)ServiceLocator.GetServiceImplementation(typeof(IActivityService))).UpdateActivity(activityDetails);
        }
    }
}
