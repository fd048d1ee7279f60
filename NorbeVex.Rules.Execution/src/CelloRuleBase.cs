/*
 * Base for rule commands that fill a working memory from input objects, run a rule flow for one
 * rule set and copy the results back out. The constructor takes the rule set code from a
 * RuleSetAttribute on the concrete class. It also flattens each input's public properties into
 * vars, so the facts are in place before Execute runs the flow. FillResult then pushes vars back
 * into the given output objects. The XML helpers move vars to and from the rule set's variable
 * registry.
 */
using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;



namespace NorbeVex.Rules.Execution
{
    public abstract class CelloRuleBase : CommandBase
    {
        public string RuleSetCode { get; protected set; }
        public CelloRuleBase(RuleSandbox sb, params IRuleInput[] inputVars)
            : base(sb)
        {
            // inherit is true, so the attribute may sit on a base class. When several are
            // returned, only the first is used. Without one, RuleSetCode stays null unless a
            // subclass sets it.
            object[] attributes = this.GetType().GetCustomAttributes(typeof (RuleSetAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                RuleSetCode = ((RuleSetAttribute) attributes[0]).RuleSetCode;
            }

            this.PopulateInputVars(inputVars);
        }

        public virtual void Execute(IRuleResult outputObj)
        {
            this.ExecuteRuleFlow(null, RuleSetCode, "");
            // Results are written only after the flow finishes, so outputObj receives the final
            // working-memory values.
            this.FillResult(new object[] { outputObj });
        }

        public virtual void Execute()
        {
            this.ExecuteRuleFlow(null, RuleSetCode, "");
        }

        protected void PopulateInputVars(IRuleInput[] inputVars)
        {
            if (inputVars != null)
            {
                foreach (var inputObj in inputVars)
                {
                    this.PopulateVars(this.vars, inputObj);
                }
            }
        }

        public void FillResult(params object[] outputVariables)
        {
            if (outputVariables != null)
            {
                foreach (var outputObj in outputVariables)
                {
                    this.vars.UpdateObject(outputObj);
                }
            }
        }

        #region Private variables

        /// <summary>
        /// Only properties declared on the model's own type are read; inherited public properties
        /// are skipped. A non-framework property marked Expand is flattened into the same vars by
        /// recursion, so its members land under their own names and overwrite any earlier key with
        /// the same name. Properties marked Ignore are left out. A null model, or a null expanded
        /// value, adds nothing.
        /// </summary>
        protected void PopulateVars(IWorkingMemory vars, object model)
        {
            if (model == null)
            {
                return;
            }

            var props = model.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            if (props != null)
            {
                foreach (var p in props)
                {
                    if (!p.PropertyType.IsFrameWorkType()
                        && Attribute.IsDefined(p, typeof(ExpandAttribute)))
                    {
                        PopulateVars(vars, p.GetValue(model, null));
                    }
                    else if (!Attribute.IsDefined(p, typeof(IgnoreAttribute)))
                    {
                        vars[p.Name] = p.GetValue(model, null);
                    }
                }
            }
        }

        protected virtual void PopulateVarsFromXml(IWorkingMemory vars, string xml)
        {
            Guard.Null("vars", vars);
            Guard.NullOrEmpty("xml", xml);

            Dictionary<string, object> variableDict = XmlHelper.GetVariableAndValuesFromXml(xml);
            if (variableDict != null && variableDict.Count > 0)
            {
                foreach (var variableData in variableDict)
                {
                    // Keys already in vars win. XML values only fill gaps, so facts set from the
                    // inputs are not overwritten.
                    if (!vars.ContainsKey(variableData.Key))
                    {
                        vars[variableData.Key] = variableData.Value;
                    }
                }
            }
        }

        protected virtual string GetXmlFromVars(IWorkingMemory vars)
        {
            Guard.Null("vars", vars);

            // The as-cast gives null both when no registry exists and when the registry is not a
            // VariableRegistry. Either case throws BusinessRuleException.
            VariableRegistry variables = this.Sandbox.GetVariablesForRuleSet(this.RuleSetCode) as VariableRegistry;
            if (variables == null)
            {
                throw new BusinessRuleException(string.Format("No variables found for the RuleSetCode : {0}", this.RuleSetCode));
            }

            return variables.ToXml(vars);
        }

        #endregion
    }
}
