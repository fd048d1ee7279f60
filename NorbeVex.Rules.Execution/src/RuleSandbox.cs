/*
 * Runs rules for one tenant. A ruleset is resolved through the cache or the database, with
 * parent-tenant and default-ruleset fallbacks, and wrapped in a single-item RuleFlow. The
 * ruleset's activities then register and populate facts, and the flow is handed to
 * WFRulesetExecutor. Activities come from the metadata service's definitions for a ruleset code
 * and tenant, instantiated through RuleConfiguration. Saving writes the ruleset to the database,
 * refreshes the cache and clears the executor's cache for that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Rules.Core;
using System.Diagnostics;
using NorbeVex.Rules.Utils;
using System.Globalization;
using NorbeVex.Library;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Carries the sandbox to pipelines and binders while they load.
	/// </summary>
	public class LoadingContext
	{
		public RuleSandbox Sandbox;
		public LoadingContext(RuleSandbox sb)
		{
			this.Sandbox = sb;
		}
	}
	
	
	/// <summary>
	/// Manages the rule execution runtime
	/// </summary>
	[Serializable]
	public class RuleSandbox: IRuleSandbox
	{
		#region Variables
		/// <summary>
		/// These fields are NonSerialized, so a deserialized sandbox has them null. Initialise
		/// restores only Log.
		/// </summary>
		[NonSerialized()]
		LogSession Log;
		[NonSerialized()]
		public IVariableRegistry Variables;
		[NonSerialized()]
		public IDecisionTableColumnConfigRegistry DecisionTableColumnConfigs;
		
		#endregion
		#region Properties
		
		public string TenantId {get;private set;}

		private RuleSandbox() { }

		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of RuleSandbox object
		/// </summary>
		public RuleSandbox(String tenantId) {
			this.TenantId = tenantId;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Initialises this instance.
		/// </summary>
		public void Initialise()
		{
			// The log session is keyed by tenant. Until this runs, Log is null for variable
			// registries, the database service and error logging in GetVariablesForRuleSet.
			this.Log = RuleAudit.GetSession(this.TenantId);
		}
		
		#region Variables
		/// <summary>
		/// Gets the list of variables with context specific settings
		/// </summary>
		/// <param name="screenContext"></param>
		public RuleVariableList GetVariablesFor(ScreenContext screenContext)
		{
			RuleVariableList res = new RuleVariableList();
			// A null screen context, a null rule context or an empty ruleset code yields an empty
			// list rather than an error.
			if(screenContext==null || screenContext.RuleContext==null || String.IsNullOrEmpty(screenContext.RuleContext.RulesetCode)) {
				return res;
			}
			VariableRegistry registryForVarOfRuleset = this.GetVariablesForRuleSet(screenContext.RuleContext.RulesetCode);
			res.AddRange(registryForVarOfRuleset.ToList(screenContext));	
			return res;
		}
		
		/// <summary>
		/// Builds a fresh registry on every call, so nothing is kept between calls. Each activity
		/// is given this sandbox and registers its facts. An activity that throws is logged and
		/// skipped, and the remaining activities still register.
		/// </summary>
		public VariableRegistry GetVariablesForRuleSet(String ruleSetCode) {
			VariableRegistry reg = new VariableRegistry();
			reg.Log = this.Log;
			reg.VarContextRegistry = new VariableContextConfigRegistry();
			// This is null when the ruleset has no activity definitions, which leaves the registry
			// empty.
			var activities = GetRuleActivityInstances(ruleSetCode,this.TenantId);
			if(activities!=null && activities.Length>0) {
                foreach (var g in activities)
                {
                    try
                    {
                        g.Sandbox = this;
                        g.RegisterFacts(reg);
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex, "While registering facts for {0}", g.Name);
                    }
                }
			}
			return reg;
		}
		
		#endregion
		
		#region RuleFlow
		/// <summary>
		/// Returns true if there are any variables from the specified source
		/// </summary>
		/// <param name="source"></param>
		/// <param name="context"></param>
		/// <param name="ruleflowId"></param>
		public bool HasVariablesFrom(string source,ExecutionContext context,RuleFlowIdentifier ruleflowId,FetchContext fetchContext) {
			// getRuleFlow throws RulesetNotFound when the ruleset cannot be resolved.
			var rf = this.getRuleFlow(ruleflowId,fetchContext);
			
			return rf.Items.HasVariablesFrom(source);
		}

		/// <summary>
		/// Executes the specified RuleFlow
		/// </summary>
		/// <param name="context">Rule Context</param>
		/// <param name="ruleflowId">RuleFlow Identifier</param>
		public void ExecuteRuleFlow(ExecutionContext context, RuleFlowIdentifier ruleflowId,FetchContext fetchContext)
		{
			// The order matters: activities populate working-memory facts before the rules run
			// against them. The flow identifier's Code is used as the ruleset code for the
			// activity lookup.
			RuleFlow rf = this.getRuleFlow(ruleflowId,fetchContext);
			this.ExecuteActivities(context,ruleflowId.Code);
			WFRulesetExecutor rse = new WFRulesetExecutor();
			rse.Execute(context,rf);
		}

		#endregion

		#endregion

		#region Activities
		
		/// <summary>
		/// Executes the activities
		/// </summary>
		/// <param name="context"></param>
		/// <param name="ruleSetCode"></param>
		void ExecuteActivities(ExecutionContext context,string ruleSetCode) {
			// Facts are registered into a throwaway registry just before each activity populates
			// them. Failures go to the context's log and are swallowed, so the rules still run
			// with whatever facts were populated.
			var activities = GetRuleActivityInstances(ruleSetCode,this.TenantId);
			if(activities!=null && activities.Length>0) {
				VariableRegistry reg = new VariableRegistry();
                reg.Log = Log;
                reg.VarContextRegistry = new VariableContextConfigRegistry(); ;
				foreach(var g in activities) {
					try {
						g.Sandbox = this;
						context.Log.InitialisationTrace("PopulateFacts for  Activity '{0}'",g.Name);
						g.RegisterFacts(reg);
						g.PopulateFacts(context);
					}
					catch(Exception ex) {
						context.Log.Exception(ex);
					}
				}
			}
		}

		/// <summary>
		/// Get rule activtiy instance for execution
		/// </summary>
		/// <param name="ruleSetCode"></param>
		private static ActivityBase[] GetRuleActivityInstances(string ruleSetCode,string tenantId)
		{
            // The metadata service is resolved again on every call.
            var service = ServiceLocator.Resolve<IRuleSetMetadataService>();
			var activityDefs = service.GetRuleActivityDefinitions(ruleSetCode,tenantId);
			return GetActivityInstances(ruleSetCode, activityDefs);
		}

		/// <summary>
		/// Returns null, not an empty array, when there are no definitions. Definitions for which
		/// RuleConfiguration returns no instance are dropped.
		/// </summary>
		private static ActivityBase[] GetActivityInstances(string ruleSetCode, Dictionary<string, RuleActivityDefinition> activityDefs)
		{
			if (activityDefs != null && activityDefs.Count>0)
			{
				List<ActivityBase> list = new List<ActivityBase>();
				foreach (RuleActivityDefinition activityDef in activityDefs.Values)
				{
					var activity = RuleConfiguration.GetActivityInstance(ruleSetCode, activityDef);
                    if (activity != null)
                    {
                        list.Add(activity);
                    }
				}
				return list.ToArray();
			}
			return null;
		}
		#endregion

		#region Private Methods

        
		/// <summary>
		/// Builds a RuleFlow of the specified ruleflow id.
		/// </summary>
		/// <param name="fid">RuleFlow identifier</param>
		/// <returns>RuleFlow</returns>
		RuleFlow getRuleFlow(RuleFlowIdentifier fid,FetchContext fetchContext)
		{
			RuleFlow rf = new RuleFlow();
			// The flow identifier is cast to a RuleContext, and the fetch context is attached to
			// it before the lookup.
			RuleContext rc = (RuleContext)fid;
			rc.FetchContext = fetchContext;
			Ruleset rs = this.GetRuleset(rc);
			if(rs==null) {
				throw new RulesetNotFound(string.Format(CultureInfo.InvariantCulture,"RuleSetCode: {0} not found! TenantId: {1}",rc.RulesetCode,rc.TenantId));
			}
			rf.Add(rs);
			// A ruleset that comes back without a tenant id, such as one from the empty-tenant
			// fallback, is given the requesting tenant's id.
			if (string.IsNullOrEmpty(rs.Identifier.TenantId))
			{
				rs.Identifier.TenantId = fid.TenantId;
			}
			return rf;
		}

        /// <summary>
        /// Executes the specified ruleset.
        /// </summary>
        /// <param name="context">RuleContext</param>
        /// <param name="rs">Ruleset</param>
		public void ExecuteRuleset(ExecutionContext context, Ruleset rs) {
            // Same order as ExecuteRuleFlow, but the ruleset is supplied directly, so there is no
            // lookup and no RulesetNotFound check.
            this.ExecuteActivities(context, rs.Identifier.Code);
            RuleFlow rf = new RuleFlow();
            rf.Add(rs);
            WFRulesetExecutor rse = new WFRulesetExecutor();
            rse.Execute(context, rf);
        }

		/// <summary>
		/// Gets the ruleset with hierarchy context given.
		/// </summary>
		/// <param name="context">RuleContext</param>
		/// <returns>Ruleset</returns>
		public Ruleset GetRuleset(RuleContext context)
		{
			Ruleset rs = null;
			string root = context.TenantId;
            // The context's tenant is replaced for the duration of the lookup by the parent tenant
            // that the tenant access service returns for configuration settings. It is restored
            // before returning, so the caller's context is unchanged.
            string parentTenantId = ((ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService))).GetParentTenantForConfigurationSettings(root, "3188084d-939e-e111-98c8-000000000000");
            context.TenantId = parentTenantId;
			new RulesetFilterHelper(context);
            var rsIdentifier = new RulesetIdentifier();
            rsIdentifier.Code = context.RulesetCode;
            rsIdentifier.GroupCode = context.RuleSetGroupCode;
            rsIdentifier.RulesetLevel = context.RulesetLevel;
            rsIdentifier.TenantId = context.TenantId;

            // The cache is checked first. On a miss the database is queried for the parent tenant
            // and the result is added to the cache. If the result is still null, a second query
            // with an empty tenant id fetches a default ruleset, and that result is not added
            // here.
            rs = RuleCacheService.Get(rsIdentifier);
            if (rs == null)
            {
                var rsServ = new RulesetDBService(Log);
                rs = rsServ.GetRuleset(rsIdentifier, context.TenantId);

                RuleCacheService.Add(rs);
                //if ruleset not found for the tenant, load it from DefaultRuleset

                if (rs == null)
                {
                    rs = rsServ.GetRuleset(new RulesetIdentifier()
                    {
                        RulesetLevel = context.RulesetLevel,
                        Code = context.RulesetCode,
                        GroupCode = context.RuleSetGroupCode
                    }, string.Empty);
                }
            }
		    //added to reset to old context.
			context.TenantId=root;
			return rs;
		}

        /// <summary>
        /// Saves the ruleset.
        /// </summary>
        /// <param name="rs">Ruleset</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="userId">User id</param>
        public void SaveRuleset(Ruleset rs, string tenantId, string userId)
        {
            // Cell types are cleared and metadata is derived from the contents before the ruleset
            // is stamped with the tenant and saved.
            rs.ClearCellTypes();
            rs.UpdateMetaDataFromContents();
            rs.Identifier.TenantId = tenantId;
            RulesetDBService rsServ = new RulesetDBService(Log);
            rsServ.SaveRuleset(rs,tenantId,userId);
		    //update Cache
		    RuleCacheService.Add(rs);
			// Runs after the cache service is updated, clearing WFRulesetExecutor's cache for this
			// tenant and ruleset code.
			WFRulesetExecutor.ClearCache(tenantId, rs.Identifier.Code);
    }
		#endregion
	}
}
