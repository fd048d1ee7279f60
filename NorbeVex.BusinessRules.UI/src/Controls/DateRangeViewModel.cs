/*
 * Wraps a DateValueRange so DateRangeCtrl's date pickers can bind to its start and end dates. Each
 * setter writes through to the wrapped range, so edits change the caller's object.
 */
using System;
using GalaSoft.MvvmLight;
using NorbeVex.Rules.Core;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public class DateRangeViewModel : ViewModelBase
    {
        DateValueRange decValueRange = null;
        public DateRangeViewModel()
            : this(null)
        { }

        public DateRangeViewModel(DateValueRange dateValueRange)
        {
            decValueRange = dateValueRange;
            // A null range, including one from the parameterless constructor, is replaced by a new
            // DateValueRange, so the getters never dereference null.
            if (decValueRange == null)
                decValueRange = new DateValueRange();
        }

        public DateTime StartValue
        {
            get
            {
                return decValueRange.StartValue;
            }
            set
            {
                decValueRange.StartValue = value;
                // Raised after the write, so listeners read the new value.
                RaisePropertyChanged<DateTime>(() => StartValue);
            }
        }

        public DateTime EndValue
        {
            get
            {
                return decValueRange.EndValue;
            }
            set
            {
                decValueRange.EndValue = value;
                RaisePropertyChanged<DateTime>(() => EndValue);
            }
        }
    }
}
