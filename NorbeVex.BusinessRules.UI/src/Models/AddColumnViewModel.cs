/*
 * View model that holds one column-details object for binding; assigning it raises a change
 * notification named Model.
 */
using NorbeVex.Rules.Core;
using GalaSoft.MvvmLight;
namespace NorbeVex.BusinessRules.UI.Models
{
    public class AddColumnViewModel: ViewModelBase
    {
        DTColumnDetails _model;
        public AddColumnViewModel()
        {
        }

        public DTColumnDetails Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                // Raised after the field is set, so listeners read the new value.
                RaisePropertyChanged("Model");
            }
        }
    }
}
