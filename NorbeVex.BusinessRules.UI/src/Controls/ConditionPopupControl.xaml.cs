/*
 * A button toggles a popup offering Add and Delete for the LogicalOpViewModel in the DataContext.
 * Each action closes the popup and then sends that view model through the MvvmLight messenger
 * under the token "Add" or "Delete". While the popup is open, a left-click handler sits on the
 * element returned by VisualTreeWalker.FindHighestAncestor, so a click there closes the popup. The
 * handler is attached on Opened and detached on Closed.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorbeVex.BusinessRules.UI.Helpers;
using GalaSoft.MvvmLight.Messaging;
using NorbeVex.BusinessRules.UI.ViewModel;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class ConditionPopupControl : UserControl
    {

        internal Grid LayoutRoot;
        internal Button btnOp;
        internal Popup popup;
        internal Button btnDelete;
        internal Button btnAdd;

        private bool _contentLoaded;
        /// <summary>
        /// Set on the first toggle so the popup offsets are shifted only once.
        /// </summary>
        private bool isinit=false;
        public ConditionPopupControl()
        {
            InitializeComponent();

            btnOp.Click += new RoutedEventHandler(btnOp_Click);
            btnAdd.Click += new RoutedEventHandler(btnAdd_Click);
            btnDelete.Click += new RoutedEventHandler(btnDelete_Click);

            popup.Opened += new EventHandler(popup_Opened);
            popup.Closed += new EventHandler(OnPopupClosed);
        }

        void popup_Opened(object sender, EventArgs e)
        {
            FrameworkElement window = VisualTreeWalker.FindHighestAncestor(this.popup);
            if (window == null)
                return;
            // Passing true also delivers clicks that child controls have already marked handled,
            // so clicking a button still closes the popup.
            window.AddHandler(
                FrameworkElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        void OnPopupClosed(object sender, EventArgs e)
        {
            FrameworkElement window = VisualTreeWalker.FindHighestAncestor(this.popup);
            if (window == null)
                return;
            // A new delegate to the same method and target compares equal to the one added in
            // popup_Opened, so that one is removed.
            window.RemoveHandler(
                FrameworkElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnMouseLeftButtonDown));
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sets IsOpen to false through a zero-length storyboard. In Completed, the local value
            // is set to false before Stop removes the animated value, so IsOpen stays false
            // afterwards.
            Storyboard storyboard = new Storyboard { Duration = TimeSpan.Zero };
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames { Duration = TimeSpan.Zero };
            animation.KeyFrames.Add(new DiscreteObjectKeyFrame { KeyTime = TimeSpan.Zero, Value = false });
            Storyboard.SetTarget(animation, this.popup);
            Storyboard.SetTargetProperty(animation, new PropertyPath("IsOpen"));
            storyboard.Children.Add(animation);
            storyboard.Completed += (s, args) =>
            {
                this.popup.IsOpen = false;
                storyboard.Stop();
            };
            storyboard.Begin();
        }

        void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.popup.IsOpen = false;
          // Closes first, so the popup is not left open when the container removes this row.
          Messenger.Default.Send<LogicalOpViewModel>(this.DataContext as LogicalOpViewModel, "Delete");
        }

        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            this.popup.IsOpen = false;
            Messenger.Default.Send<LogicalOpViewModel>(this.DataContext as LogicalOpViewModel, "Add");
        }

        void btnOp_Click(object sender, RoutedEventArgs e)
        {
            if (!isinit)
            {
                // Shifts the popup 50 right and 18 down, once, on top of the offsets set in XAML.
                // Later clicks only toggle IsOpen.
                popup.HorizontalOffset += 50;
                popup.VerticalOffset += 18;
                isinit = true;
            }
            this.popup.IsOpen=!this.popup.IsOpen;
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/ConditionPopupControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.btnOp = ((Button)(this.FindName("btnOp")));
            this.popup = ((Popup)(this.FindName("popup")));
            this.btnDelete = ((Button)(this.FindName("btnDelete")));
            this.btnAdd = ((Button)(this.FindName("btnAdd")));
        }
#endregion
    }
}
