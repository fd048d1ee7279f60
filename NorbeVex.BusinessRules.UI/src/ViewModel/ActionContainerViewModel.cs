/*
 * Keeps an observable list of action models for the view in step with a rule's underlying action
 * list, so edits made through this view model also change that list. The constructor guarantees at
 * least one action and then wraps each action for display. AddNewAction and DeleteAction change
 * both lists together.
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
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using NorbeVex.BusinessRules.UI.Services;
using NorbeVex.Rules.Utils;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    [Export]
    public class ActionContainerViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// This is the same list object the caller passed in, not a copy, so inserts and removals
        /// made here are visible to whoever owns the rule.
        /// </summary>
        RuleActionList ruleActionList;

        public ActionContainerViewModel()
            : this(null)
        {
        }

        public ActionContainerViewModel(RuleActionList ruleActionList)
        {
            this.ruleActionList = ruleActionList;

            this.Actions = new ObservableCollection<ActionModel>();

            if (this.ruleActionList == null)
            {
                this.ruleActionList = new RuleActionList();
            }

            // An empty list gets one assignment action, so the editor always has a row to edit.
            if (this.ruleActionList.Count == 0)
            {
                this.ruleActionList.Add(new VariableAssignmentAction());
            }
            foreach (var act in this.ruleActionList)
            {
                this.Actions.Add(new ActionModel(act,false));
            }

            if (this.Actions.Count == 0)
            {
                var defaultCondition = new VariableAssignmentAction();
                this.ruleActionList.Add(defaultCondition);
                this.Actions.Add(new ActionModel(defaultCondition,false));
            }
        }

        ObservableCollection<ActionModel> _actions;
        public ObservableCollection<ActionModel> Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                _actions = value;
                RaisePropertyChanged(() => Actions);
            }
        }

        public ActionModel AddNewAction(ActionModel item, bool generic = false)
        {
            IRuleAction newAction = null;
            if (!generic)
                newAction = new VariableAssignmentAction();
            else
                newAction = new GenericAction();
            // The rule list is updated at the same position as the view so the orders stay aligned.
            var actionModel = new ActionModel(newAction,false);

            // A null or unknown item gives -1, and the new action is appended. Example: with
            // actions A, B, C and item B, i is 1 and both lists become A, new, B, C.
            var i = item != null ? Actions.IndexOf(item) : -1;
            if (i >= 0)
            {
                Actions.Insert(i, actionModel);
                ruleActionList.Insert(i, newAction);
            }
            else
            {
                Actions.Add(actionModel);
                ruleActionList.Add(newAction);
            }
            return actionModel;
        }

        public void DeleteAction(ActionModel item)
        {
            // Items that are not in the view are ignored; the rule list is updated by removing the
            // model that the item wraps.
            if (Actions.Contains(item))
            {
                Actions.Remove(item);
                ruleActionList.Remove(item.Model);
            }
        }
    }
}
