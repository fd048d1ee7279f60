/*
 * Empty view model that Locator resolves through SimpleIoc as Main.
 */
using GalaSoft.MvvmLight;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
