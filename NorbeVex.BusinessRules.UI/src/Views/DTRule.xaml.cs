/*
 * A page that edits a decision table rule in a DataGrid whose columns are built at run time from
 * the view model's DTColumns. On navigation it shows a busy indicator and waits briefly on a pool
 * thread. Back on the UI thread, it fills in tenant, rule name and service URL, loads the rule set
 * and builds the columns. Saving puts every cell of every row into edit to run validation, copies
 * the column order into the headers and runs SaveCommand off the UI thread. Results come back
 * through Messenger messages with the "Save" token, which clear the busy state or reload the page.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using NorbeVex.BusinessRules.UI.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using NorbeVex.BusinessRules.UI.Models;
using System.Threading;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Browser;
using NorbeVex.BusinessRules.UI.Helpers;

namespace NorbeVex.BusinessRules.UI.Views
{
    public partial class DTRule : Page
    {
        /// <summary>
        /// Created on the first Add Column click and reused afterwards, so its Closed handler is
        /// attached only once.
        /// </summary>
        ChildWindow modifyColumnWindow;
        public DTRule()
        {
            InitializeComponent();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            // Save results can arrive from the pool thread that runs SaveCommand, so each handler
            // marshals to the UI thread. A DialogMessage is shown only while the page is still
            // busy; otherwise it is dropped.
            Messenger.Default.Register<DialogMessage>(this, "Save", msg =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (busyIndicator.IsBusy)
                    {
                        ChildWindow1 cw1 = new ChildWindow1()
                        {
                            Title = msg.Caption + "[Decision Table]",
                            messageText = { Text = msg.Content }
                        };
                        cw1.Show();
                        busyIndicator.IsBusy = false;
                        nodataControl.Visibility = System.Windows.Visibility.Collapsed;
                    }
                });
            });

            // The same "Save" token carries a bool. True calls the browser window's reload
            // function; false just ends the busy state.
            Messenger.Default.Register<bool>(this, "Save", reload =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (reload)
                    {
                        HtmlPage.Window.Invoke("reload");
                    }
                    else
                    {
                        busyIndicator.IsBusy = false;
                        nodataControl.Visibility = System.Windows.Visibility.Collapsed;
                    }
                });
            });
        }

        private void LoadColumns()
        {
            // The DataContext is cleared while the columns are rebuilt and restored at the end, so
            // the grid binds its rows again against the new column set.
            DTRuleViewModel vm = this.DataContext as DTRuleViewModel;
            this.DataContext = null;
            this.dtGrid.Columns.Clear();
            if (vm != null && vm.DTColumns != null)
            {
                DTColumnDetails col;
                using (var it = vm.DTColumns.GetEnumerator())
                {
                    while (it.MoveNext())
                    {
                        col = it.Current;
                        if (col.SelectedVariable == null)
                        {
                            // Columns saved without a resolved variable look it up by
                            // VariableName, so the cell templates receive it.
                            col.SelectedVariable = vm.GetVaiable(col.VariableName);
                        }
                        AddColumnToGrid(col);
                    }
                }
            }
            this.DataContext = vm;
        }

        private void AddColumnToGrid(DTColumnDetails col)
        {
            // A column with no name is skipped, because the name is what the view and edit
            // templates are built from.
            if (col != null && !string.IsNullOrEmpty(col.ColumnName))
            {
                DataGridTemplateColumn dgColumn = new DataGridTemplateColumn();
                dgColumn.HeaderStyle = TemplateHelper.GetHeaderStyle();
                // The header holds the DTColumnDetails object itself; btnSave_Click casts it back
                // to write the current DisplayIndex before saving.
                dgColumn.Header = col;
                // Restores the saved column order.
                dgColumn.DisplayIndex = col.DisplayIndex;
                dgColumn.CellTemplate = TemplateHelper.GetViewControlTemplate(col.ColumnName, col.SelectedControlType, col.SelectedVariable);
                dgColumn.CellEditingTemplate = TemplateHelper.GetEditControlTemplate(col.ColumnName, col.SelectedControlType, col.SelectedVariable);
                dgColumn.MinWidth = 75;
                dgColumn.MaxWidth = 380;
                dtGrid.Columns.Add(dgColumn);
            }
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            busyIndicator.IsBusy = true;
            busyIndicator.BusyContent = "Loading Data...";
            nodataControl.Visibility = System.Windows.Visibility.Visible;

            // After a 500 ms pause on a pool thread, all view model and grid work runs back on the
            // dispatcher.
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep(500);
                this.Dispatcher.BeginInvoke(() =>
                {

                    DTRuleViewModel vm = this.DataContext as DTRuleViewModel;
                    SetParams(vm);

                    // Both values must be present after SetParams; if either is missing, an error
                    // window is shown and nothing is loaded.
                    if (string.IsNullOrEmpty(vm.TenantId) || string.IsNullOrEmpty(vm.RuleName))
                    {
                        ErrorWindow error = new ErrorWindow("Invalid parameters! Pass TenantId and Rule Name.", "TenantId is null. RuleName is null.");
                        error.Show();
                        return;
                    }

                    // The callback's flag reports success. On success the placeholder is hidden
                    // only if at least one column was added. On failure the columns are cleared
                    // and the placeholder stays visible.
                    vm.LoadRuleSet((x, ex) =>
                    {
                        if (x)
                        {
                            LoadColumns();
                            busyIndicator.IsBusy = false;
                            if (dtGrid.Columns.Count > 0)
                                nodataControl.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            dtGrid.Columns.Clear();
                            busyIndicator.IsBusy = false;
                            nodataControl.Visibility = System.Windows.Visibility.Visible;
                        }
                    });
                });
            });
        }

        /// <summary>
        /// For each value, a non-empty App property wins over the query string key. If neither is
        /// set, the view model keeps its current value. For example, an empty app.TenantId with
        /// ?tenantid=T1 sets TenantId to "T1".
        /// </summary>
        private void SetParams(DTRuleViewModel vm)
        {
            App app = App.Current as App;

            if (!string.IsNullOrEmpty(app.TenantId))
                vm.TenantId = app.TenantId;
            else if (NavigationContext.QueryString.ContainsKey("tenantid"))
            {
                vm.TenantId = NavigationContext.QueryString["tenantid"];
            }

            if (!string.IsNullOrEmpty(app.RuleName))
                vm.RuleName = app.RuleName;
            else if (NavigationContext.QueryString.ContainsKey("rulename"))
            {
                vm.RuleName = NavigationContext.QueryString["rulename"];
            }

            if (!string.IsNullOrEmpty(app.WCFServiceURL))
                vm.WCFURL = app.WCFServiceURL;
            else if (NavigationContext.QueryString.ContainsKey("wcfbaseserviceurl"))
            {
                vm.WCFURL = NavigationContext.QueryString["wcfbaseserviceurl"];
            }
        }

        private void btnAddColumn_Click(object sender, RoutedEventArgs e)
        {
            if (modifyColumnWindow == null)
                CreateChildWindow();
            modifyColumnWindow.Show();
        }

        private void CreateChildWindow()
        {
            modifyColumnWindow = new ChildWindow();
            modifyColumnWindow.Title = "Modify Decision Table Columns";
            modifyColumnWindow.Width = 520;
            modifyColumnWindow.Height = 500;
            // The column editor shares the page's view model, so its edits change the same
            // DTColumns list.
            Controls.AddDTColumnControl content = new NorbeVex.BusinessRules.UI.Controls.AddDTColumnControl();
            content.DataContext = this.DataContext;
            // The list box is disabled while a new column row is being added and enabled again
            // when that edit ends.
            content.colDetails.AddingNewItem += (s, ev) =>
            {
                content.listBox.IsEnabled = false;
            };
            content.colDetails.EditEnded += (s, ev) =>
            {
                content.listBox.IsEnabled = true;
            };
            modifyColumnWindow.Content = content;
            // The view model is captured when the window is first built. Closing saves only when
            // ColumnModified is set, and the busy state is cleared later by a "Save" message.
            DTRuleViewModel vm = (DTRuleViewModel)this.DataContext;
            modifyColumnWindow.Closed += (s, ev) =>
            {
                if (vm.ColumnModified)
                {
                    busyIndicator.BusyContent = "Updating Data...";
                    busyIndicator.IsBusy = true;
                    nodataControl.Visibility = System.Windows.Visibility.Visible;
                    vm.SaveCommand.Execute(null);
                }
            };
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DTRuleViewModel vm = (DTRuleViewModel)DataContext;
            busyIndicator.IsBusy = true;
            busyIndicator.BusyContent = "Validating & Saving data...";
            nodataControl.Visibility = System.Windows.Visibility.Visible;
            // The user's selection is put back once validation and saving have started.
            var prevSelected = dtGrid.SelectedItem;
            // Selecting each row and calling BeginEdit on every column makes the grid run cell
            // validation. The loop stops at the first row that leaves the grid invalid.
            foreach (var row in vm.GetRows())
            {
                dtGrid.SelectedItem = row;
                foreach (var col in dtGrid.Columns)
                {
                    dtGrid.CurrentColumn = col;
                    dtGrid.BeginEdit();
                }
                if (!dtGrid.IsValid)
                {
                    break;
                }
            }

            if (dtGrid.IsValid)
            {
                // Column display order is copied from the grid into each header's DTColumnDetails
                // before saving, so the order the user dragged is the one that is persisted. The
                // grid is read here, on the UI thread; only the save runs on the pool thread.
                for (int i = 0; i < dtGrid.Columns.Count; i++)
                {
                    ((DTColumnDetails)dtGrid.Columns[i].Header).DisplayIndex = dtGrid.Columns[i].DisplayIndex;
                }
                // SaveCommand runs on a pool thread; its result returns through the Messenger
                // handlers registered in RegisterEvents.
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    vm.SaveCommand.Execute(null); // Invoke the SaveCommand of ViewModel.
                });
            }
            else
            {
                // When validation fails, an error is shown and the busy indicator and placeholder
                // are cleared here, since no save message will follow.
                Thread.Sleep(300);
                ErrorWindow error = new ErrorWindow("Rule Data contains errors. Cannot Save!", "Invalid Data!");
                error.Show();
                busyIndicator.IsBusy = false;
                nodataControl.Visibility = System.Windows.Visibility.Collapsed;
            }
            dtGrid.SelectedItem = prevSelected;
        }

        private void _grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A hit test at the pointer finds the DataGridRow under it and selects that row's
            // item, so the context menu acts on the row that was right-clicked.
            var elements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this);
            var row = elements.Where(uie => uie is DataGridRow).Cast<DataGridRow>().FirstOrDefault();
            if (row != null)
                dtGrid.SelectedItem = row.DataContext;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (dtGrid.SelectedItem != null)
            {
                DTRuleViewModel vm = (DTRuleViewModel)this.DataContext;
                // Deletion keeps at least one row, and the view model's emptyRow is never removed.
                if (vm.DTRows.Count > 1)
                {
                    if (dtGrid.SelectedItem != vm.emptyRow)
                        vm.DTRows.Remove(dtGrid.SelectedItem as DTRowData);
                }
                else
                {
                    MessageBox.Show("Rule must contain atleast one row", "Error Delete!", MessageBoxButton.OK);
                }
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (dtGrid.SelectedItem != null)
            {
                DTRuleViewModel vm = (DTRuleViewModel)this.DataContext;
                // A new row is inserted relative to the selected row, except when emptyRow is
                // selected.
                if (dtGrid.SelectedItem != vm.emptyRow)
                    vm.InsertNewRow(dtGrid.SelectedItem as DTRowData);
            }
        }
    }
}
