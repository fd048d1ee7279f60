/*
 * A dialog whose OK and Cancel buttons set DialogResult to true or false. Setting DialogResult
 * closes the ChildWindow and tells its caller which button was chosen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NorbeVex.BusinessRules.UI
{
    public partial class ChildWindow1 : ChildWindow
    {
        public ChildWindow1()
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
    }
}
