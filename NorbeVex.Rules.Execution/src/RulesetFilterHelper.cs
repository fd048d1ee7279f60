/*
 * Holds a RuleContext and derives ruleset identifiers and a match predicate from it.
 * GetDefaultRulesetIdentifier copies level, code and group code but sets no tenant. RulesetFilter
 * compares a RulesetIdentifier with the context using IsEqualTo for strings: code, level and
 * tenant id are checked at every level, and group code only for tenant-level and parent-level
 * contexts.
 */
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// <see cref="RulesetIdentifier"/>
	/// </summary>
	internal class RulesetFilterHelper
	{
		#region Properties

		private RuleContext context { get; set; }

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of ruleset filter helper class
		/// </summary>
		public RulesetFilterHelper(RuleContext context)
		{

			this.context = context;
		}
		#endregion

		#region DefaultRulesetIdentifier
		/// <summary>
		/// Gets the default RulesetIdentifier
		/// </summary>
		/// <returns>default ruleset identifier</returns>
        public DefaultRulesetIdentifier GetDefaultRulesetIdentifier()
		{
            var identifier = new DefaultRulesetIdentifier();
            identifier.RulesetLevel = context.RulesetLevel;
            identifier.Code = context.RulesetCode;
            identifier.GroupCode = context.RuleSetGroupCode;
            return identifier;
		}
		#endregion

		#region Filter
		/// <summary>
		/// fetches the ruleset matching the filter criteria
		/// </summary>
		public bool RulesetFilter(RulesetIdentifier id)
		{
			
			// The TenantLevel and ParentLevel branches apply the same four tests. At any other
			// level a context with group A still matches an identifier in group B when code, level
			// and tenant agree.
			if (context.RulesetLevel ==RulesetLevel.TenantLevel)
			{
				return (
						id.Code.IsEqualTo(context.RulesetCode)&&
						id.GroupCode.IsEqualTo(context.RuleSetGroupCode) && 
						id.RulesetLevel == context.RulesetLevel
						&& id.TenantId.IsEqualTo(context.TenantId)
						);
			}
            else if (context.RulesetLevel == RulesetLevel.ParentLevel)
			{
				return (id.Code.IsEqualTo(context.RulesetCode)&&
                           id.GroupCode.IsEqualTo(context.RuleSetGroupCode) && 
                           id.RulesetLevel == context.RulesetLevel
						&& id.TenantId.IsEqualTo(context.TenantId)
						);
			}

            return (
					 id.Code.IsEqualTo(context.RulesetCode)
					 && id.RulesetLevel == context.RulesetLevel
					 && id.TenantId.IsEqualTo(context.TenantId)
                
					);		
        }
            
		#endregion   
        
	}
}
