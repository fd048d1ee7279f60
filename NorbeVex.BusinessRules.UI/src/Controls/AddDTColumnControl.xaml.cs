/*
 * Code-behind for a user control whose XAML holds a list box and a data form. InitializeComponent
 * loads the XAML once and looks up those named elements.
 */
using System.Windows.Controls;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class AddDTColumnControl : UserControl
    {
        internal Grid LayoutRoot;
        internal ListBox listBox;
        internal DataForm colDetails;
        private bool _contentLoaded;

        public AddDTColumnControl()
        {
            InitializeComponent();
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/AddDTColumnControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.listBox = ((ListBox)(this.FindName("listBox")));
            this.colDetails = ((DataForm)(this.FindName("colDetails")));
        }
#endregion
    }
}
