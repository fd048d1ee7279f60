/*
 * Shows one row per condition of a ConditionContainerViewModel DataContext. Each row pairs a
 * SingleCondition editor with a ConditionPopupControl whose LogicalOpViewModel wraps that
 * condition. The popup's Add and Delete buttons broadcast that view model through the MvvmLight
 * messenger. Every container registered for those tokens receives it, but only the container whose
 * _controls map holds that instance acts. Rows are rebuilt on each DataContext change, and the
 * messenger registrations are dropped when the control unloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using NorbeVex.BusinessRules.UI.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using NorbeVex.BusinessRules.UI.Models;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class ConditionContainer : UserControl
    {
        internal Grid LayoutRoot;
        internal StackPanel ContentStackPanel;
        private bool _contentLoaded;

        /// <summary>
        /// Maps each row's LogicalOpViewModel instance to the panel holding that row. A messenger
        /// payload can then be matched to this container and its panel found for removal.
        /// </summary>
        private Dictionary<LogicalOpViewModel,
            StackPanel> _controls = new Dictionary<LogicalOpViewModel, StackPanel>();

        public ConditionContainer()
        {
            InitializeComponent();
            this.Unloaded += new RoutedEventHandler(ConditionContainer_Unloaded);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ConditionContainer_DataContextChanged);
        }

        void ConditionContainer_Unloaded(object sender, RoutedEventArgs e)
        {
           // Messages sent after unload no longer reach this instance.
           this.UnRegisterEvents();
        }

        private void UnRegisterEvents()
        {
            // Removes this control's handlers registered under each token. DataContextChanged
            // calls it before registering again.
            Messenger.Default.Unregister<LogicalOpViewModel>(this, "Add",null);
            Messenger.Default.Unregister<LogicalOpViewModel>(this, "Delete",null);
        }

        /// <summary>
        /// Builds one row per existing condition. The rows built for the previous DataContext are
        /// removed first. Unregistering before
        /// registering keeps a single handler per token.
        /// </summary>
        void ConditionContainer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            foreach (StackPanel panel in _controls.Values)
            {
                this.ContentStackPanel.Children.Remove(panel);
            }
            _controls.Clear();
            // A DataContext of another type, or one with null Conditions, leaves the container
            // empty. The messenger handlers are still registered below.
            if (this.DataContext != null && this.DataContext is ConditionContainerViewModel &&
                (this.DataContext as ConditionContainerViewModel).Conditions != null)
            {
                foreach (ConditionModel item in (this.DataContext as ConditionContainerViewModel).Conditions)
                {
                    AddConditionControl(item);
                }
            }
            UnRegisterEvents();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
           // Adds the condition returned by AddNewCondition for the sender's condition. Its row is
           // always appended after all existing rows in ContentStackPanel.
           Messenger.Default.Register<LogicalOpViewModel>(this, "Add", item =>
            {
                ConditionContainerViewModel conditionContainer =
                    this.DataContext as ConditionContainerViewModel;

                // Runs only when this container built the sender's row.
                if (conditionContainer == null || !_controls.ContainsKey(item))
                {
                    return;
                }

                // Create new item
                ConditionModel newItem = conditionContainer.AddNewCondition(item.ConditionModel);
                this.AddConditionControl(newItem);
              });
            
           Messenger.Default.Register<LogicalOpViewModel>(this, "Delete", item =>
           {
                ConditionContainerViewModel conditionContainer =
                    this.DataContext as ConditionContainerViewModel;
                // Deletes the sender's condition from the view model and removes its panel from
                // the screen. When Conditions is already empty, the message does nothing.
                if (_controls.ContainsKey(item) && conditionContainer.Conditions.Count > 0)
                {
                    conditionContainer.DeleteCondition(item.ConditionModel);
                    this.ContentStackPanel.Children.Remove(_controls[item]);
                }
            });
        }

        private void AddConditionControl(ConditionModel item)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Vertical;
            stackPanel.Margin = new Thickness(0, 0, 3, 10);

            SingleCondition conditions = new SingleCondition();
            // Every row's variable combo shares the one Variables list of
            // IfThenElseRuleViewModelInstance, taken from the application-wide Locator resource.
            conditions.cmbVariables.ItemsSource = 
                (App.Current.Resources["Locator"] as ViewModel.Locator).IfThenElseRuleViewModelInstance.Variables;
            conditions.DataContext = item;
            stackPanel.Children.Add(conditions);

            ConditionPopupControl conditionPopup = new ConditionPopupControl();
            // A new view model per row. The popup sends this instance back, and it is the key that
            // identifies the row in _controls.
            LogicalOpViewModel logicalOpViewModel = new LogicalOpViewModel(item);
            conditionPopup.DataContext = logicalOpViewModel;
            stackPanel.Children.Add(conditionPopup);

            this.ContentStackPanel.Children.Add(stackPanel);
            _controls.Add(logicalOpViewModel, stackPanel);
        }

#region Assets
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/ConditionContainer.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.ContentStackPanel = ((StackPanel)(this.FindName("ContentStackPanel")));
        }
#endregion
    }
}
