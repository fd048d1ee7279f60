/*
 * Base for rule conditions: stores the LogicalOperator and the IStorageModel representation as
 * public fields that the explicit IRuleCondition properties read and write, so both paths share
 * one value. Subclasses supply logging and variable listing, and ToRuleString falls back to
 * ToString.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public abstract class RuleConditionBase : IRuleCondition, ILoggable
    {
        public LogicalOperator LogicalOperator;
        public IStorageModel Representation;

        #region Default Constructors

        public RuleConditionBase()
        {
        }


        public RuleConditionBase(IStorageModel Representation)
        {
            this.Representation = Representation;
        }

        #endregion

        public override string ToString()
        {
            // Unlike RuleActionBase there is no null check, so Representation must be set before
            // this runs unless a subclass overrides it; the parameterless constructor leaves it
            // null.
            return Representation.ToString();
        }

        #region IRuleCondition Members


        LogicalOperator IRuleCondition.LogicalOperator
        {
            get
            {
                return LogicalOperator;
            }
            set
            {
                this.LogicalOperator = value;
            }
        }

        IStorageModel IRuleCondition.Representation
        {
            get
            {
                return Representation;
            }
            set
            {
                this.Representation = value;
            }
        }

        public virtual string ToRuleString()
        {
            return ToString();
        }

        #endregion

        #region ILoggable Members

        public abstract string ToHtmlLogString();
        public abstract string ToLogString();
        public abstract RuleVariableList getVariablesUsed();

        #endregion
    }
}
