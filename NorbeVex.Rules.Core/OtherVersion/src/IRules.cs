/*
 * Declares the contracts the rule engine works through. They cover rulesets, a string-keyed
 * working memory, and conditions and actions that render rule strings and keep a storage
 * representation. Rule values convert to and from strings and substitute themselves into text
 * against a WorkingMemory, and a decision-table contract is implemented by DecisionTable.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public interface IRuleset
    {
        int Count { get; }
        bool HasVariablesFrom(string source);
    }

    public interface IWorkingMemory : IDataCache<object>
    {
        object this[string key] { get; set; }
        bool ContainsKey(string key);
    }

    public interface IRuleAction : ILoggable
    {
        RuleVariableList getVariablesUsed();
        string ToRuleString();
        IStorageModel Representation { get; set; }
    }

    public interface IRuleCondition : ILoggable
    {
        RuleVariableList getVariablesUsed();
        string ToRuleString();
        IStorageModel Representation { get; set; }
        LogicalOperator LogicalOperator { get; set; }
    }

    public interface ITrackedRuleValue : IRuleValue
    {
        void RegenerateChecksum();
    }

    public interface IRuleValueWithReference
    {
        string ReferenceCode { get; }
        string OldReferenceCode { get; }
        string ReplaceReferenceCode(string str);
        string ReplaceOldReferenceCode(string str);
    }

    public interface IRuleConditionWithOperator : IRuleCondition, ILoggable
    {
        RelationalOperator Operator { get; set; }
    }

    public interface IRuleValue : IFact
    {
        string ToString();
        string ToRuleString();
        /// <summary>
        /// DecisionTable.UpdateCell loads a column's default row value through this method and
        /// ignores the returned bool.
        /// </summary>
        bool FromString(string str);

        string ReplaceValue(string str, WorkingMemory wm);

        object GetValueInfo(string infoCode);
        object GetValueInfo(string infoCode, WorkingMemory wm);

        bool hasValidValue();

        string GetActionString(string variableName);
        string GetValueDumpActionString(string variableName);
    }

    public interface IRuleValueRange : IRuleValue, IFact
    {
        string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm);
    }

    public interface IDecisionTableRule
    {
        void UpdateDynamicColumns(IRuleVariable var);
        /// <summary>
        /// In DecisionTable, this produces one ConditionActionRule per row, with conditions and
        /// actions built from the row's cells.
        /// </summary>
        RuleList ToRuleObjects(ExecutionMode mode, WorkingMemory wm);
    }
}
