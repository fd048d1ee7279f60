using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Represents the flow of execution of rulesets
	/// </summary>
	public class RuleFlow: IRuleFlow
	{
		#region Properties
		/// <summary>
		/// Gets or sets the identifier for the RuleFlow
		/// </summary>
		public RuleFlowIdentifier Identifier
		{
			get;
			set;
		}

		#endregion
		
		#region Attributes
		/// <summary>
		/// Items keep insertion order, which is the order rulesets are executed.
		/// </summary>
		RuleFlowItemList RuleFlowItems = new RuleFlowItemList();
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Add the item to the RuleFlow
		/// </summary>
		public void Add(RuleFlowItem item)
		{
			this.RuleFlowItems.Add(item);
		}
		
		/// <summary>
		/// Add the Ruleset to the RuleFlow
		/// </summary>
		public void Add(IRuleset rs)
		{
			// Wraps the ruleset in a new item; adding the same ruleset twice runs it twice.
			this.Add(new RuleFlowItem() { Ruleset = rs });
		}
		
		/// <summary>
		/// Clear all the items
		/// </summary>
		public void Clear()
		{
			this.RuleFlowItems.Clear();
		}
		#endregion
		
		/// <summary>
		/// Returns the list of RuleFlow Items
		/// </summary>
		public RuleFlowItemList Items
		{
			get
			{
				return this.RuleFlowItems;
			}
		}
	}
}
