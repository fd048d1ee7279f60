/*
 * Converts a rule set into a Windows Workflow Foundation RuleSet that can run against a working
 * memory. Preprocess rules are converted first, so they come before the ordinary rules.
 * Decision-table rules are expanded into one rule for each generated rule object. Each rule is
 * named from the running count of rules already added. One RuleParser, built for the working
 * memory's type, parses every rule's condition and action strings. A rule that fails to parse, or
 * is of an unhandled type, is logged when a log is set and dropped, while the rest are kept.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Workflow.Activities.Rules;


namespace NorbeVex.Rules.Execution
{
    using NorbeVex.Rules.Core;

    /// <summary>
    /// Holds only an optional log; with a null log, all tracing and error logging is skipped.
    /// </summary>
    class WFRuleConverterService
    {
        public LogSession Log { get; set; }

        public WFRuleConverterService(LogSession log = null)
        {
            this.Log = log;
        }

        /// <summary>
        /// Returns null for a null or empty rule set, even if it has preprocess rules. rulesetBase
        /// must be a Ruleset, since its Identifier.Code is read through a cast that throws
        /// otherwise.
        /// </summary>
        public RuleSet GetExecutionModel(ExecutionContext context, RulesetBase rulesetBase)
        {
            if (rulesetBase == null || rulesetBase.Count == 0)
            {
                return null;
            }

            RuleSet rs = new RuleSet();
            System.Workflow.Activities.Rules.Rule rule = null;
            // One parser is built here and shared by every rule. It is typed on the working
            // memory's runtime type and given this rule set's code.
            RuleParser p = new RuleParser(context.WorkingMemory.GetType(), context, ((Ruleset)rulesetBase).Identifier.Code);

            // Process PreProcess Rules and add then as Top) rules
            if (rulesetBase.RulesToPreProcess != null && rulesetBase.RulesToPreProcess.Count > 0)
            {
                foreach (var preProcessRule in rulesetBase.RulesToPreProcess)
                {
                    // Names come from the current count, so they have no gaps: two parsed
                    // preprocess rules become PR0 and PR1. A rule that fails leaves its number to
                    // the next one.
                    rule = PopulateRuleObject(p, preProcessRule, string.Format("PR{0}", rs.Rules.Count));
                    if (rule != null)
                    {
                        rs.Rules.Add(rule);
                    }
                }

                if (Log != null && rs.Rules.Count > 0)
                {
                    Log.SpecialInfoTrace("Populated {0} preprocess rules...", rs.Rules.Count);
                }
            }

            foreach (var r in rulesetBase)
            {
                if (r is IDecisionTableRule)
                {
                    // A decision table yields its rule objects for the current execution mode and
                    // working memory, and each one becomes a separate rule.
                    foreach (var expandedRule in ((IDecisionTableRule)r).ToRuleObjects(context.ExecutionMode, context.WorkingMemory))
                    {
                        // Ordinary rules continue the same count, so after PR0 and PR1 the first
                        // one is named R2, not R0.
                        rule = PopulateRuleObject(p, expandedRule, string.Format("R{0}", rs.Rules.Count));
                        if (rule != null)
                        {
                            rs.Rules.Add(rule);
                        }
                    }

                    // The table itself is not converted as a rule; only its expanded rules are.
                    continue;
                }

                rule = PopulateRuleObject(p, r, string.Format("R{0}", rs.Rules.Count));
                if (rule != null)
                {
                    rs.Rules.Add(rule);
                }
            }

            if (Log != null)
            {
                Log.SpecialInfoTrace("Populated {0} rules...", rs.Rules.Count);
            }

            return rs;
        }

        

        #region Private methods
        /// <summary>
        /// Picks the conversion by the rule's runtime type, and the first test that matches wins.
        /// Any other type gives null, which callers skip. Named rules are traced by name, others by
        /// type and reference code.
        /// </summary>
        private System.Workflow.Activities.Rules.Rule PopulateRuleObject(RuleParser p, IRule r, string ruleName)
        {
            if (r is INamedRule)
            {
                if (Log != null)
                {
                    Log.SpecialInfoTrace("Start Parsing Name Rule: {0}", ((INamedRule)r).Name);
                }
            }
            else if (Log != null)
            {
                Log.SpecialInfoTrace("Start Parsing Rule [type: {0}, ref code: {1}]", r.GetType().ToString(), r.ReferenceCode);
            }

            if (r is ConditionActionRule)
            {
                return PopulateCARule(p, r, ruleName);
            }
            else if (r is ConditionDefaultActionRule)
            {
                return PopulateCDARule(p, r, ruleName);
            }
            else if (r is ConditionRule)
            {
                return PopulateCondnRule(p, r, ruleName);
            }

            return null;
        }

        /// <summary>
        /// Builds a rule with then-actions and optional else-actions. Any parser exception drops
        /// the whole rule, not just the failing part, so a rule is returned only when its condition
        /// and all of its actions parse.
        /// </summary>
        private System.Workflow.Activities.Rules.Rule PopulateCARule(RuleParser p, IRule r, string ruleName)
        {
            System.Workflow.Activities.Rules.Rule rule = new System.Workflow.Activities.Rules.Rule(ruleName);
            // With Never, the engine does not re-evaluate this rule after it has run its actions,
            // even when later rules change facts it reads.
            rule.ReevaluationBehavior = RuleReevaluationBehavior.Never;
            string ruleString = null;
            ConditionActionRule ca = (ConditionActionRule)r;
            ruleString = ca.Conditions.ToRuleString();
            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing Conditions = {0}", ruleString);
            }

            try
            {
                // ParseCondition turns the rendered condition string into the rule's condition; a
                // throw here logs the error and gives null.
                rule.Condition = p.ParseCondition(ruleString);
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                return null;
            }
            
            ruleString = ca.ThenActions.ToRuleString();
            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing ThenActions = {0}", ruleString);
            }

            RuleAction[] actions = null;
            try
            {
                actions = p.ParseStatementList(ruleString).ToArray();
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                return null;
            }

            // Actions are added in the order the parser returned them.
            foreach (var a in actions)
            {
                rule.ThenActions.Add(a);
            }

            // Else actions are optional. A null or empty list, or one that renders to an empty
            // string, leaves ElseActions empty.
            if (ca.ElseActions != null && ca.ElseActions.Count > 0)
            {
                ruleString = ca.ElseActions.ToRuleString();
                if (!string.IsNullOrEmpty(ruleString))
                {
                    if (Log != null)
                    {
                        Log.SpecialInfoTrace("Parsing ElseActions = {0}", ruleString);
                    }

                    actions = null;
                    try
                    {
                        actions = p.ParseStatementList(ruleString).ToArray();
                    }
                    catch (Exception ex)
                    {
                        if (Log != null)
                        {
                            Log.Exception(ex);
                        }

                        // A failed else branch drops the rule even though its condition and
                        // then-actions parsed.
                        return null;
                    }
                    foreach (var a in actions)
                    {
                        rule.ElseActions.Add(a);
                    }
                }
            }

            return rule;
        }

        /// <summary>
        /// Converts the same way as the condition-action case, but with a single action list placed
        /// in ThenActions and no else branch.
        /// </summary>
        private System.Workflow.Activities.Rules.Rule PopulateCDARule(RuleParser p, IRule r, string ruleName)
        {
            System.Workflow.Activities.Rules.Rule rule = new System.Workflow.Activities.Rules.Rule(ruleName);
            // As in PopulateCARule, the rule is not re-evaluated after it has run its actions.
            rule.ReevaluationBehavior = RuleReevaluationBehavior.Never;
            string ruleString = null;
            ConditionDefaultActionRule cda = (ConditionDefaultActionRule)r;
            ruleString = cda.Conditions.ToRuleString();

            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing Conditions = {0}", ruleString);
            }

            try
            {
                rule.Condition = p.ParseCondition(ruleString);
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                return null;
            }

            ruleString = cda.Actions.ToRuleString();

            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing Actions = {0}", ruleString);
            }

            RuleAction[] actions = null;
            try
            {
                actions = p.ParseStatementList(ruleString).ToArray();
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                // An action that fails to parse drops the rule even though its condition parsed.
                return null;
            }

            foreach (var a in actions)
            {
                rule.ThenActions.Add(a);
            }

            return rule;
        }

        /// <summary>
        /// Converts a condition rule: its Actions become the then-actions, and there is no else
        /// branch. Either parse failure gives null.
        /// </summary>
        private System.Workflow.Activities.Rules.Rule PopulateCondnRule(RuleParser p, IRule r, string ruleName)
        {
            System.Workflow.Activities.Rules.Rule rule = new System.Workflow.Activities.Rules.Rule(ruleName);
            // Re-evaluation is turned off here too, so all three conversions give rules that
            // behave alike under forward chaining.
            rule.ReevaluationBehavior = RuleReevaluationBehavior.Never;
            string ruleString = null;
            ConditionRule c = (ConditionRule)r;
            ruleString = c.Conditions.ToRuleString();

            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing Conditions = {0}", ruleString);
            }

            try
            {
                rule.Condition = p.ParseCondition(ruleString);
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                return null;
            }

            ruleString = c.Actions.ToRuleString();

            if (Log != null)
            {
                Log.SpecialInfoTrace("Parsing Actions = {0}", ruleString);
            }

            RuleAction[] actions = null;
            try
            {
                // A failure here drops the rule even though its condition parsed.
                actions = p.ParseStatementList(ruleString).ToArray();
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex);
                }

                return null;
            }

            foreach (var a in actions)
            {
                rule.ThenActions.Add(a);
            }
            return rule;
        } 
        #endregion
    }
}
