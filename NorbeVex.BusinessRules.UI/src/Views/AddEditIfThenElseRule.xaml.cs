/*
 * A page for adding or editing an if-then-else rule. On navigation it shows a busy indicator and,
 * after a short pause, binds the condition, then-action and else-action containers to the current
 * rule. Save runs the page view model's SaveCommand after the same pause and then goes back.
 * Cancel only goes back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Threading;
using NorbeVex.BusinessRules.UI.Controls;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.BusinessRules.UI.Services;

namespace NorbeVex.BusinessRules.UI.Views
{
    public partial class AddEditIfThenElseRule : Page
    {
        public AddEditIfThenElseRule()
        {
            InitializeComponent();
        }

        // Executes when the user navigates to this page.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            busyIndicator.IsBusy = true;
            // The 800 ms pause runs on a pool thread so the UI thread stays free to draw the busy
            // indicator; controls may only be changed on the UI thread, hence
            // Dispatcher.BeginInvoke.
            ThreadPool.QueueUserWorkItem((object state) => {
                Thread.Sleep(800);
                Dispatcher.BeginInvoke(() =>
                {
                    // IfThenRuleContext.CurrentRule must hold a rule before this page is reached;
                    // each container gets its own view model over one of its lists.
                    conditionContainer.DataContext = new ConditionContainerViewModel(IfThenRuleContext.CurrentRule.Conditions);
                    thenactionContainer.DataContext = new ActionContainerViewModel(IfThenRuleContext.CurrentRule.ThenActions);
                    elseactionContainer.DataContext = new ActionContainerViewModel(IfThenRuleContext.CurrentRule.ElseActions);
                    busyIndicator.IsBusy = false;
                });
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not an IfThenElseRuleViewModel, the click does nothing.
            var vm = DataContext as IfThenElseRuleViewModel;
            if (vm != null)
            {
                busyIndicator.IsBusy = true;
                ThreadPool.QueueUserWorkItem((object state) =>
                {
                    Thread.Sleep(800);
                    Dispatcher.BeginInvoke(() =>
                    {
                        vm.SaveCommand.Execute(null);
                        busyIndicator.IsBusy = false;
                        // With no history to go back to, the page stays open after saving.
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    });
                });
            }
        }
    }
}
