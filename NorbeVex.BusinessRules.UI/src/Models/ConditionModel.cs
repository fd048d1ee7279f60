/*
 * Wraps a VariableLogicalCondition so a WPF view can bind to it. Each bindable property reads from
 * or writes to the wrapped condition and raises change notifications, including for the computed
 * ConditionText. Building the wrapper or setting its variable runs InferOpAndValue. For a lookup
 * variable that method sets a default lookup value, and for any variable it rebuilds the Operators
 * list from the variable's type. Operator strings are converted to and from RelationalOperator
 * through UIUtil. Assigned values pass through InferAndGetValue, which resolves a lookup value to
 * the matching key of the current lookup variable.
 */
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using GalaSoft.MvvmLight;

namespace NorbeVex.BusinessRules.UI.Models
{
    /// <summary>
    /// Condition UI Model
    /// </summary>
    public class ConditionModel : ViewModelBase
    {
        /// <summary>
        /// The model
        /// </summary>
        private VariableLogicalCondition _model;
        /// <summary>
        /// Activity operators
        /// </summary>
        private ObservableCollection<String> _operators;
        /// <summary>
        /// Gets the condition text.
        /// </summary>
        /// <value>
        /// The condition text.
        /// </value>
        public String ConditionText
        {
            get
            {
                // Rebuilt from the model on every read; each setter that changes the model raises
                // a notification for this property so bound views fetch the new rule string.
                return this.Model.ToRuleString();
            }
        }
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public VariableLogicalCondition Model
        {
            get
            {
                return _model;
            }
            set
            {
                this._model = value;
                // A new model changes what every read-through property returns, so each of them is
                // notified after the field is replaced.
                RaisePropertyChanged(() => this.Model);
                RaisePropertyChanged(() => this.Value);
                RaisePropertyChanged(() => this.Variable);
                RaisePropertyChanged(() => this.Operator);
                RaisePropertyChanged(() => this.LogicalOperator);
                RaisePropertyChanged(() => this.ConditionText);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public ConditionModel(VariableLogicalCondition model)
        {
            // A null argument becomes an empty condition so the read-through getters have an
            // object to use. InferOpAndValue then fills Operators, which stays null until a
            // variable is present.
            this.Model = null == model ? new VariableLogicalCondition() : model;
            InferOpAndValue();
        }
        /// <summary>
        /// Gets or sets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        public IRuleVariable Variable
        {
            get
            {
                return this.Model.Variable;
            }
            set
            {
                // The cast yields null for any IRuleVariable that is not a Variable.
                // InferOpAndValue runs last so that the default value and the operator list match
                // the variable just stored.
                this.Model.Variable = value as Variable;
                RaisePropertyChanged(() => this.Variable);
                RaisePropertyChanged(() => this.VariableName);
                RaisePropertyChanged(() => this.ConditionText);
                InferOpAndValue();
            }
        }
        /// <summary>
        /// Infers the op and value.
        /// </summary>
        private void InferOpAndValue()
        {
            // With no variable nothing is inferred, and Operators keeps its previous list, or null
            // on first construction.
            if (null != this.Model && null != this.Model.Variable)
            {
                var lookupVar = this.Model.Variable as LookupVariable;

                if (lookupVar != null)
                {
                    // An existing lookup value is kept. Any other value is replaced by the
                    // variable's first key, so Keys needs at least one entry because First throws
                    // on an empty sequence. Assigning through the Value property also runs
                    // InferAndGetValue and raises change notifications.
                    if (!(this.Value is LookupValue))
                        this.Value = new LookupValue { Value = lookupVar.Keys.First() };
                }
                // Rebuilt on every variable change. The Operators setter also notifies Operator so
                // a bound selector re-reads the current choice against the new list.
                this.Operators = GetOperators(this.Model.Variable.Type);
            }
        }

        /// <summary>
        /// Gets the operators.
        /// </summary>
        /// <param name="variableType">Type of the variable.</param>
        /// <returns></returns>
        private ObservableCollection<String> GetOperators(VariableType variableType)
        {
            ObservableCollection<String> collection = new ObservableCollection<string>();
            // Int, Date and LOV get seven relational operators; String gets nine text operators;
            // Bool and any other type get only EqualTo and NotEqualTo.
            switch (variableType)
            {
                case VariableType.Int:
                case VariableType.Date:
                case VariableType.LOV:
                    {
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualTo));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.NotEqualTo));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.GreaterThan));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualToOrGreaterThan));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.LessThan));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualToOrLessThan));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Between));
                        break;
                    }
                case VariableType.String:
                    {
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualTo));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.NotEqualTo));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.StartsWith));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EndsWith));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Contains));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Like));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.NotLike));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Null));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Empty));
                        break;
                    }
                case VariableType.Bool:
                default:
                    {
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualTo));
                        collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.NotEqualTo));
                        break;
                    }
            }

            // LOV adds In after its seven shared operators, giving eight entries with In last.
            if (variableType == VariableType.LOV)
            {
                collection.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.In));
            }

            return collection;
        }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        public String Operator
        {
            get
            {
                // The model keeps the enum; the view sees the display string that UIUtil maps it
                // to.
                return UIUtil.GetRuleOperatorForRelationalOperator(this.Model.Operator);
            }
            set
            {
                // The reverse mapping turns the chosen display string back into the enum before
                // storing it.
                this.Model.Operator = UIUtil.GetRelationalOperatorForDisplayName(value);
                RaisePropertyChanged(() => this.Operator);
                RaisePropertyChanged(() => this.ConditionText);
            }
        }
        /// <summary>
        /// Gets or sets the operators.
        /// </summary>
        /// <value>
        /// The operators.
        /// </value>
        public ObservableCollection<String> Operators
        {
            get
            {
                return this._operators;
            }
            set
            {
                this._operators = value;
                RaisePropertyChanged(() => this.Operators);
                // The selected operator is re-announced so a bound selector matches it against the
                // replaced list.
                RaisePropertyChanged(() => this.Operator);
            }
        }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public IRuleValue Value
        {
            get
            {
                return this.Model.Value;
            }
            set
            {
                // The incoming value is normalized before it is stored, so the model may hold a
                // different instance from the one passed in.
                this.Model.Value = InferAndGetValue(value);
                RaisePropertyChanged(() => this.Value);
                RaisePropertyChanged(() => this.ConditionText);
            }
        }
        /// <summary>
        /// Infers the and get value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private IRuleValue InferAndGetValue(IRuleValue value)
        {
            LookupValue lookupValue = value as LookupValue;

            if (null != lookupValue)
            {
                // Only a lookup value paired with a lookup variable is rewritten; every other
                // combination falls through and is returned unchanged.
                if (null != this.Variable && this.Variable is LookupVariable)
                {
                    LookupVariable lookupVariable = this.Variable as LookupVariable;
                    // Matching is by key Name. For example, if a value's key is named A and Keys
                    // contains a key named A, the result is a new LookupValue holding the
                    // variable's own key instance instead of the caller's.
                    var lkpValues = lookupVariable.Keys.Where(x => x.Name == (lookupValue).Value.Name);
                    if (null != lkpValues && lkpValues.Count() > 0)
                    {
                        // If several keys share the name, the first in Keys order wins. If none
                        // match, control reaches the final return and the original value is kept.
                        return new LookupValue { Value = lkpValues.FirstOrDefault() };
                    }
                }
            }

            return value;
        }
        /// <summary>
        /// Gets or sets the logical operator.
        /// </summary>
        /// <value>
        /// The logical operator.
        /// </value>
        public LogicalOperator LogicalOperator
        {
            get
            {
                return this.Model.LogicalOperator;
            }
            set
            {
                // Only the connector to neighbouring conditions changes, so the operator list and
                // the value stay as they are.
                this.Model.LogicalOperator = value;
                RaisePropertyChanged(() => this.LogicalOperator);
                RaisePropertyChanged(() => this.ConditionText);
            }
        }
        /// <summary>
        /// Gets or sets the name of the variable.
        /// </summary>
        /// <value>
        /// The name of the variable.
        /// </value>
        public String VariableName
        {
            get
            {
                // An empty string stands in for a missing variable, so a bound text field shows
                // nothing instead of failing on null.
                return null != this.Variable ? this.Variable.Name : String.Empty;
            }
            set
            {
                RaisePropertyChanged(() => this.VariableName);
            }
        }
    }
}
