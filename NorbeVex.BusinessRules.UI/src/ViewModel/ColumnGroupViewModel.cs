/*
 * Bindable list of column group names; assigning a new collection raises a change notification,
 * while edits inside the collection notify through ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using GalaSoft.MvvmLight;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    [Export]
    public class ColumnGroupViewModel : ViewModelBase
    {
        ObservableCollection<string> columnGroups;
        public ObservableCollection<string> ColumnGroups
        {
            get { return columnGroups; }
            set
            {
                columnGroups = value;
                RaisePropertyChanged(() => ColumnGroups);
            }
        }
    }
}
