/*
 * Stores, reads and removes Project objects in CacheManager under a key built from the project id
 * and tenant id, passing values through BinaryCloneUtility.Clone on the way in and out.
 */
using System;
using NorbeVex.Library;
using ProjectManagement.Model;

namespace ProjectManagement.Services
{
    class ProjectCachingService
    {
        internal static Project GetProjectFromCache(Guid projectId,string tenantId)
        {
            Guard.NullGuid("projectId",projectId);
            Guard.NullOrEmpty("TenantId",tenantId);
            // The key is the Guid text followed by the tenant id, upper-cased, so "acme" and
            // "ACME" share one entry. All three methods must build it the same way.
            string cacheKey = (projectId.ToString() + tenantId).ToUpperInvariant();
            
            return BinaryCloneUtility.Clone(CacheManager.GetData(cacheKey) as Project);
        }

        internal static void AddProjectToCache(Guid projectId, string tenantId,Project project)
        {
            // A null project returns before the guards, so it never fails on bad ids.
            if (project == null) return;

            Guard.NullGuid("projectId", projectId);
            Guard.NullOrEmpty("TenantId", tenantId);

            string cacheKey = (projectId.ToString() + tenantId).ToUpperInvariant();

            CacheManager.AddToCache(cacheKey, BinaryCloneUtility.Clone(project));
        }

        internal static void RemoveProjectFromCache(Guid projectId,string tenantId)
        {
            Guard.NullGuid("projectId", projectId);
            Guard.NullOrEmpty("TenantId", tenantId);

            string cacheKey = (projectId.ToString() + tenantId).ToUpperInvariant();

            CacheManager.RemoveFromCache(cacheKey);
        }
    }
}
