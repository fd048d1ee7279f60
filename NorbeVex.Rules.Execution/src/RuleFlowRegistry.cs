using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Represents the registry of available rule flows
	/// </summary>
	public class RuleFlowRegistry : RegistryBase<RuleFlowIdentifier,RuleFlow>, IRuleFlowRegistry
	{
		/// <summary>
		/// Set by the owner; the registry only exposes it.
		/// </summary>
		public RuleSandbox Sandbox{get;set;}
	}
}
