using NorbeVex.Rules.Utils;
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Marked for data contract serialization, so renaming members changes the wire format.
    /// </summary>
    [DataContract]
    public enum RulesetLevel
    {
        [EnumMember]
        ClientLevel,
        [EnumMember]
        PlanLevel,
        [EnumMember]
        PlanTypeLevel
    }

    [DataContract]
    public enum ScreenType
    {
        [EnumMember]
        DecisionTable,
        [EnumMember]
        ConditionAction
    }

    /// <summary>
    /// Has the three ruleset levels plus a level for the default ruleset.
    /// </summary>
    public enum FetchedRulesetLevel
    {
        ClientLevel,
        PlanLevel,
        PlanTypeLevel,
        DefaultRuleset,
    }

    public interface IExecutionRule
    {
        // Generally this will not take a parameter. 
        // But for now it needs to be there, since we need to pass downto an MergableObject
        RuleList ToRuleObjects(ExecutionMode mode, WorkingMemory wm);
    }

    public interface IRule : ILoggable
    {
        string ReferenceCode { get; }

        bool HasVariablesFrom(string source);
        RuleVariableList getVariablesUsed();

        void UpdateMetaDataFromContents();
        void UpdateReferredRule(INamedRule rule);

        /// <summary>
        /// Checks the before executing the rule to save into the namedruleslist...
        /// </summary>
        bool HasReferredRule(string referenceCode);
    }

    public interface INamedRule : IExecutionRule, IRule, ILoggable
    {
        string Name { get; }
    }

    public interface IConditionRule : IExecutionRule, IRule, ILoggable
    {
        RuleConditionList Conditions { get; }
    }
}
