/*
 * Loads, saves and removes the extended-field row that belongs to an entity, by hooking a
 * BaseDAL's fetch, search, create, update and delete notifications and handing storage to the
 * IExtendedSchemaDAL the factory provides. Each handler takes the tenant from the request's
 * OperationalTenantId and falls back to UserIdentity.TenantID when that is null or empty. Reads
 * attach rows to the entities the DAL has just returned: one row per fetch, or a batch keyed by
 * identifier per search. Writes take the entity's ExtendedRow after the main record is stored, and
 * a delete removes the row both before and after the main record is deleted.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System.Linq;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.DAL
{
    /// <summary>
    /// Implements extensibility for extended fields
    /// </summary>
    public class ExtendedDataEventHandler : IDataEventHandler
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

            // One handler instance is shared by every DAL that BaseDAL's constructor subscribes it
            // to. Per-call data therefore comes only from the event args, and no state is kept on
            // the handler.
            dal.Created += new EventHandler<DataCreateArgs>(dal_OnCreated);
            dal.Deleted += new EventHandler<DataDeleteArgs>(dal_OnDeleted);
            dal.Fetched += new EventHandler<DataFetchArgs>(dal_OnFetched);
            dal.Searched += new EventHandler<DataSearchArgs>(dal_Searched);
            dal.Updated += new EventHandler<DataUpdateArgs>(dal_OnUpdated);
            dal.Deleting += new EventHandler<DataDeleteArgs>(dal_Deleting);
        }

        private void dal_Searched(object sender, DataSearchArgs e)
        {
            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            if (e.CurrentContextModels == null || e.CurrentContextModels.Count <= 0)
            {
                return;
            }

            // The keys of the search result dictionary are sent as the record identifiers, so one
            // call fetches the rows for all results. For example, results keyed "a" and "b" lead
            // to a single lookup for ["a", "b"].
            string[] keys = new string[e.CurrentContextModels.Keys.Count];

            e.CurrentContextModels.Keys.CopyTo(keys, 0);

            // This starts as an empty dictionary, not null, so that when no tenant can be found
            // the loop below simply runs over nothing.
            Dictionary<string, ExtendedEntityRow> rows = new Dictionary<string, ExtendedEntityRow>();
           
            string operationalTenantId = e.DataSearchRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            // With no tenant from either source, no lookup is made and the results keep their
            // current ExtendedRow.
            if (!string.IsNullOrEmpty(operationalTenantId))
            {
                rows = idal.GetExtendedEntityRows(e.EntityIdentifier, operationalTenantId, keys);
            }           

            // A null answer from the store is treated the same as no rows.
            if (rows == null)
            {
                return;
            }

            // Rows are matched back to the results by key. The non-generic IDictionary holds
            // objects, so each one is cast to BaseEntity before its ExtendedRow is set. This
            // changes the same entity instances that SearchAsync returns to its caller.
            foreach (KeyValuePair<string, ExtendedEntityRow> pair in rows)
            {
                ((NorbeVex.Model.BaseEntity)e.CurrentContextModels[pair.Key]).ExtendedRow = pair.Value;
            }
        }

        private void dal_OnUpdated(object sender, DataUpdateArgs e)
        {
            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            NorbeVex.Model.BaseEntity entity = e.DataUpdateRequest.Entity;
            
            string operationalTenantId = e.DataUpdateRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            // The row is saved only when the entity has an Identifier and an ExtendedRow;
            // otherwise no store call is made.
            if (entity != null && !string.IsNullOrEmpty(entity.Identifier) && entity.ExtendedRow != null)
            {
                // The row is keyed by the entity's own Identifier, not by the request's
                // UpdatedIdentifier.
                idal.SaveExtendedEntityRow(entity.EntityIdentifier, operationalTenantId, entity.ExtendedRow, entity.Identifier);
            }
        }

        private void dal_OnFetched(object sender, DataFetchArgs e)
        {
            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));
            // This is the entity DoFetchAsync returned and may be null, in which case no row is
            // loaded.
            NorbeVex.Model.BaseEntity entity = e.CurrentContextModel;

            string operationalTenantId = e.DataFetchRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            if (entity != null && !string.IsNullOrEmpty(entity.Identifier) && !string.IsNullOrEmpty(operationalTenantId))
            {              
                    // ExtendedRow is replaced with whatever the lookup returns, including null.
                    entity.ExtendedRow = idal.GetExtendedEntityRow(entity.EntityIdentifier, operationalTenantId, entity.Identifier);
            }
        }

        /// <summary>
        /// The delete runs inside the delete transaction before DoDeleteAsync, and dal_OnDeleted
        /// repeats the same call afterwards. Both calls use the same entity kind, tenant and
        /// entity.Identifier.
        /// </summary>
        private void dal_Deleting(object sender, DataDeleteArgs e)
        {
            // Without an entity in the request there is no identifier to delete by, so the row is
            // left as it is.
            if (e.DataDeleteRequest.Entity == null)
            {
                return;
            }
            
            string operationalTenantId = e.DataDeleteRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            NorbeVex.Model.BaseEntity entity = e.DataDeleteRequest.Entity;

            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            idal.DeleteExtendedEntityRow(entity.EntityIdentifier, operationalTenantId, entity.Identifier);
        }

        private void dal_OnDeleted(object sender, DataDeleteArgs e)
        {
            if (e.DataDeleteRequest.Entity == null)
            {
                return;
            }
            
            string operationalTenantId = e.DataDeleteRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            NorbeVex.Model.BaseEntity entity = e.DataDeleteRequest.Entity;
            
            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            idal.DeleteExtendedEntityRow(entity.EntityIdentifier, operationalTenantId, entity.Identifier);
        }

        private void dal_OnCreated(object sender, DataCreateArgs e)
        {
            IExtendedSchemaDAL idal = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            NorbeVex.Model.BaseEntity entity = e.DataCreateRequest.Entity;
            
            string operationalTenantId = e.DataCreateRequest.OperationalTenantId;

            if (string.IsNullOrEmpty(operationalTenantId))
            {
                operationalTenantId = UserIdentity.TenantID;
            }

            // A created entity without an ExtendedRow needs no extended storage.
            if (entity == null || entity.ExtendedRow == null)
            {
                return;
            }

                ExtendedEntityRow row = entity.ExtendedRow;

                // ReferenceId links the row to the identifier DoCreateAsync returned; for example,
                // a returned "42" saves the row with ReferenceId "42". The save call still passes
                // entity.Identifier as its last argument.
                row.ReferenceId = e.CreatedIdentifier;
                idal.SaveExtendedEntityRow(entity.EntityIdentifier, operationalTenantId, row, entity.Identifier);
        }
    }
}
