namespace NorbeVex.Rules.Execution
{
    using Utils;
    using Core;

    public class DefaultRulesetConfig
    {
        // This must contain the Elements
        // Ruleset, consisting of its list of Rules
        // Specific Rules

        public string Code, GroupCode;
        /// <summary>
        /// Left at the enum default when the node has no RulesetLevel.
        /// </summary>
        public RulesetLevel RulesetLevel;
        public DefaultRuleConfigList Rules = new DefaultRuleConfigList();

		public DefaultRulesetConfig(IHierarchicalData node) {
			Code = node["Code"];
			GroupCode = node["GroupCode"];
			if(node["RulesetLevel"].IsValid())
			{
				// Parsing ignores case; a value that is not a RulesetLevel name throws out of the
				// constructor.
				RulesetLevel = (RulesetLevel) System.Enum.Parse(typeof(RulesetLevel),node["RulesetLevel"], true);
			}
		}
    }

	public class RulesetConfigList : System.Collections.Generic.List<DefaultRulesetConfig> { }

    public class NamedRuleConfig : DefaultRuleConfigBase
    {
		public string Name=string.Empty;
		public string OutputField=string.Empty;
		/// <summary>
		/// The constructor never reads the contained rule from the node, so it stays this empty
		/// base instance unless set afterwards.
		/// </summary>
		public DefaultRuleConfigBase ContainedRule = new DefaultRuleConfigBase();

		public NamedRuleConfig(IHierarchicalData node) : base(node) 
		{
			if(node["Name"].IsValid())
			{
				Name = node["Name"];
			}
			else
			{
				// A missing name is only logged; the config is still built with an empty name.
				RuleAudit.GlobalLog.Exception("Name is empty in '{0}'" , node.Name);	
			}
			if(node["OutputField"].IsValid())
			{
				OutputField = node["OutputField"];
			} 
		}

    }

	public class LinkedRuleConfig : DefaultRuleConfigBase {
		public DefaultRuleConfigBase ContainedRule=new DefaultRuleConfigBase();

		public LinkedRuleConfig(IHierarchicalData node) : base(node) { }

	}

	/// <summary>
	/// Built as a plain ConditionRule by CreateRule; Name and Description are not copied onto the
	/// rule there.
	/// </summary>
	public class EligibilityGroupConfig : ConditionDefaultRuleConfig {
		public string Name = string.Empty;
		public string Description = string.Empty;

		public EligibilityGroupConfig(IHierarchicalData node) : base(node) { 
			if (node["Name"].IsValid()) {
				Name = node["Name"];
			}
			else {
				RuleAudit.GlobalLog.Exception("Name is empty in '{0}'", node.Name);
			}
			if (node["Description"].IsValid()) {
				Description = node["Description"];
			} 

		}
	}

	public class DefaultRuleConfigBase 
	{
		/// <summary>
		/// Takes the node only so subclasses can chain to it; nothing is read from it.
		/// </summary>
		public DefaultRuleConfigBase(IHierarchicalData node) { }

		public DefaultRuleConfigBase() { }

	}

	/// <summary>
	/// Collection of IRules
	/// </summary>
	public class DefaultRuleConfigList : System.Collections.Generic.List<DefaultRuleConfigBase> { }

	/// <summary>
	/// This Configuration element is equivalent to the decision table column
	/// </summary>
	public class DTDefaultColumnConfig
	{
		public string Code=string.Empty;

		public DTDefaultColumnConfig(IHierarchicalData node)
		{
			if (node["Code"].IsValid())
			{
				Code = node["Code"];
				return;
			}

			// A missing code is logged and the column keeps an empty code, so CreateColumn finds
			// nothing and the column is dropped later.
			RuleAudit.GlobalLog.Exception("Code is empty in the column '{0}'",node.Name);	

		} 

	}

	/// <summary>
	/// Collect DTDefaultColumn s
	/// </summary>
	public class DTDefaultColumnConfigList : System.Collections.Generic.List<DTDefaultColumnConfig> { }

	/// <summary>
	/// Define a required Column Category
	/// </summary>
	public class DTDefaultRequiredColumnCategory
	{
		/// <summary>
		/// Code specifying the type of required column
		/// </summary>
		public string Code=string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">XML Data</param>
		public DTDefaultRequiredColumnCategory(IHierarchicalData node)
		{
			if (node["Code"].IsValid())
			{
				Code = node["Code"];
				return;
			}
			RuleAudit.GlobalLog.Exception("Code is empty in the column '{0}'",node.Name);
		} 
	}

	/// <summary>
	/// Define a collection of required Column Categories
	/// </summary>
	public class DTDefaultRequiredColumnCategoryList : System.Collections.Generic.List<DTDefaultRequiredColumnCategory> { }

	/// <summary>
	/// Define a required column
	/// </summary>
	public class DTDefaultRequiredColumns
	{
		/// <summary>
		/// Code specifying the type of the required column
		/// </summary>
		public string Code=string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">XML Data</param>
		public DTDefaultRequiredColumns(IHierarchicalData node)
		{
			if (node["Code"].IsValid())
			{
				Code = node["Code"];
				return;
			}
			RuleAudit.GlobalLog.Exception("Code is empty in the column '{0}'",node.Name);
		} 
	}

	/// <summary>
	/// Define a collection of required Columns
	/// </summary>
	public class DTDefaultRequiredColumnList : System.Collections.Generic.List<DTDefaultRequiredColumns> { }

	/// <summary>
	/// Define a Decision Table Rule
	/// </summary>
	public class DTDefaultRuleConfig : DefaultRuleConfigBase
	{
		/// <summary>
		/// Number of Rows required. It will equal the number of rules created using the Decision Table.
		/// </summary>
		public int RowsCount = 0;

		/// <summary>
		/// Count of fixed columns to be included in the rule. 0 indicates no fixed columns.
		/// </summary>
		public int FixedColumnCount = 0;

		/// <summary>
		/// A collection of columns
		/// </summary>
		public DTDefaultColumnConfigList DTColumnCollection = new DTDefaultColumnConfigList();

		/// <summary>
		/// A collection of required column categories
		/// </summary>
		public DTDefaultRequiredColumnCategoryList RequiredColumnCategories = new DTDefaultRequiredColumnCategoryList();

		/// <summary>
		/// A collection of required columns
		/// </summary>
		public DTDefaultRequiredColumnList RequiredColumns = new DTDefaultRequiredColumnList();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">XML Data</param>
		public DTDefaultRuleConfig(IHierarchicalData node) : base(node) 
		{
			// Rows, Columns and RequiredColumnCategories are all read unconditionally, so each
			// child element is required.
			IHierarchicalData rows = node.getChild("Rows");
			IHierarchicalData cols = node.getChild("Columns");
			IHierarchicalData reqCols = node.getChild("RequiredColumnCategories");

			// Convert.ToInt16 limits the counts to -32768..32767 and throws on text that is not a
			// number.
			if(rows["RowsCount"].IsValid()) { this.RowsCount = System.Convert.ToInt16(rows["RowsCount"]); }

			if (cols["FixedColumnCount"].IsValid()) { this.FixedColumnCount = System.Convert.ToInt16(cols["FixedColumnCount"]); }


			DTDefaultColumnConfig dtplsc;
			DTDefaultRequiredColumnCategory dtplsrc;
			DTDefaultRequiredColumns dtplsc_r;

			// Every child of Columns becomes a column, whatever its element name.
			foreach (IHierarchicalData pnode in cols)
			{
				dtplsc = new DTDefaultColumnConfig(pnode);
				this.DTColumnCollection.Add(dtplsc);
			}
			foreach (IHierarchicalData pnode in reqCols)
			{
				// Element names are matched to Column or ColumnCategory; other children are
				// ignored.
				if (pnode.Name.IsEqualTo("Column"))
				{
					dtplsc_r = new DTDefaultRequiredColumns(pnode);
					this.RequiredColumns.Add(dtplsc_r);
				}
				else if (pnode.Name.IsEqualTo("ColumnCategory"))
				{
					dtplsrc = new DTDefaultRequiredColumnCategory(pnode);
					this.RequiredColumnCategories.Add(dtplsrc);
				}
			}
		}
	}

	/// <summary>
	/// Define a Condition Action Rule
	/// </summary>
	public class CDADefaultRuleConfig : DefaultRuleConfigBase
	{
		/// <summary>
		/// Relation of Conditions defined in Condition Action Rule using
		///
		/// And or Or
		/// </summary>
		public LogicalOperator Operator;

		/// <summary>
		/// A collection of conditions
		/// </summary>
		public RuleConditionConfigList Conditions = new RuleConditionConfigList();

		/// <summary>
		/// A collection of Actions
		/// </summary>
		public RuleActionConfigList Actions = new RuleActionConfigList();

		/// <summary>
		/// Text to display in screen for the action
		/// </summary>
		public string ActionDisplayText=string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">XML Data</param>
		public CDADefaultRuleConfig(IHierarchicalData node)
			: base(node)
		{
			IHierarchicalData conditions = node.getChild("Conditions");
			IHierarchicalData actions = node.getChild("Actions");

			if(actions["DisplayText"].IsValid()) { this.ActionDisplayText = actions["DisplayText"]; }

			// Without an Operator attribute the conditions are combined with Or and a warning is
			// logged.
			if (conditions["Operator"].IsValid())
				Operator = (LogicalOperator)System.Enum.Parse(typeof(LogicalOperator), conditions["Operator"], true);
			else
			{
				Operator = LogicalOperator.Or;
				RuleAudit.GlobalLog.Warning("No Operator is available in '{0}'" ,conditions.Name);
			}

			RuleConditionConfig rc;
			RuleActionConfig ra;

			foreach (IHierarchicalData pnode in conditions)
			{
				rc = new RuleConditionConfig(pnode);
				Conditions.Add(rc);
			}
			// Empty condition or action lists are logged but the config is still built.
			if (Conditions.Count == 0) {
				RuleAudit.GlobalLog.Exception("No Condition is available in '{0}'" , node.Name);
			}

			foreach (IHierarchicalData pnode in actions)
			{
				ra = new RuleActionConfig(pnode);
				Actions.Add(ra);
			}
			if (Actions.Count == 0) {
				RuleAudit.GlobalLog.Exception("No Action is available in '{0}'" , node.Name);
			}
		}
	}

	/// <summary>
	/// Define a Condition Action Rule
	/// </summary>
	public class CADefaultRuleConfig : DefaultRuleConfigBase
	{
		/// <summary>
		/// Relation of Conditions defined in Condition Action Rule using
		/// 
		/// And or Or
		/// </summary>
		public LogicalOperator Operator;

		/// <summary>
		/// A Collection of conditions
		/// </summary>
		public RuleConditionConfigList Conditions = new RuleConditionConfigList();

		/// <summary>
		/// A Collecton of Then Actions
		/// </summary>
		public RuleActionConfigList IfActions = new RuleActionConfigList();

		/// <summary>
		/// A Collecton of Else Actions
		/// </summary>
		public RuleActionConfigList ElseActions = new RuleActionConfigList();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">XML Data</param>
		public CADefaultRuleConfig(IHierarchicalData node)
			: base(node)
		{
			IHierarchicalData conditions = node.getChild("Conditions");
			IHierarchicalData thenactions = node.getChild("IfActions");
			IHierarchicalData elseactions = node.getChild("ElseActions");

			if (conditions["Operator"].IsValid())
				this.Operator = (LogicalOperator)System.Enum.Parse(typeof(LogicalOperator), conditions["Operator"], true);
			else
			{
				this.Operator = LogicalOperator.Or;
				RuleAudit.GlobalLog.Warning("No Operator is available in '{0}'" , conditions.Name);
			}

			RuleConditionConfig rc;
			RuleActionConfig ra;

			foreach (IHierarchicalData pnode in conditions)
			{
				rc = new RuleConditionConfig(pnode);
				Conditions.Add(rc);
			}
			if (Conditions.Count == 0) {
				RuleAudit.GlobalLog.Exception("No Condition is available in '{0}'" , node.Name);
			}

			foreach (IHierarchicalData pnode in thenactions)
			{
				ra = new RuleActionConfig(pnode);
				IfActions.Add(ra);
			}
			if (IfActions.Count == 0) {
				RuleAudit.GlobalLog.Exception("No If Action is available in '{0}'" ,node.Name);
			}

			// ElseActions is the only optional child; Conditions and IfActions are used without a
			// null check.
			if (elseactions != null)
			{
				foreach (IHierarchicalData pnode in elseactions)
				{
					ra = new RuleActionConfig(pnode);
					ElseActions.Add(ra);
				}
			}
			// Missing else actions is only a warning, unlike missing conditions or if actions.
			if (ElseActions.Count == 0)
			{
				RuleAudit.GlobalLog.Warning("No Else Action is available in '{0}'",node.Name);
			}
		}
	}
}
