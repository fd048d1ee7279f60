/*
 * Runs rule flows for one tenant inside a RuleSandbox and carries the working memory those flows
 * read and write. Each constructor sets Sandbox and Context and then points vars at
 * Context.WorkingMemory, so values placed in vars are the same values the sandbox flows see.
 * ExecuteRuleFlow and HasVariablesFrom build a RuleFlowIdentifier stamped with the sandbox tenant
 * and pass it to the sandbox together with the shared Context. UpdateExtendedFieldsValue copies
 * values back out of working memory onto an entity's extended columns as strings.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.ServiceContracts;
using NorbeVex.Model.DataManagement;
using NorbeVex.Library;
using NorbeVex.Model.Configuration;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Model;
using NorbeVex.ServiceContracts.Configuration;


namespace NorbeVex.Rules.Execution
{
    public abstract class CommandBase
    {
        /// <summary>
        /// Set by the constructors to Context.WorkingMemory; assigning a new Context afterwards
        /// does not update this property.
        /// </summary>
        public WorkingMemory vars { get; set; }
        public RuleSandbox Sandbox { get; set; }
        public ExecutionContext Context { get; set; }
        public string TenantId
        {
            get
            {
                return Sandbox.TenantId;
            }
        }

        public CommandBase(RuleSandbox sb)
        {
            Sandbox = sb;
            // A new context gets logging turned on and an audit session keyed by the sandbox
            // tenant, so both must be set up before vars is read from it.
            Context = new ExecutionContext(sb);
            Context.EnableLogging = true;
            Context.Log = RuleAudit.GetSession(Sandbox.TenantId);
            vars = Context.WorkingMemory;
        }

        /// <summary>
        /// Reuses a context supplied by the caller, so its working memory and logging settings are
        /// shared with every other holder of that context; it must be non-null because
        /// WorkingMemory is read at once.
        /// </summary>
        public CommandBase(RuleSandbox sb, ExecutionContext context)
        {
            Sandbox = sb;
            Context = context;
            vars = Context.WorkingMemory;
        }

        /// <summary>
        /// The ruleset level is always Internal here, whereas HasVariablesFrom lets the caller
        /// choose it; an omitted groupCode is sent as an empty string.
        /// </summary>
        protected void ExecuteRuleFlow(FetchContext FetchContext, string Code, string groupCode = "")
        {
            RuleFlowIdentifier fl = new RuleFlowIdentifier();
            fl.Code = Code;
            fl.GroupCode = groupCode;
            fl.TenantId = Sandbox.TenantId;
            fl.RulesetLevel = RulesetLevel.Internal;

            Sandbox.ExecuteRuleFlow(Context, fl, FetchContext);

        }

        /// <summary>
        /// Only columns whose field identifier is a key in vars with a non-null value are
        /// overwritten; all other columns keep their current value. Example: vars holding F1 = 5
        /// and F2 = null changes only column F1, to "5".
        /// </summary>
        public void UpdateExtendedFieldsValue(BaseEntity entity)
        {
            // Set the Extended Fields
            if (entity == null || entity.ExtendedRow == null || entity.ExtendedRow.ExtendedEntityColumnValues == null || entity.ExtendedRow.ExtendedEntityColumnValues.Count == 0)
            {
                return;
            }

            IDataManagementService dataManagementService =
                (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            Dictionary<string, EntityFieldMetaData> extendedFields = dataManagementService.GetExtendedFields(entity.EntityIdentifier, Sandbox.TenantId);
            if (extendedFields == null)
            {
                return;
            }

            foreach (KeyValuePair<string, ExtendedEntityColumn> extendedColumn in entity.ExtendedRow.ExtendedEntityColumnValues)
            {
                if (vars.ContainsKey(extendedColumn.Value.EntityFieldIdentifier) && vars[extendedColumn.Value.EntityFieldIdentifier] != null)
                {
                    string typeid = string.Empty;
                    // A field that is absent from the metadata leaves typeid empty, which falls to
                    // the default case and stores value.ToString().
                    if (extendedFields.ContainsKey(extendedColumn.Value.EntityFieldIdentifier))
                    {
                        typeid = extendedFields[extendedColumn.Value.EntityFieldIdentifier].TypeID;
                    }

                    extendedColumn.Value.Value = GetFieldValue(typeid, vars[extendedColumn.Value.EntityFieldIdentifier]);
                }
            }
            
        }

        /// <summary>
        /// The caller has already ruled out a null value. For the type id matched below, the text
        /// is parsed as a DateTime: unparsable text gives null, otherwise the date is formatted
        /// with the configured format when one is set, and with the default ToString when it is
        /// not.
        /// </summary>
        private static string GetFieldValue(string typeid, object value)
        {
            switch (typeid)
            {
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    DateTime fieldValue;
                    if (!DateTime.TryParse(value.ToString(), out fieldValue))
                    {
                        return null;
                    }

                    if (!string.IsNullOrEmpty(ConfigHelper.ConfiguredDateTimeFormat))
                    {
                        return fieldValue.ToString(ConfigHelper.ConfiguredDateTimeFormat);
                    }

                    return fieldValue.ToString();
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Unlike ExecuteRuleFlow, the rule set code defaults to empty and the ruleset level can be
        /// chosen by the caller.
        /// </summary>
        protected bool HasVariablesFrom(string varSource, FetchContext fetchContext, string ruleSetCode = "", string groupCode = "", RulesetLevel level = RulesetLevel.Internal)
        {
            RuleFlowIdentifier fl = new RuleFlowIdentifier();
            fl.Code = ruleSetCode;
            fl.GroupCode = groupCode;
            fl.TenantId = Sandbox.TenantId;
            fl.RulesetLevel = level;

            return Sandbox.HasVariablesFrom(varSource, Context, fl, fetchContext);
        }


        protected void HandleFetchContext(FetchContext fc)
        {
        }
    }
}
