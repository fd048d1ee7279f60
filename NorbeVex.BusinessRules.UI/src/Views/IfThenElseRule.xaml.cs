/*
 * Page code-behind that lists a rule's condition/action rows in a data grid and passes grid and
 * menu actions to IfThenElseRuleViewModel. On arrival it registers for the "SaveIfThen" dialog
 * message and shows a busy state. After a short delay it fills TenantId, RuleName and WCFURL on
 * the UI thread and asks the view model to load the ruleset. Add and edit store a rule in
 * IfThenRuleContext.CurrentRule and then navigate to /AddEditIfThenElseRule. Save runs the view
 * model's SaveCommand, and the busy state ends when the save message arrives; leaving the page
 * drops that message registration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Windows.Input;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.BusinessRules.UI.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using NorbeVex.BusinessRules.UI.Services;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace NorbeVex.BusinessRules.UI.Views
{
    public partial class IfThenElseRule : Page
    {
        /// <summary>
        /// Time of the previous left-button release on the grid, used to detect a double click; it
        /// starts at construction time, so a first click within the window after the page is built
        /// also counts.
        /// </summary>
        private DateTime lastClick = DateTime.Now;

        public IfThenElseRule()
        {
            InitializeComponent();

            dtGrid.MouseLeftButtonUp += new MouseButtonEventHandler(dtGrid_MouseLeftButtonUp);
        }

        private void RegisterEvent()
        {
            // The handler runs on the UI thread, shows the caption and content in a ChildWindow1,
            // and ends the busy state that btnSave_Click started.
            Messenger.Default.Register<DialogMessage>(this, "SaveIfThen", msg =>
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                ChildWindow1 cw = new ChildWindow1() { Title = msg.Caption, messageText = { Text = msg.Content } };
                cw.Show();
                busyIndicator.IsBusy = false;
                this.contentGrd.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Removes the registration made by RegisterEvent on each arrival, so every visit holds
            // a single "SaveIfThen" handler.
            Messenger.Default.Unregister<DialogMessage>(this, "SaveIfThen");

            base.OnNavigatedFrom(e);
        }

        void dtGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A tick is 100 ns, so 25 * 100000 = 2,500,000 ticks is 0.25 s; two releases closer
            // together than that count as a double click and open the selected row for editing.
            if ((DateTime.Now - lastClick).Ticks < (25 * 100000))
            {
                if (this.dtGrid.SelectedItem != null)
                {
                    this.EditCARule(this.dtGrid.SelectedItem as IfThenElseModel);
                }
            }
            lastClick = DateTime.Now;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            IfThenElseRuleViewModel vm = this.DataContext as IfThenElseRuleViewModel;

            RegisterEvent();

            busyIndicator.IsBusy = true;
            contentGrd.Visibility = Visibility.Collapsed;
            nodataControl.Visibility = System.Windows.Visibility.Visible;

            // The wait runs on a pool thread, so the UI can draw the busy state; the parameter and
            // load work is then sent back through the Dispatcher, because it touches controls.
            ThreadPool.QueueUserWorkItem((object state) =>
            {
                Thread.Sleep(500);
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.SetParams(vm);

                    if (string.IsNullOrEmpty(vm.TenantId) || string.IsNullOrEmpty(vm.RuleName))
                    {
                        ErrorWindow errWindow = new ErrorWindow(
                            "Invalid parameters! Pass TenantId and Rule Name.", "TenantId is null. RuleName is null.");

                        errWindow.Show();
                    }
                    else
                    {
                        vm.LoadRuleSet((bool success, Exception ex) =>
                        {
                            // On failure the content stays collapsed and the no-data control stays
                            // visible; the busy indicator is cleared below for both outcomes.
                            if (success)
                            {
                                this.nodataControl.Visibility = System.Windows.Visibility.Collapsed;
                                this.contentGrd.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                ErrorWindow errWindow = new ErrorWindow("Error While loading ruleset", string.Format(CultureInfo.InvariantCulture,
                                    "Rule Name is '{0}'. TenantId is '{1}'. Exception: {2}",
                                    vm.RuleName, vm.TenantId, ex != null ? ex.ToString() : "--"));

                                errWindow.Show();
                            }

                            busyIndicator.IsBusy = false;
                        });
                    }
                });
            });
        }

        /// <summary>
        /// Each value comes from App first and from the query string only when the App value is
        /// null or empty. For example, an empty app.TenantId with "?tenantid=T1" gives vm.TenantId
        /// "T1". When neither source has the value, the view model keeps its current one.
        /// </summary>
        void SetParams(IfThenElseRuleViewModel vm)
        {
            App app = Application.Current as App;

            if (!string.IsNullOrEmpty(app.TenantId))
            {
                vm.TenantId = app.TenantId;
            }
            else if (this.NavigationContext.QueryString.ContainsKey("tenantid"))
            {
                vm.TenantId = this.NavigationContext.QueryString["tenantid"];
            }

            if (!string.IsNullOrEmpty(app.RuleName))
            {
                vm.RuleName = app.RuleName;
            }
            else if (this.NavigationContext.QueryString.ContainsKey("rulename"))
            {
                vm.RuleName = this.NavigationContext.QueryString["rulename"];
            }

            if (!string.IsNullOrEmpty(app.WCFServiceURL))
            {
                vm.WCFURL = app.WCFServiceURL;
            }
            else if (this.NavigationContext.QueryString.ContainsKey("wcfbaseserviceurl"))
            {
                vm.WCFURL = this.NavigationContext.QueryString["wcfbaseserviceurl"];
            }
        }

        private void _grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests at the pointer position relative to the root and selects the first
            // DataGridRow found, so context menu items act on the row under the pointer.
            var list = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this);
            var element = list.Where(uie => uie is DataGridRow).Cast<DataGridRow>().FirstOrDefault();

            if (element != null)
                this.dtGrid.SelectedItem = element.DataContext;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.dtGrid.SelectedItem != null)
            {
                IfThenElseRuleViewModel vm = this.DataContext as IfThenElseRuleViewModel;
                // A delete is refused when only one row remains: a count of 1 shows the message
                // instead.
                if (vm != null && vm.IfThenElseList.Count > 1)
                {
                    vm.RemoveCondtionActionRow(this.dtGrid.SelectedItem as IfThenElseModel);
                }
                else
                {
                    MessageBox.Show("Rule must contain atleast one row", "Error Delete!", MessageBoxButton.OK);
                }
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (this.dtGrid.SelectedItem != null)
            {
                AddNewCARule(this.DataContext as IfThenElseRuleViewModel, this.dtGrid.SelectedItem as IfThenElseModel);
            }
            else
            {
                AddNewCARule(this.DataContext as IfThenElseRuleViewModel, null);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The busy state is cleared by the "SaveIfThen" message handler set in RegisterEvent.
            busyIndicator.IsBusy = true;

            IfThenElseRuleViewModel vm = this.DataContext as IfThenElseRuleViewModel;
            if (vm != null) vm.SaveCommand.Execute(null);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddNewCARule(this.DataContext as IfThenElseRuleViewModel, null);
        }

        private void editCtxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.dtGrid.SelectedItem != null)
            {
                this.EditCARule(this.dtGrid.SelectedItem as IfThenElseModel);
            }
        }

        void AddNewCARule(IfThenElseRuleViewModel vm, IfThenElseModel item)
        {
            if (vm != null)
            {
                // The new rule, placed after the selected item or with null when none is selected,
                // is stored in the static IfThenRuleContext.CurrentRule; a null result means no
                // navigation.
                IfThenRuleContext.CurrentRule = vm.NewCARule(item);

                if (IfThenRuleContext.CurrentRule != null) this.NavigationService.Navigate(new Uri(@"/AddEditIfThenElseRule", UriKind.Relative));
            }
        }

        void EditCARule(IfThenElseModel item)
        {
            IfThenElseRuleViewModel vm = this.DataContext as IfThenElseRuleViewModel;

            // Same hand-off as AddNewCARule, but with the existing row's rule from GetCARule.
            IfThenRuleContext.CurrentRule = vm.GetCARule(item);

            if (IfThenRuleContext.CurrentRule != null) this.NavigationService.Navigate(new Uri(@"/AddEditIfThenElseRule", UriKind.Relative));
        }
    }
}
