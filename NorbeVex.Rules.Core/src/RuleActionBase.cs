/*
 * Base for rule actions: holds the IStorageModel representation, which both the public field and
 * the IRuleAction property read and write, and leaves logging and variable listing to subclasses.
 * ToRuleString defaults to ToString, which falls back to empty text when no representation is set.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public abstract class RuleActionBase : IRuleAction, ILoggable
    {
        public IStorageModel Representation;

        #region Default Constructors

        public RuleActionBase()
        {
        }


        public RuleActionBase(IStorageModel Representation)
        {
            this.Representation = Representation;
        }

        #endregion

        public override string ToString()
        {
            return (Representation != null) ? Representation.ToString() : "";
        }

        #region IRuleAction Members

        IStorageModel IRuleAction.Representation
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
