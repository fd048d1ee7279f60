/*
 * Declares storage for activity details, each scoped by workflow id and tenant id; a single
 * activity can be found either by its activity id or by type name plus assembly name.
 */
using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    public interface IActivityDetailsDAL
    {
        Guid CreateActivity(ActivityDetails activityDetails);
        void UpdateActivity(ActivityDetails activityDetails);
        void DeleteActivity(string workflowId, string activityId, string tenantId);
        List<ActivityDetails> GetActivities(string workflowId, string tenantId);
        ActivityDetails GetActivity(string workflowId, string activityId, string tenantId);
        ActivityDetails GetActivity(string workflowId, string typeName, string assemblyName, string tenantId);
    }
}
