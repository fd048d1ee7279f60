/*
 * Both methods check their arguments with Guard and then pass the call to an ITrackingDAL resolved
 * from DALImplementationFactory on each call. The service itself holds no state.
 */
using System;
using NorbeVex.DAL.Tracking;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Tracking;
using NorbeVex.ServiceContracts.Tracking;

namespace NorbeVex.Services.Tracking
{
    /// <summary>
    /// The change history of entities, kept through the tracking DAL.
    /// </summary>
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// The change set is stored against the entity name and reference pair. None of the three
        /// arguments is allowed to be null.
        /// </summary>
        public void SaveChanges(string entityName, string entityReference, Changes changes)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("entityReference", entityReference);
            Guard.Null("changes", changes);
            DALImplementationFactory.Resolve<ITrackingDAL>().SaveChanges(entityName, entityReference, changes);
        }

        public Changes[] GetChanges(string entityName, string entityReference, DateTime startDate, DateTime endDate)
        {
            Guard.NullOrEmpty("entityName", entityName);
            Guard.NullOrEmpty("entityReference", entityReference);
            // The date range goes to the DAL unchecked, so a startDate later than endDate is not
            // refused here.
            return DALImplementationFactory.Resolve<ITrackingDAL>().GetChanges(entityName, entityReference, startDate, endDate);
        }
    }
}
