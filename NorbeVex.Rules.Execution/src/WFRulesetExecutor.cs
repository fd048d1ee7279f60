using System;
using System.Collections.Generic;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel;
using RE = System.Workflow.Activities.Rules;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Converts each ruleset of a flow into a workflow RuleSet once per tenant (one with a decision
    /// table on every run), caches it and runs it against the context's working memory.
    /// </summary>
    public class WFRulesetExecutor : IRulesetExecutor
    {
        private const string WFRulesetCacheKey = "WFRulesetCacheArea";

        private static readonly object keysLock = new object();

        /// <summary>
        /// Runs items in flow order. A missing or empty ruleset only logs a warning and the loop
        /// continues, and the method always returns true even when a ruleset throws.
        /// </summary>
        public bool Execute(ExecutionContext context, IRuleFlow RuleFlow)
        {
            foreach (RuleFlowItem ruleFlowItem in RuleFlow.Items)
            {
                string RuleSetCode = ((Ruleset)ruleFlowItem.Ruleset).Identifier.Code;

                RuleSet wfRuleSet = GetRuleSetFromCache(context.Sandbox.TenantId, RuleSetCode);
                if (wfRuleSet == null)
                {
                    WFRuleConverterService converter = new WFRuleConverterService(context.Log);
                    wfRuleSet = converter.GetExecutionModel(context, (RulesetBase)ruleFlowItem.Ruleset);
                    // Empty conversions are not cached, so a ruleset with no rules is converted
                    // again on every run. Nor are decision tables, whose rows expand by the run's
                    // execution mode and working memory.
                    if (wfRuleSet != null && wfRuleSet.Rules.Count > 0 && !((RulesetBase)ruleFlowItem.Ruleset).Exists(r => r is IDecisionTableRule))
                    {
                        AddRuleSetToCache(context.Sandbox.TenantId, RuleSetCode, wfRuleSet);
                        context.Log.VerboseTrace(string.Format("Added Ruleset [{0}] to cache!", RuleSetCode));
                    }
                }
                else
                {
                    context.Log.VerboseTrace(string.Format("Got Ruleset [{0}] from cache!", RuleSetCode));
                }
                if (wfRuleSet != null && wfRuleSet.Rules.Count > 0)
                    ExecuteWFRuleSet(wfRuleSet, context.WorkingMemory, context.Log);
                else
                    context.Log.Warning("No Rules found in ruleset! Not executing!");
            }
            return true;
        }

        /// <summary>
        /// Executes the rule set - calculations and debug optional
        /// </summary>
        /// <param name="Log"></param>
        private void ExecuteWFRuleSet(RuleSet wfRuleSet, object ruleObj, LogSession Log)
        {
            try
            {
                Log.SpecialInfoTrace("Executing the WF Ruleset");
                Timer timer = new Timer();
                timer.Start();
                // Validation is built against the runtime type of the working memory, so cached
                // rules must reference members that exist on that type.
                RuleEngine wfRuleEngine = new RuleEngine(wfRuleSet, new RuleValidation(ruleObj.GetType(), null));
            
                wfRuleEngine.Execute(ruleObj);
                timer.Stop();

                Log.PerformanceTrace("Executed in " + timer.DurationString);

                
            }
            catch (System.Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private static RuleSet GetWFRuleSet(ExecutionContext context, Ruleset rsBase)
        {
            RuleSet rs = GetRuleSetFromCache(context.Sandbox.TenantId, rsBase.Identifier.Code);
            if (rs == null)
            {
                // only if rule set null
                WFRuleConverterService converter = new WFRuleConverterService(context.Log);
                rs = converter.GetExecutionModel(context, rsBase);
                if (rs != null && rs.Rules.Count > 0 && !rsBase.Exists(r => r is IDecisionTableRule))
                {
                    AddRuleSetToCache(context.Sandbox.TenantId, rsBase.Identifier.Code, rs);
                    context.Log.VerboseTrace(string.Format("Added Ruleset [{0}] to cache!", rsBase.Identifier.Code));
                }
            }
            else
            {
                context.Log.VerboseTrace(string.Format("Got Ruleset [{0}] from cache!", rsBase.Identifier.Code));
            }
            return rs;
        }

        /// <summary>
        /// Removes every key recorded in the index entry, then the index itself. If the index has
        /// expired or been evicted, the ruleset entries stay cached.
        /// </summary>
        public static void ClearCache()
        {
            List<string> keys = CelloCacheManager.GetData(WFRulesetCacheKey) as List<string>;
            if (keys != null)
            {
                foreach (string key in keys)
                    CelloCacheManager.RemoveFromCache(key);

                CelloCacheManager.RemoveFromCache(WFRulesetCacheKey);
            }
        }

        /// <summary>
        /// Key example: tenant "t1" and code "Tax" give "WFRULESETCACHEAREAT1TAX". Upper-casing
        /// makes codes that differ only in case share one entry.
        /// </summary>
        private static void AddRuleSetToCache(string tenantId, string ruleSetCode, RuleSet wfRuleSet)
        {
            string cacheKey = (WFRulesetCacheKey + tenantId + ruleSetCode).ToUpperInvariant();

            CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, wfRuleSet);

            // Keeps a list of all ruleset keys under the area key so ClearCache() can find them.
            // The read, append and write are locked, so concurrent adds keep every key.
            lock (keysLock)
            {
                List<string> keys = CelloCacheManager.GetData(WFRulesetCacheKey) as List<string>;
                if (keys == null)
                    keys = new List<string>();

                if (!keys.Contains(cacheKey))
                    keys.Add(cacheKey);

                CelloCacheManager.AddToCacheWithAutoRefresh(WFRulesetCacheKey, keys);
            }
        }

        /// <summary>
        /// Removes only the ruleset entry; its key stays in the index list, which ClearCache()
        /// tolerates.
        /// </summary>
        public static void ClearCache(string tenantId, string ruleSetCode)
        {
            string cacheKey = (WFRulesetCacheKey + tenantId + ruleSetCode).ToUpperInvariant();
            CelloCacheManager.RemoveFromCache(cacheKey);
        }

        private static RuleSet GetRuleSetFromCache(string tenantId, string ruleSetCode)
        {
            return CelloCacheManager.GetData((WFRulesetCacheKey + tenantId + ruleSetCode).ToUpperInvariant()) as RuleSet;
        }
    }  
}
