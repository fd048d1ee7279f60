/*
 * Shows one editor per action of the ActionContainerViewModel in the data context, each a
 * SingleAction inside its own horizontal StackPanel in wrapPanel. _controls links every shown
 * action to its panel, so a data context change can remove the old editors and a delete can find
 * the right panel. New actions are made by the view model first and then given an editor: the
 * button asks for a non-generic action and the context menu item for a generic one. Each editor's
 * variable list comes from the IfThenElseRuleViewModel held by the application's "Locator"
 * resource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.BusinessRules.UI.ViewModel;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class ActionContainer : UserControl
    {
        /// <summary>
        /// Keys are the actions currently shown. Dictionary.Add throws if the same ActionModel is
        /// added twice, so each action may have only one editor.
        /// </summary>
        Dictionary<ActionModel, StackPanel> _controls = new Dictionary<ActionModel, StackPanel>();

        public ActionContainer()
        {
            InitializeComponent();
            // Editors are built in the handler, so each new data context replaces the whole set of
            // shown actions.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ActionContainer_DataContextChanged);
        }

        /// <summary>
        /// Existing actions are added as editors on every data context change; editors from a
        /// previous context are removed first.
        /// </summary>
        void ActionContainer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only panels this control added are removed; any other children of wrapPanel stay in
            // place.
            foreach (var panel in _controls.Values)
            {
                wrapPanel.Children.Remove(panel);
            }
            _controls.Clear();

            // A null data context, one of another type, or null Actions leaves the container empty
            // after the clear above.
            if (this.DataContext != null && this.DataContext is ActionContainerViewModel && (this.DataContext as ActionContainerViewModel).Actions != null)
            {
                foreach (var action in (this.DataContext as ActionContainerViewModel).Actions)
                {
                    AddActionControl(action);
                }
            }
        }

        private void DeleteActionControl(ActionModel item)
        {
            // Actions without an editor here are ignored, and the view model is not asked to
            // delete them.
            if (_controls.ContainsKey(item))
            {
                // Requires the data context to be an ActionContainerViewModel, since the result is
                // used without a null check.
                var ctx = this.DataContext as ActionContainerViewModel;
                ctx.DeleteAction(item);

                wrapPanel.Children.Remove(_controls[item]);
            }
        }

        private void AddNewActionControl(bool generic)
        {
            var ctx = this.DataContext as ActionContainerViewModel;
            ActionModel action =  ctx.AddNewAction(null, generic);

            AddActionControl(action);                                    
        }

        private void AddActionControl(ActionModel item)
        {
            StackPanel stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0,0,8,10)
            };

            SingleAction action = new SingleAction();
            // ItemsSource gets the collection instance present now, not a binding. LoadVariables
            // later replaces Variables with a new collection, and that new collection does not
            // reach editors built before it.
            action.cmbVariables.ItemsSource = (Application.Current.Resources["Locator"] as Locator).IfThenElseRuleViewModelInstance.Variables;
            action.DataContext = item;
            action.btnDelete.Click += (s, e) =>
            {
                // The key is the clicked button's DataContext. It matches item when the button
                // inherits the SingleAction's DataContext.
                DeleteActionControl((s as Button).DataContext as ActionModel);
            };

            stack.Children.Add(action);
            wrapPanel.Children.Add(stack);

            _controls.Add(item, stack);
        }

        private void btnAddAction_Click(object sender, RoutedEventArgs e)
        {
            AddNewActionControl(false);
        }

        private void btnShowCtxMenu_Click(object sender, RoutedEventArgs e)
        {
            // A left click opens the add menu in code.
            ctxMenu.IsOpen = true;
        }

        private void btnShowCtxMenu_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button release handled stops it from bubbling further up the tree.
            e.Handled = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item adds a generic action, while btnAddAction_Click adds a non-generic
            // one.
            AddNewActionControl(true);
        }
    }
}
