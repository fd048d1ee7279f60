/*
 * Code-behind for a page whose constructor only loads its markup and whose navigation handler does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace NorbeVex.BusinessRules.UI
{
    public partial class Home : Page
    {
        public Home()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}
