/*
 * Creates, fetches and updates workflow request records through a DAL implementation that each
 * method resolves from the factory on every call. CreateRequest checks its arguments, then builds
 * one record with status New for each non-empty map id and inserts them in one call. Database
 * exceptions from creating and fetching are wrapped in WorkFlowException, while
 * UpdateRequestStatus passes them through.
 */
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using System.Data.Common;

namespace NorbeVex.WorkFlow.Service
{
    public class WorkflowRequestService : IWorkflowRequestService
    {
        #region IWorkflowRequestService Members

        public void CreateRequest(string tenantId, string workflowId, List<string> mapIds, string userId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("workflowId", workflowId);
            Guard.Null("mapIds", mapIds);
            Guard.NullOrEmpty("userId", userId);

            // An empty list is rejected here, but a list holding only null or empty ids passes and
            // leads to an empty list being inserted.
            if (mapIds.Count == 0)
            {
                throw new WorkFlowException("No MapIds given!");
            }

            try
            {
                // Capacity is sized to mapIds; skipped empty ids leave the list shorter.
                List<WFRequestModel> requests = new List<WFRequestModel>(mapIds.Count);

                foreach (var mapId in mapIds)
                {
                    // Each record takes its own timestamp from a separate GetDatabaseDateTime
                    // call.
                    if (!string.IsNullOrEmpty(mapId))
                        requests.Add(new WFRequestModel
                        {
                            TenantId = tenantId,
                            WorkflowId = workflowId,
                            MapId = mapId,
                            Status = WFRecordStatus.New,
                            CreatedBy = userId,
                            CreatedOn = DateTimeHelper.GetDatabaseDateTime()
                        });
                }

                IWorkflowRequestDAL instance = (IWorkflowRequestDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowRequestDAL));
                instance.InsertRequests(requests);
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; other exceptions reach the caller unchanged.
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        public List<WFRequestModel> FetchRequests(string tenantId, string workflowId, WFRecordStatus status, int count)
        {
            try
            {
                IWorkflowRequestDAL instance = (IWorkflowRequestDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowRequestDAL));
                // tenantId, workflowId, status and count go to the DAL unchecked, so their
                // handling is left to it.
                return instance.FetchRequestModel(tenantId, workflowId, status, count);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        public void UpdateRequestStatus(List<WFRequestModel> wfRequestModelList)
        {
            IWorkflowRequestDAL instance = (IWorkflowRequestDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowRequestDAL));
            // No try/catch here, so a DbException reaches the caller unwrapped, unlike in the
            // other two methods.
            instance.UpdateRequestStatus(wfRequestModelList);
        }
        #endregion
    }
}
