/*
 * Provides log search and exception-subscription management behind the logger service contract.
 * SearchLog can first turn a user-name search into user ids, queries the log DAL, then fills in
 * tenant and user names from the tenant and user services. Subscriptions are read and written
 * through the DAL. The category lookup builds a category-to-subscriptions index in the shared
 * cache on first use, and save and delete clear that index so it is rebuilt on the next lookup.
 * Database exceptions are logged and rethrown as LoggerException, while any other exception
 * propagates unchanged.
 */
using System;
using System.Data.Common;
using System.Linq;
using NorbeVex.DAL.Logger;
using System.ServiceModel.Activation;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.Logger;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.Logger;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.UserManagement;


namespace NorbeVex.Services.Logger
{
    /// <summary>
    /// Allowed lets the service run whether or not the WCF host turns on ASP.NET compatibility
    /// mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class LoggerService : NorbeVex.ServiceContracts.Logger.ILoggerService
    {
        /// <summary>
        /// This cache entry holds the dictionary built by the category lookup, keyed by category
        /// name; SaveExceptionSubscription and DeleteExceptionSubscription remove it to force a
        /// rebuild.
        /// </summary>
        private const string ExceptionSubscriptionCacheKey = "ExceptionSubscriptionCacheKey";

        /// <summary>
        /// Runs one DAL search and then decorates the returned entries in place; the caller's
        /// search condition object is also modified when searching by user name.
        /// </summary>
        public CelloLogEntrySearchResult SearchLog(CelloLogEntrySearchCondition searchCondition)
        {
            // A null condition is rejected before any service or DAL is resolved.
            Guard.Null("searchCondition", searchCondition);

            try
            {
                ILoggerDAL loggerDAL = DALImplementationFactory.Resolve<ILoggerDAL>();

                //search for users and update the userId
                if (searchCondition.SearchType == "User Name" && !string.IsNullOrEmpty(searchCondition.SearchValue))
                {
                    // The user search is limited to the calling user's tenant, so a name from
                    // another tenant yields no ids here.
                    UserDetailsSearchCondition uSearchCondition = new UserDetailsSearchCondition { TenantId = UserIdentity.TenantID, SearchValue = searchCondition.SearchValue };
                    Dictionary<string, UserDetails> uDictionary = ServiceLocator.Resolve<IUserDetailsService>().SearchUserDetails(new SearchParameters { searchCondition = uSearchCondition });
                    if (uDictionary != null && uDictionary.Count > 0)
                    {
                        // The dictionary keys are user ids, which replace the name as the DAL
                        // filter.
                        searchCondition.userIds = (from c in uDictionary select c.Key).ToArray();
                    }
                    else
                    {
                        return new CelloLogEntrySearchResult { Items = new List<CelloLogEntry>() };
                    }
                    // The raw text is cleared so the DAL filters by the resolved user ids only; if
                    // no user matched, an empty result is returned without searching.
                    searchCondition.SearchValue = null;
                }

                CelloLogEntrySearchResult result = loggerDAL.SearchLog(searchCondition);

                // Name lookups run only when the page actually holds entries, which avoids two
                // service calls for empty results.
                if (result != null && result.TotalCount > 0 && result.Items != null && result.Items.Count > 0)
                {
                    // Only active tenants are loaded, so entries from tenants outside that set
                    // keep whatever TenantName the DAL gave them.
                    Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> tenants = ServiceLocator.Resolve<NorbeVex.ServiceContracts.TenantManagement.ITenantService>().GetAllActiveTenantDetails();
                    if (tenants != null && tenants.Count > 0)
                    {
                        foreach (CelloLogEntry entry in result.Items)
                        {
                            if (entry.TenantId != null && tenants.ContainsKey(entry.TenantId))
                            {
                                entry.TenantName = tenants[entry.TenantId].TenantName;
                            }
                        }
                    }
                    // All user ids on the page go to one batch call; entries whose id is not in
                    // the reply keep their existing UserName.
                    Dictionary<string, string> users = ServiceLocator.Resolve<IUserDetailsService>().GetUserNameForAudit((from c in result.Items where !string.IsNullOrEmpty(c.UserId) select c.UserId).ToArray());
                    if (users != null && users.Count > 0)
                    {
                        foreach (CelloLogEntry entry in result.Items)
                        {
                            if (!string.IsNullOrEmpty(entry.UserId) && users.ContainsKey(entry.UserId))
                            {
                                entry.UserName = users[entry.UserId];
                            }
                        }
                    }
                }

                return result;
            }
            catch (DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while searching logs", ex);
            }
            //Un Managed Exceptions are thrown directly
        }


        /// <summary>
        /// Reads one subscription by id straight from the DAL; the category cache is neither used
        /// nor filled, and inactive subscriptions are returned too.
        /// </summary>
        public NorbeVex.Model.Logger.ExceptionSubscription GetExceptionSubscription(Guid id)
        {
            try
            {
                ILoggerDAL loggerDAL = DALImplementationFactory.Resolve<ILoggerDAL>();

                return loggerDAL.GetExceptionSubscription(id);
            }
            catch (DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while fetching exception subscription", ex);
            }
            //Un Managed Exceptions are thrown directly
        }


        /// <summary>
        /// Validates the required fields, stamps audit data, saves through the DAL, and returns the
        /// id the DAL reports, which for a new entity is its new id.
        /// </summary>
        public Guid SaveExceptionSubscription(NorbeVex.Model.Logger.ExceptionSubscription entity)
        {
            Guard.Null("entity", entity);
            Guard.NullOrEmpty("entity.Name", entity.Name, true);
            Guard.NullOrEmpty("entity.To", entity.To, true);
            Guard.NullOrEmpty("entity.Categories", entity.Categories, true);
            Guard.NullGuid("entity.NotificationId", entity.NotificationId, true);

            // Guid.Empty marks a new subscription: it gets creator fields and Status true, so it
            // appears in category lookups, which skip inactive ones. An update keeps whatever
            // Status the caller sent.
            if (entity.Id == Guid.Empty)
            {
                // The Guid constructor throws if UserIdentity.UserId is not in GUID format, and
                // this happens outside the try, so that error is not wrapped in LoggerException.
                entity.CreatedBy = new Guid(UserIdentity.UserId);
                entity.CreatedOn = DateTime.Now;
                entity.Status = true;
            }
            else
            {
                entity.UpdatedBy = new Guid(UserIdentity.UserId);
                entity.UpdatedOn = DateTime.Now;
            }
            try
            {
                ILoggerDAL loggerDAL = DALImplementationFactory.Resolve<ILoggerDAL>();
                // The id is written back onto the entity so the final return reports it, including
                // for an insert.
                entity.Id = loggerDAL.SaveExceptionSubscription(entity);
                // The cache is cleared only after a successful save; if the DAL throws, the old
                // index stays cached.
                CelloCacheManager.RemoveFromCache(ExceptionSubscriptionCacheKey);
            }
            catch (DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while added exception subscription", ex);
            }
            //Un Managed Exceptions are thrown directly
            return entity.Id;
        }


        public void DeleteExceptionSubscription(Guid id)
        {
            try
            {
                ILoggerDAL loggerDAL = DALImplementationFactory.Resolve<ILoggerDAL>();

                // Like save, delete drops the cached category index so the next category lookup
                // rebuilds it from the database.
                loggerDAL.DeleteExceptionSubscription(id);
                CelloCacheManager.RemoveFromCache(ExceptionSubscriptionCacheKey);
            }
            catch (DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while deleting exception subscription", ex);
            }
            //Un Managed Exceptions are thrown directly
        }


        /// <summary>
        /// Returns clones of the active subscriptions filed under the exact category, building the
        /// shared index from the DAL on a cache miss.
        /// </summary>
        public List<NorbeVex.Model.Logger.ExceptionSubscription> GetExceptionSubscription(string category, string level)
        {
            Guard.NullOrEmpty("category", category, false);
            try
            {
                Dictionary<string, List<NorbeVex.Model.Logger.ExceptionSubscription>> subscriptions = CelloCacheManager.GetData(ExceptionSubscriptionCacheKey) as Dictionary<string, List<NorbeVex.Model.Logger.ExceptionSubscription>>;
                // A missing cache entry triggers a rebuild from every subscription the DAL
                // returns, active or not.
                if (subscriptions == null)
                {
                    List<NorbeVex.Model.Logger.ExceptionSubscription> subscriptionsFromDAL = DALImplementationFactory.Resolve<ILoggerDAL>().GetExceptionSubscriptions();
                    // When the DAL returns no subscriptions, nothing is cached, so every later
                    // call queries the database again and ends by returning null.
                    if (subscriptionsFromDAL != null && subscriptionsFromDAL.Count > 0)
                    {
                        subscriptions = new Dictionary<string, List<NorbeVex.Model.Logger.ExceptionSubscription>>();
                        foreach (NorbeVex.Model.Logger.ExceptionSubscription subscription in subscriptionsFromDAL)
                        {
                            // Categories are split on commas with no trimming, so keys must match
                            // exactly; Distinct stops a repeated name from listing one
                            // subscription twice, e.g. "Data,UI,Data" files it once under "Data"
                            // and once under "UI".
                            foreach (string subscriptionCategory in subscription.Categories.Split(',').Distinct())
                            {
                                if (!subscriptions.ContainsKey(subscriptionCategory))
                                {
                                    subscriptions.Add(subscriptionCategory, new List<NorbeVex.Model.Logger.ExceptionSubscription>());
                                }
                                subscriptions[subscriptionCategory].Add(subscription);
                            }
                        }
                        // The index holds inactive subscriptions as well; the Status filter is
                        // applied on each read.
                        CelloCacheManager.AddToCache(ExceptionSubscriptionCacheKey, subscriptions);
                    }
                }
                // An unknown category, or an empty index, falls through to return null, while a
                // known category holding only inactive subscriptions returns an empty list.
                if (subscriptions != null && subscriptions.ContainsKey(category))
                {
                    List<NorbeVex.Model.Logger.ExceptionSubscription> resultSubscription = new List<NorbeVex.Model.Logger.ExceptionSubscription>();

                    foreach (NorbeVex.Model.Logger.ExceptionSubscription subscription in subscriptions[category])
                    {
                        if (subscription.Status == true)
                        {
                            // Each match is cloned so callers cannot change the objects held in
                            // the shared cache.
                            resultSubscription.Add(BinaryCloneUtility.Clone<NorbeVex.Model.Logger.ExceptionSubscription>(subscription));
                        }
                    }
                    return resultSubscription;
                }
            }
            catch (DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while searching exception subscriptions", ex);
            }
            //Un Managed Exceptions are thrown directly
            return null;
        }

        /// <summary>
        /// Reads every subscription from the DAL on each call, inactive ones included, without
        /// touching the category cache.
        /// </summary>
        public List<NorbeVex.Model.Logger.ExceptionSubscription> GetAllExceptionSubscriptions()
        {
            try
            {
                return DALImplementationFactory.Resolve<ILoggerDAL>().GetExceptionSubscriptions();
            }
            catch(DbException ex)
            {
                //Log exception 
                NorbeVex.Library.ExceptionService.HandleException(ex, null);
                //Rethrow as service exception
                throw new LoggerException("Error occured while searching exception subscriptions", ex);
            }
            //Un Managed Exceptions are thrown directly
        }
    }
}
