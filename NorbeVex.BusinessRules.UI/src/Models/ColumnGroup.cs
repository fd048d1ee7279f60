/*
 * Holds a named column group whose Name setter raises a change notification for bound views; the
 * parameterless constructor passes an empty name, which the Required attribute rejects when
 * validated.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel.DataAnnotations;

namespace NorbeVex.BusinessRules.UI.Models
{
    public class ColumnGroup : ViewModelBase
    {
        private string _name;
        [Required(AllowEmptyStrings=false)]
        [StringLength(100)]
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => this.Name);
            }
        }

        public ColumnGroup()
            : this("")
        {
        }

        public ColumnGroup(string name)
        {
            Name = name;
        }

    }
}
