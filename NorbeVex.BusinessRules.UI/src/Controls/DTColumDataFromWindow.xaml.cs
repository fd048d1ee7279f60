/*
 * Code-behind for a child dialog. InitializeComponent loads its XAML once and finds the named
 * grids and buttons. The OK and Cancel handlers set DialogResult to true or false, which closes
 * the ChildWindow.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class DTColumDataFromWindow : ChildWindow
    {
        internal Grid LayoutRoot;
        internal Grid dataFormControl;
        internal Button btnAdd;
        internal Button btnReset;
        private bool _contentLoaded;

        public DTColumDataFromWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/DTColumDataFromWindow.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.dataFormControl = ((Grid)(this.FindName("dataFormControl")));
            this.btnAdd = ((Button)(this.FindName("btnAdd")));
            this.btnReset = ((Button)(this.FindName("btnReset")));
        }
#endregion
    }
}
