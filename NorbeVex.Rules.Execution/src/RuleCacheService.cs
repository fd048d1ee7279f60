/*
 * Caches rule sets as XML strings under keys built from their identifiers. It also keeps a list of
 * every key it added, under the 'RuleCacheKey' entry, so Clear can remove them. Add stores the XML
 * and then records the key. Get rebuilds a Ruleset from the cached XML. Remove drops the entry and
 * then its key. Changes to the key list inside Add and Remove share one lock.
 */
using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System.Collections.Generic;


namespace NorbeVex.Rules.Execution
{
    public static class RuleCacheService
    {
        private static readonly object keysLock = new object();

        public static void Add(Ruleset rs)
        {
            // A rule set without an identifier cannot be keyed, so nothing is cached.
            if (rs == null || rs.Identifier == null)
            {
                return;
            }

            var key = GetKey(rs.Identifier);
            CelloCacheManager.AddToCacheWithAutoRefresh(key, rs.ToXML());

            // This read, change and write of the shared key list is locked, so concurrent Add
            // or Remove calls keep every key.
            lock (keysLock)
            {
                var keys = CelloCacheManager.GetData("RuleCacheKey") as List<string>;
                if (keys == null)
                {
                    keys = new List<string>();
                }

                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }

                CelloCacheManager.AddToCacheWithAutoRefresh("RuleCacheKey", keys);
            }
        }

        public static Ruleset Get(RulesetIdentifier identifier)
        {
            if (identifier == null)
            {
                return null;
            }

            var xml = CelloCacheManager.GetData(GetKey(identifier)) as string;
            // Null is returned for a null identifier, or when no non-empty XML is cached under its
            // key.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            return Ruleset.FromXML(xml);
        }

        public static void Remove(RulesetIdentifier identifier)
        {
            if (identifier == null)
            {
                return;
            }

            var key = GetKey(identifier);

            CelloCacheManager.RemoveFromCache(key);

            lock (keysLock)
            {
                var keys = CelloCacheManager.GetData("RuleCacheKey") as List<string>;
                if (keys != null && keys.Contains(key))
                {
                    keys.Remove(key);
                    CelloCacheManager.AddToCacheWithAutoRefresh("RuleCacheKey", keys);
                }
            }
        }

        public static void Clear()
        {
            // Clear walks the recorded key list, so entries not listed there are left in the
            // cache.
            var keys = CelloCacheManager.GetData("RuleCacheKey") as List<string>;

            if (keys != null)
            {
                foreach (var key in keys)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache("RuleCacheKey");
            }
        }

        #region Private Methods

        /// <summary>
        /// Code and group are each prefixed with their length, so distinct pairs give distinct
        /// keys; the key is uppercased, so keys ignore case.
        /// </summary>
        private static string GetKey(RulesetIdentifier rsIdentifier)
        {
            // A null Code or GroupCode becomes an empty string with length 0. For Code 'ab',
            // GroupCode 'g' and a TenantId whose string form is 't1', the key is
            // 'RULECACHEKEY2:AB1:GT1'.
            var code = "" + rsIdentifier.Code;
            var group = "" + rsIdentifier.GroupCode;
            return ("RuleCacheKey" +
                    code.Length + ":" + code +
                    group.Length + ":" + group +
                    rsIdentifier.TenantId)
                    .ToUpperInvariant();

        } 
        #endregion
    }
}
