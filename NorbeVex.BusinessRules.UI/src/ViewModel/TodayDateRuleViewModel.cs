/*
 * Holds the editing state for a rule that compares a date against the current date. The view model
 * fills two fixed choice lists, the comparison operators and the date units. Value, Operator and
 * DateFunction have no fields of their own and read and write straight through to the wrapped
 * TodayDateRuleValue. Edits therefore land in the model at once, and replacing Model refreshes
 * every bound property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Microsoft.Practices.ServiceLocation;
using NorbeVex.Rules.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace NorbeVex.BusinessRules.UI.ViewModel
{
    public class TodayDateRuleViewModel : ViewModelBase
    {
        private ObservableCollection<string> _ops;
        private ObservableCollection<SelectListItem> _dateFunctions;
        private TodayDateRuleValue _model;
        /// <summary>
        /// A null model is replaced by an empty TodayDateRuleValue, so the pass-through properties
        /// have an object to read at bind time.
        /// </summary>
        public TodayDateRuleViewModel(TodayDateRuleValue model)
        {
            Model = model??new TodayDateRuleValue();
            // Operators are stored as their literal symbols, so an Operator value bound from this
            // list is one of these four strings.
            Operators = new ObservableCollection<string>();
            Operators.Add(">");
            Operators.Add(">=");
            Operators.Add("<");
            Operators.Add("<=");


            DateFunctions = new ObservableCollection<SelectListItem>();
            // Each item pairs a unit label such as Minutes with a string such as AddMinutes; the
            // list holds six units, from minutes to years.
            DateFunctions.Add(new SelectListItem("Minutes", "AddMinutes"));
            DateFunctions.Add(new SelectListItem("Hours", "AddHours"));
            DateFunctions.Add(new SelectListItem("Days", "AddDays"));
            DateFunctions.Add(new SelectListItem("Weeks", "AddWeeks"));
            DateFunctions.Add(new SelectListItem("Months", "AddMonths"));
            DateFunctions.Add(new SelectListItem("Years", "AddYears"));
        }

        public ObservableCollection<string> Operators
        {
            get
            {
                return _ops;
            }
            set
            {
                _ops = value;
                RaisePropertyChanged(()=>Operators);
            }
        }

        public ObservableCollection<SelectListItem> DateFunctions
        {
            get
            {
                return _dateFunctions;
            }
            set
            {
                _dateFunctions = value;
                RaisePropertyChanged(() => DateFunctions);
            }
        }

        
        public TodayDateRuleValue Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                RaisePropertyChanged(() => Model);
                // Value, Operator and DateFunction read from Model, so swapping the model must
                // also tell bindings that those three have changed.
                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => Operator);
                RaisePropertyChanged(() => DateFunction);
            }
        }

        public int Value
        {
            get
            {
                return Model.Value;
            }
            set
            {
                // The value is written into the model before the notification, so a binding that
                // re-reads Value sees the new number.
                Model.Value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        public string Operator
        {
            get
            {
                return Model.Operator;
            }
            set
            {
                Model.Operator = value;
                RaisePropertyChanged(() => Operator);
            }
        }

        public string DateFunction
        {
            get
            {
                return Model.DateFunction;
            }
            set
            {
                Model.DateFunction = value;
                RaisePropertyChanged(() => DateFunction);
            }
        }

    }
}
