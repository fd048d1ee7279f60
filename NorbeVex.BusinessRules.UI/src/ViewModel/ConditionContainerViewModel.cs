/*
 * Exposes a rule's condition list to the view as condition models, together with a negation flag
 * and a helper view model for the logical operator that joins conditions. The container shares the
 * caller's list object, adds and removes conditions in it as the view changes, and guarantees at
 * least one editable condition. LogicalOpViewModel reads and writes the operator on a condition
 * model and mirrors it as text for display.
 */
using System.Collections.ObjectModel;
using NorbeVex.BusinessRules.UI.Models;
using System.ComponentModel.Composition;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.BusinessRules.UI.RuleServiceReference;
using NorbeVex.Rules.Core;
using System.Windows.Controls;
using System.Linq;
using GalaSoft.MvvmLight;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    [Export]
    public class ConditionContainerViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        RuleConditionList ruleConditionList;

        public ConditionContainerViewModel()
            : this(null)
        {
        }

        public ConditionContainerViewModel(RuleConditionList ruleConditionList)
        {
            this.ruleConditionList = ruleConditionList;

            Conditions = new ObservableCollection<ConditionModel>();

            if (this.ruleConditionList == null)
            {
                this.ruleConditionList = new RuleConditionList();
            }

            if (this.ruleConditionList.Count == 0)
            {
                this.ruleConditionList.Add(new VariableLogicalCondition());
            }

            // Only VariableLogicalCondition entries get a model; other condition types stay in the
            // rule list untouched but are not shown.
            foreach (var item in this.ruleConditionList)
            {
                if (item is VariableLogicalCondition)
                {
                    var conditionModel = new ConditionModel(item as VariableLogicalCondition)
                    {
                    };
                    Conditions.Add(conditionModel);
                }
            }

            // Reached when the list held only other condition types, so a default condition is
            // added to both lists to keep one editable row.
            if (Conditions.Count == 0)
            {
                var defaultCondition = new VariableLogicalCondition();
                this.ruleConditionList.Add(defaultCondition);
                Conditions.Add(new ConditionModel(defaultCondition));
            }
        }

        public bool IsNot
        {
            // Reads and writes the flag on the shared list itself, so there is no separate copy to
            // keep in sync.
            get { return ruleConditionList.isNot; }
            set
            {
                ruleConditionList.isNot = value;
                RaisePropertyChanged("IsNot");
            }
        }

        ObservableCollection<ConditionModel> _conditions;
        public ObservableCollection<ConditionModel> Conditions
        {
            get
            {
                return _conditions;
            }
            set
            {
                _conditions = value;
                RaisePropertyChanged(() => Conditions);
            }
        }

        public ConditionModel AddNewCondition(ConditionModel item)
        {
            var newCondition = new VariableLogicalCondition();
            // The new condition is always appended to the rule list, while the view inserts it
            // before item, so the two orders can differ. With A, B and item B, the view shows A,
            // new, B but the list holds A, B, new.
            ruleConditionList.Add(newCondition);
            var conditionModel = new ConditionModel(newCondition);

            var i = Conditions.IndexOf(item);
            if (i >= 0)
            {
                Conditions.Insert(i, conditionModel);
            }
            else
            {
                Conditions.Add(conditionModel);
            }
            return conditionModel;
        }

        public void DeleteCondition(ConditionModel item)
        {
            if (Conditions.Contains(item))
            {
                Conditions.Remove(item);
                ruleConditionList.Remove(item.Model);
            }
        }
    }

    public class LogicalOpViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public ConditionModel ConditionModel { get; set; }
                
        public LogicalOperator LogicalOp
        {
            get { return ConditionModel.LogicalOperator; }
            set
            {
                ConditionModel.LogicalOperator = value;
                RaisePropertyChanged(() => LogicalOp);
                // Operator mirrors the enum as text and is refreshed after every change made
                // through LogicalOp; setting Operator directly does not touch the model.
                Operator = ConditionModel.LogicalOperator.ToString();
            }
        }

        string _operator;
        public string Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
                RaisePropertyChanged(() => Operator);
            }
        }

        public LogicalOpViewModel(ConditionModel conditionModel)
        {
            ConditionModel = conditionModel;
            if (ConditionModel != null)
            {
                // A condition without an operator is set to And here, which changes the underlying
                // model as soon as this view model is built.
                if (ConditionModel.LogicalOperator == LogicalOperator.None)
                    ConditionModel.LogicalOperator = LogicalOperator.And;

                Operator = ConditionModel.LogicalOperator.ToString();
            }
            else
            {
                Operator = LogicalOperator.And.ToString();
            }
        }
    }
}
