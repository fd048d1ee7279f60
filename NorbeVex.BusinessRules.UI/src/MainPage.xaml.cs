/*
 * Hosts the content frame and, once loaded, navigates it to the decision-table or if-then-else
 * rule page chosen by the application's ScreenType, passing tenant and rule name in the query
 * string. A failed navigation opens an error window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using NorbeVex.Rules.Core;

namespace NorbeVex.BusinessRules.UI
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();            
            Loaded += MainPage_Loaded;
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            var app = Application.Current as App;
            // Navigation happens only when tenant, rule name and screen type are all non-empty. A
            // ScreenType that matches neither enum name leaves the frame unchanged.
            if (!string.IsNullOrEmpty(app.TenantId) && !string.IsNullOrEmpty(app.RuleName) && !string.IsNullOrEmpty(app.ScreenType))
            {
                // For tenant "t1" and rule "r1" the query is "?tenantid=t1,rulename=r1", with the
                // two pairs joined by a comma.
                string query = string.Format("?tenantid={0},rulename={1}", app.TenantId, app.RuleName);
                if (app.ScreenType == ScreenType.DecisionTable.ToString())
                {
                    Uri uri = new Uri("DTRule" + query, UriKind.Relative);
                    ContentFrame.Navigate(uri);
                }
                else if (app.ScreenType == ScreenType.IfThenElse.ToString())
                {
                    Uri uri = new Uri("IfThenElseRule" + query, UriKind.Relative);
                    ContentFrame.Navigate(uri);
                }
            }
        }

        private void ContentFrame_Navigated(object sender, NavigationEventArgs e)
        {
        }

        private void ContentFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marking the failure as handled stops it from propagating, and the ErrorWindow
            // receives the URI that failed.
            e.Handled = true;
            ChildWindow errorWin = new ErrorWindow(e.Uri);
            errorWin.Show();
        }
    }
}
