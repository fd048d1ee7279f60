/*
 * Adapts a rule action for data binding in the action editor. The wrapped Model is either a
 * VariableAssignmentAction, whose variable, operator and value are exposed and kept consistent, or
 * a GenericAction edited as free rule text. Members meant for the other kind return null, empty or
 * default values and ignore writes, though they still raise change notifications. Setting a
 * variable runs InferValue, which resets the value to a fitting default and rebuilds the operator
 * list, so Variable should be set before Value and Operator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.BusinessRules.UI.Helpers;


namespace NorbeVex.BusinessRules.UI.Models
{
    /// <summary>
    /// Model for an action
    /// </summary>
    public class ActionModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until InferValue finds a variable on a variable-assignment action.
        /// </summary>
        private ObservableCollection<string> _operators;

        public string ActionText
        {
            get
            {
                // A generic action always renders its rule text. Any other model renders only once
                // it has a value, because Value is null both for non-assignment actions and for
                // assignments that have no value yet.
                if (Model is GenericAction || Value != null)
                {
                    return Model.ToRuleString();
                }
                return string.Empty;
            }
            set
            {
                if (Model is GenericAction)
                {
                    // A null or empty entry leaves the existing rule text in place, but the change
                    // notification is still raised.
                    if (!string.IsNullOrEmpty(value))
                    {
                        (Model as GenericAction).RuleText = value;
                    }
                }
                RaisePropertyChanged(() => ActionText);
            }
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public IRuleAction Model { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionModel" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="generic">if set to <c>true</c> [generic].</param>
        public ActionModel(IRuleAction model, bool generic = false)
        {
            // With no model given, a new empty action is created: a GenericAction when generic is
            // true, otherwise a VariableAssignmentAction. InferValue then fills in a default value
            // and the operators if a supplied model already has a variable.
            if (model != null)
            {
                Model = model;
            }
            else
            {
                if (generic)
                    Model = new GenericAction();
                else
                    Model = new VariableAssignmentAction();
            }
            InferValue();
        }

        public Visibility IsVariableAssignmentAction { get { return Model is VariableAssignmentAction ? Visibility.Visible : Visibility.Collapsed; } }

        public Visibility IsGenericAction { get { return Model is GenericAction ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// Gets or sets the variable.
        /// </summary>
        /// <value>The variable.</value>
        public IRuleVariable Variable
        {
            get
            {
                return Model is VariableAssignmentAction ? (Model as VariableAssignmentAction).Variable : null;
            }
            set
            {
                if (Model is VariableAssignmentAction)
                {
                    (Model as VariableAssignmentAction).Variable = value as Variable;
                    InferValue();
                }
                RaisePropertyChanged(() => Variable);
                RaisePropertyChanged(() => VariableName);
                RaisePropertyChanged(() => Value);
            }
        }

        private void InferValue()
        {
            if (Model != null && Model is VariableAssignmentAction)
            {
                if ((Model as VariableAssignmentAction).Variable != null)
                {
                    var variable = (Model as VariableAssignmentAction).Variable;
                    // For a lookup variable, an existing LookupValue is kept. Otherwise the first
                    // key becomes the value, so Keys must not be empty here.
                    if (variable is LookupVariable)
                    {
                        if (!(Value is LookupValue))
                            (Model as VariableAssignmentAction).Value = new LookupValue()
                            {
                                Value = ((Model as VariableAssignmentAction).Variable as LookupVariable).Keys.First()
                            };
                    }
                    else if (variable != null)
                    {
                        // For other variables, the default for the variable's value type replaces
                        // the current value when that value is null or of a different runtime
                        // type. Switching between two variables with the same value type therefore
                        // keeps the current value.
                        object defaultValue = ReflectionHelpers.GetDefaultForType(RuleVariableHellper.GetIRuleValueType(variable));
                        if (Value == null || defaultValue.GetType() != Value.GetType())
                            (Model as VariableAssignmentAction).Value = defaultValue as IRuleValue;
                    }
                    // The operator list is rebuilt from the variable's Type every time this path
                    // runs.
                    Operators = GetOperators((Variable as Variable).Type);
                }
            }
        }

        /// <summary>
        /// EqualTo is always offered, and Int variables also get Append, so an Int variable yields
        /// two entries and any other type yields one.
        /// </summary>
        private ObservableCollection<string> GetOperators(VariableType variableType)
        {
            var operators = new ObservableCollection<string>();
            operators.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualTo));

            if (variableType == VariableType.Int)
            {
                operators.Add(UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.Append));
            }
            return operators;
        }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public string Operator
        {
            get
            {
                if (Model is VariableAssignmentAction)
                {
                    // The enum is mapped to its display name, and non-assignment actions always
                    // report the EqualTo name.
                    return UIUtil.GetRuleOperatorForRelationalOperator((Model as VariableAssignmentAction).Operator);
                }
                else
                {
                    return UIUtil.GetRuleOperatorForRelationalOperator(RelationalOperator.EqualTo);
                }
            }
            set
            {
                if (Model is VariableAssignmentAction)
                {
                    (Model as VariableAssignmentAction).Operator = UIUtil.GetRelationalOperatorForDisplayName(value);
                }
                RaisePropertyChanged(() => Operator);
            }
        }

        public ObservableCollection<string> Operators
        {
            get
            {
                return _operators;
            }
            set
            {
                _operators = value;
                RaisePropertyChanged(() => Operators);
                // Raising Operator as well lets a bound selector pick the current operator again
                // once the list has been replaced.
                RaisePropertyChanged(() => Operator);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public IRuleValue Value
        {
            get
            {
                return Model is VariableAssignmentAction ? (Model as VariableAssignmentAction).Value : null;
            }
            set
            {
                if (Model is VariableAssignmentAction)
                    (Model as VariableAssignmentAction).Value = InferAndGetValue(value);
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// For a LookupValue on a lookup variable, returns a new LookupValue holding the first key
        /// in the variable's Keys whose Name equals the incoming value's Name. With no match, or
        /// for any other value, the argument is returned unchanged.
        /// </summary>
        private IRuleValue InferAndGetValue(IRuleValue value)
        {
            if (value is LookupValue)
            {
                if (Variable != null && Variable is LookupVariable)
                {
                    var matchingEntries = (Variable as LookupVariable).Keys.Where(x => x.Name == (value as LookupValue).Value.Name);
                    if (matchingEntries != null && matchingEntries.Count() > 0)
                    {
                        return new LookupValue()
                        {
                            Value = matchingEntries.FirstOrDefault()
                        };
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// The setter stores nothing and only raises the change notification; the name is always
        /// read from Variable.
        /// </summary>
        public string VariableName { get { return Variable != null ? Variable.Name : string.Empty; } set { RaisePropertyChanged(() => VariableName); } }
    }
}
