/*
 * Records change history for entities that have tracking switched on, by hooking the create,
 * update and delete notifications a BaseDAL raises. After the DAL stores the record, the matching
 * handler takes a Changes set from the entity and passes it, with the entity kind and the record
 * identifier, to the ITrackingDAL that the factory supplies. GetChanges is used for create and
 * update, and GetDeletedChanges for delete.
 */
using System;
using NorbeVex.DAL.Tracking;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Tracking;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.DAL
{
    /// <summary>
    /// Data Tracking Event Handler
    /// </summary>
    public class DataTrackingEventHandler : IDataEventHandler
    {
        /// <summary>
        /// Subscribes for events.
        /// </summary>
        /// <param name="dal">The dal.</param>
        public void SubscribeForEvents(BaseDAL dal)
        {
            if (dal == null)
            {
                return;
            }

            // These add to the DAL's existing subscribers. BaseDAL's constructor calls this once
            // per configured handler, so a second call on the same DAL would make each history
            // write happen twice.
            dal.Created += new EventHandler<DataCreateArgs>(dal_OnCreated);
            dal.Deleted += new EventHandler<DataDeleteArgs>(dal_OnDeleted);
            dal.Fetched += new EventHandler<DataFetchArgs>(dal_OnFetched);
            dal.Searched += new EventHandler<DataSearchArgs>(dal_Searched);
            dal.Updated += new EventHandler<DataUpdateArgs>(dal_OnUpdated);
            dal.Deleting += new EventHandler<DataDeleteArgs>(dal_Deleting);
        }

        private void dal_Searched(object sender, DataSearchArgs e)
        {
        }

        private void dal_OnUpdated(object sender, DataUpdateArgs e)
        {
            // Both checks must pass before anything is written: the request must carry an entity
            // with IsTrackingOn set, and the change set must have a non-null Delta and at least
            // one ChangeSet entry.
            if (e.DataUpdateRequest == null || e.DataUpdateRequest.Entity == null || !e.DataUpdateRequest.Entity.IsTrackingOn)
            {
                return;
            }

            Changes changes = e.DataUpdateRequest.Entity.GetChanges();

            if (changes == null || changes.Delta == null || changes.ChangeSet == null || changes.ChangeSet.Count <= 0)
            {
                return;
            }

            ITrackingDAL idal = (ITrackingDAL)DALImplementationFactory.GetDALImplementation(typeof(ITrackingDAL));

            // History is keyed by the entity kind and UpdatedIdentifier, which
            // EntityAsyncDAL.UpdateAsync fills from DataUpdateRequest.Identifier.
            idal.SaveChanges(e.DataUpdateRequest.Entity.EntityIdentifier, e.UpdatedIdentifier, changes);
        }

        private void dal_OnFetched(object sender, DataFetchArgs e)
        {
        }

        private void dal_Deleting(object sender, DataDeleteArgs e)
        {
        }

        private void dal_OnDeleted(object sender, DataDeleteArgs e)
        {
            if (e.DataDeleteRequest == null || e.DataDeleteRequest.Entity == null || !e.DataDeleteRequest.Entity.IsTrackingOn)
            {
                return;
            }

            // Deletions read GetDeletedChanges rather than GetChanges, and the same null and empty
            // checks follow.
            Changes changes = e.DataDeleteRequest.Entity.GetDeletedChanges();

            if (changes == null || changes.Delta == null || changes.ChangeSet == null || changes.ChangeSet.Count <= 0)
            {
                return;
            }

            ITrackingDAL idal = (ITrackingDAL)DALImplementationFactory.GetDALImplementation(typeof(ITrackingDAL));

            idal.SaveChanges(e.DataDeleteRequest.Entity.EntityIdentifier, e.DeleteIdentifier, changes);
        }

        private void dal_OnCreated(object sender, DataCreateArgs e)
        {
            if (e.DataCreateRequest == null || e.DataCreateRequest.Entity == null || !e.DataCreateRequest.Entity.IsTrackingOn)
            {
                return;
            }

            Changes changes = e.DataCreateRequest.Entity.GetChanges();

            if (changes == null || changes.Delta == null || changes.ChangeSet == null || changes.ChangeSet.Count <= 0)
            {
                return;
            }

            ITrackingDAL idal = (ITrackingDAL)DALImplementationFactory.GetDALImplementation(typeof(ITrackingDAL));

            // CreatedIdentifier is the value DoCreateAsync returned, so the history entry points
            // at the record just stored.
            idal.SaveChanges(e.DataCreateRequest.Entity.EntityIdentifier, e.CreatedIdentifier, changes);
        }
    }
}
