/*
 * Holds the if-then-else rules of one ruleset, chosen by TenantId and RuleName, in two linked
 * lists. ConditionActionRules holds the rule objects that get saved, and IfThenElseList holds
 * display rows built from them and tied to them by ReferenceCode. LoadRuleSet loads the variables
 * first and then the ruleset XML, and reports through its callback; a failure at either step
 * clears both lists. SaveRuleSet copies the rule objects into RuleSet, sends them as XML, rebuilds
 * the rows and sends a DialogMessage with the token "SaveIfThen". The [Export] lets Locator obtain
 * an instance through MEF.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.BusinessRules.UI.Services;
using System.Globalization;
using NorbeVex.BusinessRules.UI.RuleServiceReference;
using RuleContext = NorbeVex.BusinessRules.UI.RuleServiceReference.RuleContext;
using ScreenContext = NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenContext;
using ScreenType = NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenType;
using GalaSoft.MvvmLight.Messaging;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    [Export]
    public class IfThenElseRuleViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Created on the first read of SaveCommand and reused after that.
        /// </summary>
        RelayCommand _saveCommand;
        ObservableCollection<IfThenElseModel> _ifThenElseList;
        ObservableCollection<IRuleVariable> _variables;

        #endregion

        #region Properties

        /// <summary>
        /// TenantId and RuleName must both be non-empty for LoadRuleSet to call the service. They
        /// also stamp the saved ruleset identifier, and RuleName appears in the save dialog
        /// caption.
        /// </summary>
        public string TenantId { get; set; }
        public string RuleName { get; set; }
        public string WCFURL { get; set; }

        /// <summary>
        /// Stays null until a successful parse or the first save. A failed load leaves the previous
        /// value in place, and a parse that does not yield a Ruleset sets it to null.
        /// </summary>
        public Ruleset RuleSet { get; private set; }

        #endregion

        #region Constructor


        public IfThenElseRuleViewModel()
        {
            // Both lists start empty, so the Clear, Add and Insert calls elsewhere work before any
            // load.
            IfThenElseList = new ObservableCollection<IfThenElseModel>();
            ConditionActionRules = new List<ConditionActionRule>();
        }

        #endregion        

        #region Methods

        #region Variable Related

        /// <summary>
        /// Asks the service for variables through a decision-table screen context in add mode, with
        /// RuleName as both the screen name and the ruleset code. Variables is always replaced by a
        /// new collection, and the callback reports whether the service returned a list.
        /// </summary>
        void LoadVariables(Action<bool> varCallback)
        {
            ScreenContext context = new ScreenContext()
            {
                IsAddMode = true,
                IsNamedRule = false,
                IsTransposedScreen = false,
                ScreenName = this.RuleName,
                ScreenType = ScreenType.DecisionTable,
                RuleContext = new RuleContext()
                {
                    TenantId = this.TenantId,
                    RulesetCode = this.RuleName
                }
            };
            ServiceProxy.GetVariablesList(context, variables =>
            {
                // A null result counts as failure but still leaves Variables as an empty
                // collection rather than null.
                if (variables != null)
                    Variables = new ObservableCollection<IRuleVariable>(variables);
                else
                    Variables = new ObservableCollection<IRuleVariable>();

                varCallback(variables != null);
            });            
            
        }

        #endregion
        
        #region Rule Related

        /// <summary>
        /// Loads the rule set.
        /// </summary>
        public void LoadRuleSet(Action<bool, Exception> callback)
        {
            // Without both keys no service call is made: the lists are cleared and the callback
            // runs at once with (false, null).
            if (string.IsNullOrEmpty(TenantId) || string.IsNullOrEmpty(RuleName))
            {
                IfThenElseList.Clear();
                ConditionActionRules.Clear();
                callback(false, null);
                return;
            }

            // The ruleset is requested only after the variables load succeeds. A failed variable
            // load ends with (false, null) and no ruleset request.
            this.LoadVariables(
                loaded =>
                {
                    if (!loaded)
                    {
                        this.IfThenElseList.Clear();
                        this.ConditionActionRules.Clear();
                        callback(false, null);
                    }
                    else
                        ServiceProxy.GetRuleSet(this.TenantId, this.RuleName, (xml, ex) =>
                    {
                        // Empty or null XML counts as failure, and the service's exception, which
                        // may be null, is passed on.
                        if (!string.IsNullOrEmpty(xml))
                        {
                            // The as cast gives null when the XML describes something other than a
                            // Ruleset. That case falls through to the else branch, clears both
                            // lists and still reports true.
                            RuleSet = NorbeVex.Rules.Utils.XmlRepresentation.FromXML(xml) as Ruleset;

                            if (RuleSet != null && RuleSet.Count > 0)
                            {
                                IfThenElseList.Clear();
                                ConditionActionRules.Clear();

                                foreach (var r in RuleSet)
                                {
                                    var cARule = r as ConditionActionRule;

                                    // Only ConditionActionRules with a non-empty ReferenceCode are
                                    // kept. SaveRuleSet refills RuleSet from this list, so any
                                    // other entries of the loaded ruleset are left out of the next
                                    // save.
                                    if (cARule != null && !string.IsNullOrEmpty(cARule.ReferenceCode))
                                    {
                                        AddToDisplayList(cARule);

                                        ConditionActionRules.Add(cARule);
                                    }
                                }
                            }
                            else
                            {
                                IfThenElseList.Clear();
                                ConditionActionRules.Clear();
                            }

                            // Reports success even when the ruleset held no rules.
                            callback(true, null);
                        }
                        else
                        {
                            IfThenElseList.Clear();
                            ConditionActionRules.Clear();
                            callback(false, ex);
                        }
                    });
                });
        }

        /// <summary>
        /// Reloads this instance and repopulate the view.
        /// </summary>
        public void Reload()
        {
            // Rows are rebuilt in the order of ConditionActionRules, so changes made to rule
            // objects or to that list reach the display only through this call.
            if (ConditionActionRules != null)
            {
                IfThenElseList.Clear();

                foreach (ConditionActionRule cARule in ConditionActionRules)
                {
                    AddToDisplayList(cARule);
                }
            }
        }

        /// <summary>
        /// Builds one row per rule. Conditions, then-actions and else-actions each give a ToString
        /// text and a ToRuleString text. A null part leaves its two row fields unset, and
        /// ReferenceCode is copied so the row can find its rule again.
        /// </summary>
        private void AddToDisplayList(ConditionActionRule conditionActionRule)
        {
            IfThenElseModel ifThenElse = new IfThenElseModel();

            ifThenElse.ReferenceCode = conditionActionRule.ReferenceCode;

            if (conditionActionRule.Conditions != null)
            {
                
                ifThenElse.Condition = conditionActionRule.Conditions.ToString();
                ifThenElse.RuleStringCondition = conditionActionRule.Conditions.ToRuleString();
            }


            if (conditionActionRule.ThenActions != null)
            {
                ifThenElse.ThenAction = conditionActionRule.ThenActions.ToString();
                ifThenElse.RuleStringThenAction = conditionActionRule.ThenActions.ToRuleString();
            }


            if (conditionActionRule.ElseActions != null)
            {
                ifThenElse.ElseAction = conditionActionRule.ElseActions.ToString();
                ifThenElse.RuleStringElseAction = conditionActionRule.ElseActions.ToRuleString();
            }

            IfThenElseList.Add(ifThenElse);
        }

        /// <summary>
        /// Saves the rule set.
        /// </summary>
        public void SaveRuleSet()
        {
            // Saving without a loaded ruleset creates one with a fresh identifier; the code and
            // tenant are set on it just below.
            if (RuleSet == null)
            {
                RuleSet = new Ruleset();
                RuleSet.Identifier = new RulesetIdentifier();
            }

            RuleSet.Identifier.Code = RuleName;
            RuleSet.Identifier.TenantId = TenantId;

            // After the clear and refill, RuleSet holds exactly the entries of
            // ConditionActionRules. Rules removed through RemoveCondtionActionRow therefore
            // disappear from the saved XML.
            RuleSet.Clear();

            foreach (var ca in ConditionActionRules)
            {
                RuleSet.Add(ca);
            }

            string ruleXml = NorbeVex.Rules.Utils.XmlRepresentation.ToXML(RuleSet);
            // The callback reloads the rows whatever the outcome. The message is sent with the
            // token "SaveIfThen", so only recipients registered with that token receive it.
            ServiceProxy.SaveRuleSet(TenantId, RuleName, ruleXml, success =>
                {
                    Reload();

                    // Show message.
                    DialogMessage saveMessage = new DialogMessage(success ? "Rule Saved Successfully!" : "Error while saving rule!", r => { });
                    saveMessage.Caption = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", success ? "Success" : "Error", RuleName);

                    Messenger.Default.Send<DialogMessage>(saveMessage, "SaveIfThen");
                });
        }

        public RelayCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand(() => SaveRuleSet(), () => true);

                return _saveCommand;
            }
        }

        /// <summary>
        /// Each row in IfThenElseList is paired with the first entry here that has the same
        /// ReferenceCode. Reload does nothing when this is null.
        /// </summary>
        public List<ConditionActionRule> ConditionActionRules { get;  set; }

        public ObservableCollection<IfThenElseModel> IfThenElseList
        {
            get
            {
                return _ifThenElseList;
            }
            set
            {
                _ifThenElseList = value;
                // The constructor also goes through this setter, so views bound to IfThenElseList
                // pick up a replaced collection.
                RaisePropertyChanged(() => IfThenElseList);
            }
        }

        /// <summary>
        /// Gets the vaiable.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <returns></returns>
        
        public IRuleVariable GetVaiable(string variableName)
        {
            // A null or empty variable list gives null without a search.
            if (Variables == null || Variables.Count == 0)
                return null;

            var variables = from v in Variables
                            where v.Name == variableName
                            select v;

            // Names are compared with string ==, which is exact and case-sensitive. With duplicate
            // names the first in list order wins, and no match gives null.
            return variables.Count() > 0 ? variables.First() : null;
        }

        #endregion

        #region DT Related

        /// <summary>
        /// Gets or sets the variables.
        /// </summary>
        /// <value>
        /// The variables.
        /// </value>
        public ObservableCollection<IRuleVariable> Variables
        {
            get
            {
                return _variables;
            }
            set
            {
                _variables = value;
                // LoadVariables replaces the whole collection each time, so this notification is
                // what tells bound views about new variables.
                RaisePropertyChanged(() => Variables);
            }
        }

        /// <summary>
        /// Creates a new condition action rule.
        /// </summary>
        public ConditionActionRule NewCARule(IfThenElseModel item)
        {           
            // With a null item the new rule is appended. Otherwise it goes before the rule
            // matching the row's ReferenceCode: for rules A, B, C and the row of B, the result is
            // A, new, B, C. If the row is not in IfThenElseList or no rule matches, the rule is
            // returned without being added. IfThenElseList itself is not changed here.
            ConditionActionRule rule = new ConditionActionRule();

            // Check for insertion before the specified model
            if (item != null)
            {
                int index = this.IfThenElseList.IndexOf(item);

                if (index >= 0)
                {
                    // With duplicate codes the first matching rule decides the insert position.
                    var preItem = this.ConditionActionRules.Where(c => c.ReferenceCode == item.ReferenceCode);

                    if (preItem != null && preItem.Count() > 0)
                    {
                        this.ConditionActionRules.Insert(this.ConditionActionRules.IndexOf(preItem.First()), rule);
                    }
                }
            }
            else
            {
                this.ConditionActionRules.Add(rule);
            }

            return rule;
        }

        /// <summary>
        /// Gets the CA rule.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public ConditionActionRule GetCARule(IfThenElseModel item)
        {
            if (item != null)
            {
                // Gives the first rule whose ReferenceCode equals the row's, or null for a null
                // row or no match.
                var preItem = this.ConditionActionRules.Where(c => c.ReferenceCode == item.ReferenceCode);

                if (preItem != null && preItem.Count() > 0)
                {
                    return preItem.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the condtion action row.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveCondtionActionRow(IfThenElseModel item)
        {
            // Rows without a ReferenceCode are ignored. Otherwise every rule sharing that code is
            // removed, together with this one row.
            if (item != null && !string.IsNullOrEmpty(item.ReferenceCode))
            {
                this.ConditionActionRules.RemoveAll(r => r.ReferenceCode == item.ReferenceCode);
                this.IfThenElseList.Remove(item);
            }
        }

        #endregion

        #endregion
    }
}
