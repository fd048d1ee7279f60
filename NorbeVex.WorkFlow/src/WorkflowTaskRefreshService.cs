/*
 * Declares the public class WorkflowTaskRefreshService, which holds no fields, properties or
 * methods.
 */
using NorbeVex.WorkFlow.DAL;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow
{
    public class WorkflowTaskRefreshService
    {
    }
}
