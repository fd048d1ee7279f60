/*
 * Starts the Silverlight application. The constructor hooks the startup and unhandled-exception
 * handlers and loads App.xaml. On startup it shows MainPage, copies the host's init parameters
 * into public properties and initializes the MvvmLight dispatcher helper. Other code can read the
 * TenantId, WCFServiceURL, ScreenType and RuleName properties from the App instance once startup
 * has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;

namespace NorbeVex.BusinessRules.UI
{
    public partial class App : Application
    {
        private bool _contentLoaded;
        public string TenantId { get; set; }
        public string WCFServiceURL { get; set; }
        public string ScreenType { get; set; }

        /// <summary>
        /// Filled from the RuleSetCode init parameter; no parameter named RuleName is read.
        /// </summary>
        public string RuleName { get; set; }

        public App()
        {
            Startup += this.Application_Startup;
            UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            RootVisual = new MainPage();
            // Each property is set only when its key is present, so a missing key leaves that
            // property null.
            GetInitParams(e);

            // Runs on the UI thread during Startup, so the helper captures the UI dispatcher.
            DispatcherHelper.Initialize();
        }

        private void GetInitParams(StartupEventArgs e)
        {
            if (e.InitParams.ContainsKey("TenantId"))
            {
                this.TenantId = e.InitParams["TenantId"];
            }
            if (e.InitParams.ContainsKey("ScreenType"))
            {
                this.ScreenType = e.InitParams["ScreenType"];
            }
            if(e.InitParams.ContainsKey("WCFServiceURL"))
            {
                WCFServiceURL = e.InitParams["WCFServiceURL"];
            }
            if (e.InitParams.ContainsKey("RuleSetCode"))
            {
                this.RuleName = e.InitParams["RuleSetCode"];
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With no debugger attached, the exception is marked handled and shown in an
            // ErrorWindow. With a debugger attached, it stays unhandled and goes on to the
            // debugger.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                ChildWindow errorWin = new ErrorWindow(e.ExceptionObject);
                errorWin.Show();
            }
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
            System.Windows.Application _1 = this;
            System.Windows.Application.LoadComponent(_1, new System.Uri("/NorbeVex.BusinessRules.UI;component/App.xaml", System.UriKind.Relative));
        }
#endregion
    }
}
