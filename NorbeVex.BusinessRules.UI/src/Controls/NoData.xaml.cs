/*
 * Code-behind for a user control that only loads its XAML content and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class NoData : UserControl
    {
        public NoData()
        {
            InitializeComponent();
        }
    }
}
