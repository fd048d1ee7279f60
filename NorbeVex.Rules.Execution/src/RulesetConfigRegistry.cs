namespace NorbeVex.Rules.Execution
{
	using System.Collections.Generic;
	using Core;
    using Utils;
    using Config;

    /// <summary>
    /// Ruleset Config Registry.
    /// </summary>
    public class RulesetConfigRegistry: RegistryBase<DefaultRulesetConfigIdentifier, DefaultRulesetConfig>, IRulesetConfigRegistry
	{
		#region Ruleset registry operations
        /// <summary>
        /// Adds the Specified Config Files
        /// </summary>
        /// <param name="configs">List of configuation files to be added</param>
		public void Add(RulesetConfigList configs) {
			foreach(DefaultRulesetConfig rulesetConfig in configs) {
				// The key is built from the config's code, group code and level; CreateRuleset
				// later matches on these same three fields.
				DefaultRulesetConfigIdentifier id = new DefaultRulesetConfigIdentifier();
				id.RulesetCode = rulesetConfig.Code;
				id.RulesetGroupCode = rulesetConfig.GroupCode;
				id.RulesetLevel = rulesetConfig.RulesetLevel;
				Add(id, rulesetConfig);
			}
		}

		/// <summary>
		/// Create a Rule Set dynamically by using the given Identifier
		/// </summary>
		/// <param name="rid">Rule Set Identifier</param>
		/// <returns>Rule Set object</returns>
		public Ruleset CreateRuleset(DefaultRulesetIdentifier rid, RuleSandbox ruleSandbox)
		{
			// Match with the RulesetCode and GroupCode
			DefaultRulesetConfig rsConfig = Get(
				id => 
				id.RulesetCode.IsEqualTo(rid.Code) && 
				(id.RulesetGroupCode.IsValid() ? id.RulesetGroupCode.IsEqualTo(rid.GroupCode) : true) && 
				id.RulesetLevel == rid.RulesetLevel
				);

			// Get matched on code and level, and on group code only when the stored group code is
			// valid, so a stored config without a group serves any group: a config for code X with
			// no group answers requests for X in groups A and B alike at the same level. A null
			// result means no config matched.
			if (rsConfig != null)
			{
				// The ruleset's identity comes from the request, not from the matched config, so a
				// group-less config yields a ruleset that carries the requested group code.
				Ruleset rs = new Ruleset();
				rs.Identifier.RulesetLevel = rid.RulesetLevel;
				rs.Identifier.Code = rid.Code;
				rs.Identifier.GroupCode = rid.GroupCode;

				IRule rule = null;
				foreach (DefaultRuleConfigBase ruleConfig in rsConfig.Rules)
				{
					// Rule configs that CreateRule cannot build come back as null and are skipped,
					// so the ruleset can hold fewer rules than the config lists.
					rule = CreateRule(ruleConfig, ruleSandbox);
					if(rule!=null) rs.Add(rule);
				}

				return rs;
			}
			return null;
		}
		#endregion

		#region Rule Creation Methods
		/// <summary>
		/// The rule type is chosen by testing the config's runtime type in this order, and the
		/// first match returns. EligibilityGroupConfig derives from ConditionDefaultRuleConfig and
		/// matches no earlier test, so it is built as a plain ConditionRule.
		/// </summary>
		private IRule CreateRule(DefaultRuleConfigBase rulebase, RuleSandbox ruleSandbox)
		{
			if (rulebase is DTDefaultRuleConfig)
			{
				DecisionTable dt = new DecisionTable();
				PopulateDecisionTableProperties(dt, (DTDefaultRuleConfig)rulebase, ruleSandbox);
				return dt;
			}

			if (rulebase is CADefaultRuleConfig )
			{
				ConditionActionRule car = new ConditionActionRule();

				CADefaultRuleConfig cadrConfig = (CADefaultRuleConfig)rulebase;

				// Conditions are filled first, then IfActions become ThenActions and ElseActions
				// become ElseActions.
				PopulateConditionProperties(cadrConfig.Conditions, cadrConfig.Operator, car.Conditions, ruleSandbox);

				PopulateActionProperties(cadrConfig.IfActions, car.ThenActions, ruleSandbox);

				PopulateActionProperties(cadrConfig.ElseActions, car.ElseActions, ruleSandbox);

				return car;
			}

			if (rulebase is CDADefaultRuleConfig)
			{
				ConditionDefaultActionRule car = new ConditionDefaultActionRule();

				CDADefaultRuleConfig cdadrConfig = (CDADefaultRuleConfig)rulebase;

				car.ActionDisplayText = cdadrConfig.ActionDisplayText;

				PopulateConditionProperties(cdadrConfig.Conditions, cdadrConfig.Operator, car.Conditions, ruleSandbox);

				PopulateActionProperties(cdadrConfig.Actions, car.Actions, ruleSandbox);

				return car;
			}

			if (rulebase is ConditionDefaultRuleConfig) 
			{
				ConditionRule car = new ConditionRule();

				ConditionDefaultRuleConfig cdrConfig = (ConditionDefaultRuleConfig)rulebase;

				PopulateConditionProperties(cdrConfig.Conditions, cdrConfig.Operator, car.Conditions, ruleSandbox);
			
				return car;
			}

			if (rulebase is LinkedRuleConfig)
			{
				// The inner rule is built by recursing on ContainedRule. That field starts as a
				// bare DefaultRuleConfigBase, which matches no branch, so ParentRule stays null
				// unless the field was replaced.
				LinkedRule nRule = new LinkedRule();
				LinkedRuleConfig rc = (LinkedRuleConfig)rulebase;
				nRule.ParentRule = CreateRule(rc.ContainedRule, ruleSandbox);
				return nRule;
			}

			if (rulebase is NamedRuleConfig)
			{
				NamedRule nRule = new NamedRule();
				NamedRuleConfig rc = (NamedRuleConfig)rulebase;
				nRule.Name = rc.Name;
				nRule.OutputField = rc.OutputField;
				nRule.ParentRule = CreateRule(rc.ContainedRule, ruleSandbox);
				return nRule;
			}

			// Any other config type yields null, which CreateRuleset drops.
			return null;
		}

		private void PopulateActionProperties(
			RuleActionConfigList rsIfActions,
			RuleActionList actions, RuleSandbox ruleSandbox)
		{
			GenericAction act = null;
			// Each action keeps its config text, and each variable name is resolved through the
			// sandbox's Variables indexer, in the listed order.
			foreach (RuleActionConfig raconfig in rsIfActions)
			{
				act = new GenericAction(raconfig.Text);
				foreach (string variableString in raconfig.VariablesUsed)
				{
					act.VariablesUsed.Add(ruleSandbox.Variables[variableString]);
				}

				actions.Add(act);
			}

		}

		private void PopulateConditionProperties(
			RuleConditionConfigList rsConditions,
			LogicalOperator op,
			RuleConditionList conditions, RuleSandbox ruleSandbox)
		{
			GenericCondition con;
			// The same operator is set on the list and on every condition, so all the conditions
			// in one rule combine under one logical operator.
			conditions.Operator = op;
			foreach (RuleConditionConfig rcconfig in rsConditions)
			{
				con = new GenericCondition(rcconfig.Text);
				con.LogicalOperator = op;
				foreach (string variableString in rcconfig.VariablesUsed)
				{
					con.VariablesUsed.Add(ruleSandbox.Variables[variableString]);
				}

				conditions.Add(con);
			}
		}

		/// <summary>
		/// Populates the decision table properties.
		/// </summary>
		/// <param name="rule">The rule.</param>
		/// <param name="ruleConfig">The rule config.</param>
		private void PopulateDecisionTableProperties(DecisionTable rule, DTDefaultRuleConfig ruleConfig, RuleSandbox ruleSandbox)
		{
		    IDecisionTableColumnConfigRegistry dtRegistry = ruleSandbox.DecisionTableColumnConfigs;

            #region Columns population


            foreach (DTDefaultColumnConfig dtColumnConfig in ruleConfig.DTColumnCollection)
            {
                // CreateColumn logs and returns null for an unknown code, so such a column is left
                // out of the table.
                var column = dtRegistry.CreateColumn(dtColumnConfig.Code, ruleSandbox);

                if (column != null)
                {
                    rule.Columns.Add(column);

                    // Populating the column and variable for column
                    if (column is DynamicColumnGrouping)
                    {
                        // The grouping column is added first. The columns it generates for the
                        // variable named by VariableNameToUseForGenerating are then appended right
                        // after it.
                        DynamicColumnGrouping dynamicColumnGrouping = (DynamicColumnGrouping)column;

                        var variable = ruleSandbox.Variables[dynamicColumnGrouping.VariableNameToUseForGenerating];

                        rule.Columns.AddRange(dynamicColumnGrouping.GenerateColumnGroupingsFor(variable));

                    }
                }
            }
            #endregion

			// Initialise runs once the full column set, including generated columns, is in place,
			// and rows are added only after that.
			rule.Initialise();

			#region Rows population

			// One empty row is added per RowsCount; zero leaves the table without rows.
			for (int i = 0; i < ruleConfig.RowsCount; i++)
			{
				rule.NewRow();
			}
			#endregion

			#region Required Columns & Categories Population

			// Only the codes of the required categories and columns are copied to the rule.
			foreach (DTDefaultRequiredColumnCategory dtdtplsr in ruleConfig.RequiredColumnCategories)
			{
				rule.RequiredColumnCategoryCodes.Add(dtdtplsr.Code);
			}
			foreach (DTDefaultRequiredColumns dtdtplsc in ruleConfig.RequiredColumns)
			{
				rule.RequiredColumnCodes.Add(dtdtplsc.Code);
			}
			#endregion

			rule.FixedColumns = ruleConfig.FixedColumnCount;
		}
		#endregion
	}
}
