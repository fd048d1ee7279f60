using System;
using System.Collections.Generic;

using NorbeVex.Model.UserManagement;
using NorbeVex.Model;
using NorbeVex.Library;

namespace NorbeVex.Services.UserManagement
{
    /// <summary>
    /// MembershipCacheService Provides caching services for membership system
    /// </summary>
    internal static class MembershipCacheService
    {
        #region Internal Methods

        /// <summary>
        /// Gets the membership details from cache
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="tenantId">The tenantId.</param>
        /// <returns>
        /// Membershipdetails
        /// </returns>
        internal static MembershipDetails GetMembershipDetails(string userName, string tenantId)
        {
            // The key is the user name and tenant joined with no separator and upper-cased, so
            // lookups ignore case, and it has to match the form AddMembershipDetails writes. For
            // example "ann" and "t1" give "ANNT1".
            string cacheKey = (userName + tenantId).ToUpperInvariant();
            // This first lookup only yields the membership id key; the record itself is stored
            // under that id.
            string membershipCacheKey = NorbeVex.Library.CelloCacheManager.GetData(cacheKey) as string;
            if (!string.IsNullOrEmpty(membershipCacheKey))
            {
                // The id mapping can outlive the record it points to, so a missing record is
                // treated as a miss and null is returned.
                MembershipDetails membershipDetails = NorbeVex.Library.CelloCacheManager.GetData(membershipCacheKey) as MembershipDetails;
                if (membershipDetails != null)
                    return Clone(membershipDetails);
            }
            
            return null;
        }

        /// <summary>
        /// Adds the membership details.
        /// </summary>
        /// <param name="membershipDetails">The membership details.</param>
        internal static void AddMembershipDetails(MembershipDetails membershipDetails)
        {
            if (membershipDetails == null)
                return;

            // A copy is stored so that later changes to the caller's object never reach the cached
            // record.
            MembershipDetails membershipDetailsTemp = Clone(membershipDetails);
            
            string membershipCacheKey = membershipDetailsTemp.MembershipId.ToUpperInvariant();
            string cacheKeyByUserName = (membershipDetailsTemp.UserName + membershipDetailsTemp.TenantCode).ToUpperInvariant();

            // Add by ID.
            NorbeVex.Library.CelloCacheManager.AddToCache(membershipCacheKey, membershipDetailsTemp);

            // Add by username and tenant ID mapping so MembershipId can be retrieved.
            NorbeVex.Library.CelloCacheManager.AddToCache(cacheKeyByUserName, membershipCacheKey);

            // Store cache entry by Tenant ID in order to remove it later easier.
            string TenantCacheKey = ("MembershipCache" + membershipDetailsTemp.TenantCode).ToUpperInvariant();

            // The tenant list is read, changed and written back as one whole value; two adds for
            // the same tenant at once could each write a list without the other's key.
            List<string> tenantUserList = NorbeVex.Library.CelloCacheManager.GetData(TenantCacheKey) as List<string>;

            if (tenantUserList == null)
                tenantUserList = new List<string>();

            // Add cache keys that are added. If the key already exists, then no need to add, thats why check is done.
            string cacheKey = membershipCacheKey + "~" + cacheKeyByUserName;

            // Adding the same membership again would otherwise repeat the pair in the tenant list.
            if (!tenantUserList.Contains(cacheKey))
                tenantUserList.Add(cacheKey);

            // The list is written back even when it was found in the cache, so a newly made list
            // is stored too.
            NorbeVex.Library.CelloCacheManager.AddToCache(TenantCacheKey, tenantUserList);
        }

        /// <summary>
        /// Removes by membership id.
        /// </summary>
        /// <param name="membershipId">The membership id.</param>
        internal static void RemoveMembershipById(string membershipId)
        {
            // Without an id there is no key to look up, so nothing is removed.
            if (string.IsNullOrEmpty(membershipId))
                return;

            string membershipCacheKey = membershipId.ToUpperInvariant();

            // Get details from cache and remove its username from username cache.
            MembershipDetails data = NorbeVex.Library.CelloCacheManager.GetData(membershipCacheKey) as MembershipDetails;

            // When the record is no longer cached, its user-name mapping cannot be found from here
            // and stays in place until the tenant is evicted.
            if (data != null)
            {
                string cacheKeyByUserName = (data.UserName + data.TenantCode).ToUpperInvariant();
                // The user-name key is built from the cached record before the id entry is
                // removed, because once that entry is gone the user name and tenant can no longer
                // be read.
                NorbeVex.Library.CelloCacheManager.RemoveFromCache(membershipCacheKey);
                NorbeVex.Library.CelloCacheManager.RemoveFromCache(cacheKeyByUserName);
            }
        }

        /// <summary>
        /// Removes the membership by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenantId.</param>
        internal static void RemoveMembershipByTenantId(string tenantId)
        {
            // Construct Tenant Cache key to fetch all usernames corresponding to the tenant.
            string TenantCacheKey = ("MembershipCache" + tenantId).ToUpperInvariant();

            List<string> tenantUserList = NorbeVex.Library.CelloCacheManager.GetData(TenantCacheKey) as List<string>;

            if (tenantUserList != null)
            {
                string[] cacheKeys = null;

                foreach (string entry in tenantUserList)
                {
                    // Each entry was written by AddMembershipDetails as id key, "~", then
                    // user-name-plus-tenant key, so the split gives the id key first and the
                    // user-name key second.
                    cacheKeys = entry.Split(new char[] { '~' });

                    NorbeVex.Library.CelloCacheManager.RemoveFromCache(cacheKeys[0]);

                    NorbeVex.Library.CelloCacheManager.RemoveFromCache(cacheKeys[1]);
                }

                // The tenant index is dropped only after its listed keys are removed; dropping it
                // first would leave no way to find those keys again.
                NorbeVex.Library.CelloCacheManager.RemoveFromCache(TenantCacheKey);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clones the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        private static MembershipDetails Clone(MembershipDetails entity)
        {
            // The copy is field by field, so a property added to MembershipDetails must also be
            // added here or it will be lost on the way into and out of the cache.
            MembershipDetails cloneentity = new MembershipDetails();
            cloneentity.Comment = entity.Comment;
            cloneentity.CreationDate = entity.CreationDate;
            cloneentity.EmailId = entity.EmailId;
            cloneentity.FailedPasswordAnswerAttemptCount = entity.FailedPasswordAnswerAttemptCount;
            cloneentity.FailedPasswordAnswerAttemptWindowStart = entity.FailedPasswordAnswerAttemptWindowStart;
            cloneentity.FailedPasswordAttemptCount = entity.FailedPasswordAttemptCount;
            cloneentity.FailedPasswordAttemptWindowStart = entity.FailedPasswordAttemptWindowStart;
            cloneentity.Identifier = entity.Identifier;
            cloneentity.IsApproved = entity.IsApproved;
            cloneentity.IsFirstTimeUser = entity.IsFirstTimeUser;
            cloneentity.IsLockedOut = entity.IsLockedOut;
            cloneentity.IsTrackingOn = entity.IsTrackingOn;
            cloneentity.IsUserPasswordChangeForced = entity.IsUserPasswordChangeForced;
            cloneentity.LastActivityDate = entity.LastActivityDate;
            cloneentity.LastLockedOutDate = entity.LastLockedOutDate;
            cloneentity.LastLogonDate = entity.LastLogonDate;
            cloneentity.LastPasswordChangedDate = entity.LastPasswordChangedDate;
            cloneentity.MembershipId = entity.MembershipId;
            cloneentity.Password = entity.Password;
            cloneentity.PasswordAnswer = entity.PasswordAnswer;
            cloneentity.PasswordQuestion = entity.PasswordQuestion;
            cloneentity.Status = entity.Status;
            cloneentity.TenantCode = entity.TenantCode;
            cloneentity.UserName = entity.UserName;
            return cloneentity;
        }

        #endregion 
    }
}
