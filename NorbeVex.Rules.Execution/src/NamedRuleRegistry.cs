using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Holds named rules keyed by the tenant, group, code and level of the ruleset that supplied
	/// them, so one ruleset's rules can be replaced without touching others.
	/// </summary>
	public class NamedRuleRegistry : RegistryBase<NamedRuleInfo, NamedRule>,INamedRuleRegistry
	{
		/// <summary>
		/// Add the specified rule info and rule to the registry
		/// </summary>
		public void Add(NamedRule g,Ruleset rs) {
			var ri = new NamedRuleInfo();
			ri.TenantId = rs.Identifier.TenantId;
            ri.RulesetGroupCode = rs.Identifier.GroupCode;
            ri.RulesetCode = rs.Identifier.Code;
            ri.NamedRule = g;
            ri.RulesetLevel = rs.Identifier.RulesetLevel;
			Add(ri,g);
		}
		public void LoadNamedRules(Ruleset rs) {
			if(Log!=null) {
				Log.InitialisationTrace("Load Named Rule");
			}
			int count = 0;
		    if (rs.Identifier.RulesetLevel == RulesetLevel.TenantLevel)
		    {
		        // Parent level rulesets clear every entry with the same code and group
		        // whatever its tenant; tenant and other levels also match on tenant id.
		        base.DeleteAll(rid => rid.RulesetCode.IsEqualTo(rs.Identifier.Code) &&
		                              rid.TenantId.IsEqualTo(rs.Identifier.TenantId) &&
		                              rid.RulesetGroupCode.IsEqualTo(rs.Identifier.GroupCode));
		    }
            else if (rs.Identifier.RulesetLevel==RulesetLevel.ParentLevel) {
				base.DeleteAll(rid => rid.RulesetCode.IsEqualTo(rs.Identifier.Code)&&
                                        rid.RulesetGroupCode.IsEqualTo(rs.Identifier.GroupCode));
			} else {
				base.DeleteAll(rid => rid.RulesetCode.IsEqualTo(rs.Identifier.Code)&&
                                        rid.TenantId.IsEqualTo(rs.Identifier.TenantId) &&
                                        rid.RulesetGroupCode.IsEqualTo(rs.Identifier.GroupCode));
			}
			

			// Only NamedRule items are registered; other rule kinds in the ruleset are skipped and
			// not counted.
			foreach(var g  in rs) {
				if(g is NamedRule) {
					Add((NamedRule)g,rs);
					count++;
					if(Log!=null) {
						Log.InitialisationTrace("Loaded Named Rule '{0}'",((NamedRule)g).Name);
					}
				}
			}
			if(Log!=null) {
				Log.InitialisationTrace("Loaded {0} Named Rule",count);
			}
		}

		/// <summary>
		/// Update the named rule references in the rules of the specified rulset
		/// </summary>
		/// <param name="rs"></param>
		public void UpdateReferredNamedRules(Ruleset rs) {
			if(Log!=null) {
				Log.VerboseTrace("Update Named Rule for rs id {0}",rs.Identifier.DBId);
			}
			// Every registered named rule is offered to the ruleset, not just those loaded from
			// it, so load all relevant rulesets first.
			foreach(NamedRule g in GetAllValues()) {
				rs.UpdateReferredRule(g);
				if(Log!=null) {
					Log.VerboseTrace("Updated associated Named Rule '{0}'",g.Name);
				}
			}
		}
	}
}
