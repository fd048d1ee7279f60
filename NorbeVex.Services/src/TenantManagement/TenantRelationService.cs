/*
 * Manages parent/child relations between tenants, exposed as a service. Reads of relation types,
 * relations, mappings, children and parents check TenantRelationCacheService first. On a miss they
 * load from an ITenantRelationDAL resolved through DALImplementationFactory and store the result
 * back in the cache. Writes (add, update, delete, disassociate) go straight to the DAL and then
 * call ClearAllRelationCache, so the next read of any kind reloads from the database. Adding a
 * relation and disassociating by mapping id each run two DAL calls inside one ReadCommitted
 * TransactionScope. Each public method turns a DbException into a TenantRelationException that
 * keeps the original as its inner exception; any other exception reaches the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;
using System.Transactions;

using NorbeVex.DAL;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// The attribute lets the service be hosted with or without ASP.NET compatibility mode. The
    /// class has no fields, so every call resolves a fresh DAL from the factory and all shared
    /// state lives in the static cache service.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantRelationService : ITenantRelationService
    {
        /// <summary>
        /// Returns every tenant relation type, read through the cache. Unlike the other readers, it
        /// never returns null: a missing list from the DAL becomes an empty list.
        /// </summary>
        public List<TenantRelationType> GetAllTenantRelationTypes()
        {
            try
            {
                List<TenantRelationType> lstTenantRelationTypes = TenantRelationCacheService.GetRelationTypesFromCache();

                // A null from the cache is treated as a miss; an empty list that was cached
                // earlier counts as a hit and skips the database.
                if (lstTenantRelationTypes == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    lstTenantRelationTypes = tenantRelationDAL.GetAllTenantRelationTypes();

                    // Stores whatever the DAL returned, including null. A null stored here still
                    // reads back as a miss on the next call, so that call queries the database
                    // again.
                    TenantRelationCacheService.AddRelationTypesToCache(lstTenantRelationTypes);
                }

                // The null substitution happens only on the value returned, not on what was stored
                // in the cache above.
                return lstTenantRelationTypes == null ? new List<TenantRelationType>() : lstTenantRelationTypes;

            }
            catch (DbException dbE)
            {
                // Only DbException is caught here; guard failures and other exceptions pass
                // through as thrown.
                throw new TenantRelationException("Exception while fetching tenant relation types", dbE);
            }
        }

        /// <summary>
        /// Returns the relations for one parent tenant code, cached under that code. Unlike
        /// GetAllTenantRelationTypes, this returns the DAL's value unchanged, so null is possible
        /// on a miss.
        /// </summary>
        public List<TenantRelation> GetRelatedTenants(string parentTenantCode)
        {
            // The guard runs before the try block, so whatever it throws is never wrapped in
            // TenantRelationException.
            Guard.NullOrEmpty("parentTenantCode", parentTenantCode);

            try
            {
                List<TenantRelation> lstRelations = TenantRelationCacheService.GetRelatedTenantsFromCache(parentTenantCode);

                if (lstRelations == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    lstRelations = tenantRelationDAL.GetRelatedTenants(parentTenantCode);

                    TenantRelationCacheService.AddTenantRelationsToCache(parentTenantCode, lstRelations);
                }
                return lstRelations;

            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching related tenants", dbE);
            }
        }

        /// <summary>
        /// Loads one relation mapping by id, cached per id. The result is returned as the DAL gives
        /// it, so it may be null when nothing matches.
        /// </summary>
        public TenantRelationMapping GetTenantMappingDetails(string relationMappingId)
        {
            Guard.NullOrEmpty("relationMappingID", relationMappingId);

            try
            {
                TenantRelationMapping mapping = TenantRelationCacheService.GetTenantMappingFromCache(relationMappingId);
                
                if (mapping == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    // The mapping id is passed both to the request constructor and as its
                    // Identifier property.
                    DataFetchRequest relationDataRequest = new DataFetchRequest(relationMappingId) { Identifier = relationMappingId };
                    mapping = tenantRelationDAL.Fetch(relationDataRequest);

                    TenantRelationCacheService.AddTenantMappingToCache(relationMappingId, mapping);
                }

                return mapping;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching tenant relation mapping details", dbE);
            }
        }

        /// <summary>
        /// Creates a relation from the parent to the child with the given type, then asks the DAL
        /// to expand it, all in one transaction. Afterwards it clears the whole relation cache.
        /// </summary>
        public void AddTenantRelation(string parentTenantCode, string childTenantCode, string tenantRelationTypeId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantCode);
            Guard.NullOrEmpty("childTenantId", childTenantCode);
            Guard.NullOrEmpty("tenantRelationTypeId", tenantRelationTypeId);

            // string.Equals is ordinal and case-sensitive. For example, "T1" and "T1" are
            // rejected, while "T1" and "t1" pass this check.
            if (parentTenantCode.Equals(childTenantCode))
            {
                throw new ArgumentException("Parent and child tenant are same! Cannot add such relation!");
            }

            try
            {
                // The duplicate check runs before the transaction opens and is not part of it.
                // DuplicateTenantRelationException is not a DbException, so the catch below lets
                // it through unwrapped.
                if (CheckForDuplicateRelations(parentTenantCode, childTenantCode))
                {
                    throw new DuplicateTenantRelationException("Duplicate relation found!");
                }

                // Required joins an ambient transaction if the caller already has one; otherwise
                // it starts a new one at ReadCommitted.
                TransactionOptions tranOptions = new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope tranScope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    DataCreateRequest relationDataRequest = new DataCreateRequest(new TenantRelationMapping { ParentTenantID = parentTenantCode, ChildTenantID = childTenantCode, TenantRelationTypeID = tenantRelationTypeId });
                    // Create must come before ExpandTenantRelation because the expansion needs the
                    // id of the newly created mapping, together with the child code.
                    string mappingId = tenantRelationDAL.Create(relationDataRequest);
                    tenantRelationDAL.ExpandTenantRelation(mappingId, childTenantCode);
                    // If either DAL call throws, Complete is never reached and disposing the scope
                    // rolls back the work done by connections enlisted in it.
                    tranScope.Complete();
                }

                // The cache is cleared only after the scope commits. If a call throws, the cache
                // is left as it was.
                TenantRelationCacheService.ClearAllRelationCache();
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while adding tenant relation", dbE);
            }
        }

        /// <summary>
        /// Replaces the parent, child and type of an existing mapping in one DAL call, then clears
        /// the cache. Unlike AddTenantRelation, it opens no transaction and runs no duplicate or
        /// self-relation check.
        /// </summary>
        public void UpdateTenantRelation(string mappingId, string parentTenantCode, string childTenantCode, string tenantRelationTypeId)
        {
            Guard.NullOrEmpty("mappingId", mappingId);
            Guard.NullOrEmpty("parentTenantCode", parentTenantCode);
            Guard.NullOrEmpty("childTenantCode", childTenantCode);
            Guard.NullOrEmpty("tenantRelationTypeID", tenantRelationTypeId);

            try
            {
                ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                DataUpdateRequest relationDataRequest = new DataUpdateRequest(mappingId, new TenantRelationMapping() { ParentTenantID = parentTenantCode, ChildTenantID = childTenantCode, TenantRelationTypeID = tenantRelationTypeId });
                tenantRelationDAL.Update(relationDataRequest);
                TenantRelationCacheService.ClearAllRelationCache();

            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while updating tenant relation", dbE);
            }
        }

        /// <summary>
        /// Deletes one relation by id through the DAL's generic Delete, then clears the cache. The
        /// id is set as both ID and Identifier on the entity carried by the request. Only Delete is
        /// called; DisassociateTenantRelationShip(mappingId) also calls
        /// DeleteTenantRelationExpanded first.
        /// </summary>
        public void DeleteTenantRelation(string relationId)
        {
            Guard.NullOrEmpty("relationId", relationId);

            try
            {
                ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                TenantRelation obj = new TenantRelation() { ID = relationId, Identifier = relationId };

                DataDeleteRequest relationDataRequest = new DataDeleteRequest(relationId, obj);
                tenantRelationDAL.Delete(relationDataRequest);
                TenantRelationCacheService.ClearAllRelationCache();

            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while deleting tenant relation", dbE);
            }
        }

        /// <summary>
        /// Returns the active direct children of a parent, keyed by tenant id as a string. Each
        /// child's ExtendedRow is filled from the extended-schema DAL before the dictionary is
        /// cached.
        /// </summary>
        public Dictionary<string, TenantDetails> GetAllActiveImmediateChildTenants(string parentTenantId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetImmediateChildTenantsFromCache(parentTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    lstTenantDetails = tenantRelationDAL.GetAllActiveImmediateChildTenants(parentTenantId);

                    // Enrichment is skipped for a null or empty result. That result is still
                    // cached and returned as is.
                    if (lstTenantDetails != null && lstTenantDetails.Count > 0)
                    {
                        var eavDal = DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL)) as IExtendedSchemaDAL;

                        // The entity identifier comes from a throwaway TenantDetails instance. The
                        // parent id and the child keys select which extended rows to load.
                        var dictControlValues = eavDal.GetExtendedEntityRows((new TenantDetails()).EntityIdentifier, parentTenantId, lstTenantDetails.Keys.ToArray());

                        if (dictControlValues != null && dictControlValues.Count > 0)
                        {
                            // Only keys present in both dictionaries are copied. For example,
                            // children {A, B} and rows {A: r1, C: r3} give A.ExtendedRow = r1,
                            // leave B untouched and ignore C.
                            foreach (var entityRow in dictControlValues)
                            {
                                if (lstTenantDetails.ContainsKey(entityRow.Key))
                                    lstTenantDetails[entityRow.Key].ExtendedRow = entityRow.Value;
                            }
                        }
                    }

                    // Because the cache gets the enriched dictionary, later cache hits return
                    // ExtendedRow values without calling the extended-schema DAL again.
                    TenantRelationCacheService.AddImmediateChildTenantsToCache(parentTenantId, lstTenantDetails);
                }
                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching immediate child tenants", dbE);
            }
        }

        /// <summary>
        /// Same read-through and enrichment flow as GetAllActiveImmediateChildTenants. It uses a
        /// different DAL method and its own cache slot, and it is not limited to active tenants.
        /// </summary>
        public Dictionary<string, TenantDetails> GetAllImmediateChildTenants(string parentTenantId)
        {

            Guard.NullOrEmpty("parentTenantId", parentTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetAllImmediateChildTenantsFromCache(parentTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    lstTenantDetails = tenantRelationDAL.GetAllImmediateChildTenants(parentTenantId);

                    if (lstTenantDetails != null && lstTenantDetails.Count > 0)
                    {
                        var eavDal = DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL)) as IExtendedSchemaDAL;

                        var dictControlValues = eavDal.GetExtendedEntityRows((new TenantDetails()).EntityIdentifier, parentTenantId, lstTenantDetails.Keys.ToArray());

                        if (dictControlValues != null && dictControlValues.Count > 0)
                        {
                            foreach (var entityRow in dictControlValues)
                            {
                                if (lstTenantDetails.ContainsKey(entityRow.Key))
                                    lstTenantDetails[entityRow.Key].ExtendedRow = entityRow.Value;
                            }
                        }
                    }

                    TenantRelationCacheService.AddAllImmediateChildTenantsToCache(parentTenantId, lstTenantDetails);
                }

                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching all immediate child tenants", dbE);
            }
        }

        /// <summary>
        /// Returns all descendants of a parent through GetAllChildTenants, with ExtendedRow values
        /// filled from the same extended-schema lookup. The lookup is keyed by the top parent id
        /// for every descendant.
        /// </summary>
        public Dictionary<string, TenantDetails> GetAllChildTenants(string parentTenantId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetAllChildTenantsFromCache(parentTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    lstTenantDetails = tenantRelationDAL.GetAllChildTenants(parentTenantId);

                    if (lstTenantDetails != null && lstTenantDetails.Count > 0)
                    {
                        var eavDal = DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL)) as IExtendedSchemaDAL;

                        var dictControlValues = eavDal.GetExtendedEntityRows((new TenantDetails()).EntityIdentifier, parentTenantId, lstTenantDetails.Keys.ToArray());

                        if (dictControlValues != null && dictControlValues.Count > 0)
                        {
                            foreach (var entityRow in dictControlValues)
                            {
                                if (lstTenantDetails.ContainsKey(entityRow.Key))
                                    lstTenantDetails[entityRow.Key].ExtendedRow = entityRow.Value;
                            }
                        }
                    }

                    TenantRelationCacheService.AddAllChildTenantsToCache(parentTenantId, lstTenantDetails);
                }

                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching all child tenants", dbE);
            }
        }

        /// <summary>
        /// Maps each tenant id to its number of child tenants, padding with zeros. The result is
        /// not cached here; only the default id lookup goes through the cache.
        /// </summary>
        public Dictionary<Guid, int> GetAllChildTenantsCount(Guid[] tenantIds)
        {
            try
            {

                // With no ids given, it falls back to the direct children of the calling user's
                // tenant, taken from UserIdentity.TenantID.
                if (tenantIds == null || tenantIds.Length == 0)
                {
                    var lstTenantDetails = this.GetAllImmediateChildTenants(UserIdentity.TenantID);
                    // Guid.Parse throws FormatException for a key that is not a GUID. That
                    // exception is not a DbException, so it reaches the caller unwrapped.
                    tenantIds = lstTenantDetails != null ? lstTenantDetails.Keys.Select(x => Guid.Parse(x)).ToArray() : null;
                }


                // Returns null, not an empty dictionary, when there is still nothing to count.
                if (tenantIds == null || tenantIds.Length == 0)
                    return null;

                // The DAL is resolved here with the generic Resolve method instead of
                // GetDALImplementation with a cast.
                var dal = DALImplementationFactory.Resolve<ITenantRelationDAL>();
                var lstChildTenants = dal.GetAllChildTenantsCount(tenantIds);

                // A null from the DAL becomes an empty dictionary, so the padding loop below
                // always has a target.
                if (lstChildTenants == null)
                    lstChildTenants = new Dictionary<Guid, int>();

                //setting count = 0 for tenant ids without any childs
                foreach (var id in tenantIds)
                    if (!lstChildTenants.ContainsKey(id))
                        lstChildTenants.Add(id, 0);

                // Example: input {g1, g2} with a DAL result of {g1: 3} returns {g1: 3, g2: 0}. Ids
                // the DAL returns beyond the input are kept.
                return lstChildTenants;

            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching all child tenants count", dbE);
            }
        }

        /// <summary>
        /// Returns the child hierarchy of a parent, cached per parent. Unlike the other child
        /// readers, it does not fill ExtendedRow.
        /// </summary>
        public Dictionary<string, TenantDetails> GetChildTenantHierarchy(string parentTenantId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetChildTenantHierarchyFromCache(parentTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    lstTenantDetails = tenantRelationDAL.GetChildTenantHierarchy(parentTenantId);
                    TenantRelationCacheService.AddChildTenantHierarchyToCache(parentTenantId, lstTenantDetails);
                }
                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching child tenants with hierarchy", dbE);
            }
        }

        /// <summary>
        /// Returns the skip-level children of a parent, read through its own cache slot, with no
        /// ExtendedRow filling.
        /// </summary>
        public Dictionary<string, TenantDetails> GetAllSkipLevelChildTenants(string parentTenantId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetAllSkipLevelChildTenantsFromCache(parentTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    lstTenantDetails = tenantRelationDAL.GetAllSkipLevelChildTenants(parentTenantId);
                   
                    TenantRelationCacheService.AddAllSkipLevelChildTenantsToCache(parentTenantId, lstTenantDetails);
                }

                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching all skip level child tenants", dbE);
            }

        }

        /// <summary>
        /// Returns the parent of a child tenant, cached per child id. A null from the DAL is cached
        /// and returned, and the next call reads the database again.
        /// </summary>
        public TenantDetails GetParentTenant(string childTenantId)
        {
            Guard.NullOrEmpty("childTenantId", childTenantId);

            try
            {
                TenantDetails tenantDetails = TenantRelationCacheService.GetParentTenantFromCache(childTenantId);

                if (tenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    tenantDetails = tenantRelationDAL.GetParentTenant(childTenantId);

                    TenantRelationCacheService.AddParentTenantToCache(childTenantId, tenantDetails);
                }
                return tenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching parent tenants", dbE);
            }
        }

        /// <summary>
        /// Returns the parent from GetParentTenantInHierarchy for a child tenant, cached separately
        /// from GetParentTenant.
        /// </summary>
        public TenantDetails GetParentTenantInHierarchy(string childTenantId)
        {
            Guard.NullOrEmpty("childTenantId", childTenantId);

            try
            {
                TenantDetails tenantDetails = TenantRelationCacheService.GetParentTenantHierarchyFromCache(childTenantId);
                
                if (tenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    tenantDetails = tenantRelationDAL.GetParentTenantInHierarchy(childTenantId);

                    TenantRelationCacheService.AddParentTenantHierarchyToCache(childTenantId, tenantDetails);
                }
                return tenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching parent tenants with hierarchy", dbE);
            }
        }

        /// <summary>
        /// Returns all parents of a child tenant as a dictionary, cached per child id.
        /// </summary>
        public Dictionary<string, TenantDetails> GetAllParentTenants(string childTenantId)
        {
            Guard.NullOrEmpty("childTenantId", childTenantId);

            try
            {
                Dictionary<string, TenantDetails> lstTenantDetails = TenantRelationCacheService.GetAllParentTenantFromCache(childTenantId);

                if (lstTenantDetails == null)
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                    lstTenantDetails = tenantRelationDAL.GetAllParentTenants(childTenantId);

                    TenantRelationCacheService.AddAllParentTenantToCache(childTenantId, lstTenantDetails);
                }
                return lstTenantDetails;
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while fetching all parent tenants", dbE);
            }
        }

        /// <summary>
        /// Removes the relation between a given parent and child by finding its mapping id and
        /// calling the mapping-id overload.
        /// </summary>
        public void DisassociateTenantRelationShip(string parentTenantId, string childTenantId)
        {
            Guard.NullOrEmpty("parentTenantId", parentTenantId);
            Guard.NullOrEmpty("childTenantId", childTenantId);

            try
            {
                ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;
                // GetTenantRelation must return an object, since its ID is read directly. A null
                // or empty ID means nothing is deleted and the cache is not cleared.
                string relationId = tenantRelationDAL.GetTenantRelation(parentTenantId, childTenantId).ID;

                if (!string.IsNullOrEmpty(relationId))
                {
                    // The overload opens its own transaction and clears the cache itself. This
                    // method opens no transaction around the lookup.
                    DisassociateTenantRelationShip(relationId);
                    TenantRelationCacheService.ClearAllRelationCache();
                }
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while disassociating tenant relation", dbE);
            }
        }

        /// <summary>
        /// Deletes a relation's expanded rows and then the relation itself in one ReadCommitted
        /// transaction, then clears the cache. The mapping id is not guarded here.
        /// </summary>
        public void DisassociateTenantRelationShip(string mappingId)
        {
            try
            {
                TransactionOptions tranOptions = new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted };
                using (TransactionScope tranScope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

                    TenantRelation obj = new TenantRelation() { Identifier = mappingId };
                    DataDeleteRequest relationDataRequest = new DataDeleteRequest(mappingId,obj);

                    // The expanded rows for the mapping are removed before the mapping row. Both
                    // deletes share the scope, so they commit together or are rolled back together
                    // when Complete is not reached.
                    tenantRelationDAL.DeleteTenantRelationExpanded(mappingId);
                    tenantRelationDAL.Delete(relationDataRequest);

                    tranScope.Complete();
                }
                // Runs only after a successful commit; an exception from either delete leaves the
                // cache untouched.
                TenantRelationCacheService.ClearAllRelationCache();
            }
            catch (DbException dbE)
            {
                throw new TenantRelationException("Exception while disassociating tenant relations", dbE);
            }
        }

        /// <summary>
        /// Returns true when any stored relation already has this parent and child, whatever its
        /// relation type. Only the parent-to-child direction is searched, so an existing
        /// child-to-parent relation is not counted.
        /// </summary>
        private static bool CheckForDuplicateRelations(string parentTenantCode, string childTenantCode)
        {
            // Both data scopes are passed as null, with casts to pick the constructor overload, so
            // the search is filtered only by the two tenant codes.
            DataSearchRequest relationDataRequest = new DataSearchRequest(new TenantRelationSearchCondition() 
            { ParentTenantID = parentTenantCode, ChildTenantID = childTenantCode }, (DataScope)null, (EntityBasedDataScope)null);
            ITenantRelationDAL tenantRelationDAL = DALImplementationFactory.GetDALImplementation(typeof(ITenantRelationDAL)) as ITenantRelationDAL;

            Dictionary<string, TenantRelationMapping> dctTenantRelations = tenantRelationDAL.Search(relationDataRequest);

            // A null search result is treated the same as no match.
            return (dctTenantRelations != null && dctTenantRelations.Count > 0);
        }
    }
}
