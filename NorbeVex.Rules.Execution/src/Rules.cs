/*
 * Controls engine start-up and the per-tenant rule sandboxes. Initialise clears every cached
 * sandbox, the rule cache and the workflow executor cache, then logs how long that took.
 * ReInitialise runs it under a lock and sets IsInitialised around it. GetSandbox returns a
 * tenant's sandbox from the cache, creating and caching it on first use, and records each sandbox
 * key in a shared key list so ClearSandboxCache can remove them all later.
 */
using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Execution
{
    public static class Rules
    {
        public static void Initialise()
        {
            Initialise(String.Empty);
        }

        public static void Initialise(string configPath)
        {
            NorbeVex.Rules.Utils.Timer t = new NorbeVex.Rules.Utils.Timer();
            t.Start();
            RuleAudit.GlobalLog.InitialisationTrace("Starting Rule Engine...");

            ClearSandboxCache();

            RuleCacheService.Clear();
            WFRulesetExecutor.ClearCache();

            t.Stop();
            RuleAudit.GlobalLog.PerformanceTrace("Rules Initialisation completed in {0}", t.DurationString);
        }

        private const string TenantSandboxCacheKey = "TenantSandboxCacheArea";

        private static readonly object sandboxKeysLock = new object();

        /// <summary>
        /// Reads the key list that GetSandbox maintains, removes every sandbox it names, then
        /// removes the list itself, so the next GetSandbox call starts a new list.
        /// </summary>
        private static void ClearSandboxCache()
        {
            List<string> cacheKeys = CelloCacheManager.GetData(TenantSandboxCacheKey) as List<string>;
            if (cacheKeys != null && cacheKeys.Count > 0)
            {
                foreach (string cacheKey in cacheKeys)
                {
                    CelloCacheManager.RemoveFromCache(cacheKey);
                }
            }

            CelloCacheManager.RemoveFromCache(TenantSandboxCacheKey);
        }

        static object lockObj = new object();

        public static void ReInitialise()
        {
            lock (lockObj)
            {
                RuleAudit.GlobalLog.InitialisationTrace("Triggered Rules Reinitialisation");

                // IsInitialised is false while reinitialisation runs and is set true only here;
                // Initialise on its own never changes it.
                IsInitialised = false;
                Initialise(String.Empty);
                IsInitialised = true;
            }

        }

        public static bool IsInitialised { get; private set; }

        public static RuleSandbox GetSandbox(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentNullException("tenantId");
            }

            try
            {
                // Keys are upper-cased, so tenant ids that differ only in case share one sandbox;
                // tenant abc gives TENANTSANDBOXCACHEAREAABC.
                string cacheKey = (TenantSandboxCacheKey + tenantId).ToUpperInvariant();

                RuleSandbox sandBox = CelloCacheManager.GetData(cacheKey) as RuleSandbox;
                if (sandBox == null)
                {
                    sandBox = new RuleSandbox(tenantId);
                    sandBox.Initialise();

                    CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, sandBox);

                    RuleAudit.GlobalLog.Trace("Added Rule Sandbox For Tenant '{0}' to Cache", tenantId);

                    // Records the key so ClearSandboxCache can remove it later. The
                    // read-modify-write is locked so concurrent first requests keep every key.
                    lock (sandboxKeysLock)
                    {
                    List<string> cacheKeys = CelloCacheManager.GetData(TenantSandboxCacheKey) as List<string>;
                    if (cacheKeys == null)
                    {
                        cacheKeys = new List<string>();
                    }

                    // The Contains check keeps duplicate keys out, and the list is written back to
                    // the cache only when a key was added.
                    if (!cacheKeys.Contains(cacheKey))
                    {
                        cacheKeys.Add(cacheKey);

                        CelloCacheManager.AddToCache(TenantSandboxCacheKey, cacheKeys);
                    }
                    }
                }
                else
                {
                    // A cached sandbox has Initialise called on every request, not only when it is
                    // first created.
                    sandBox.Initialise();
                }

                return sandBox;
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including from Initialise, is logged and rethrown
                // wrapped in BusinessRuleException; the empty-tenant check is outside the try, so
                // that case throws ArgumentNullException directly.
                RuleAudit.GlobalLog.Exception(ex, "While getting Rule Sandbox for Tenant [{0}]", tenantId);
                throw new BusinessRuleException("While getting Rule Sandbox for Tenant - " + tenantId, ex);
            }
        }
    }
}
