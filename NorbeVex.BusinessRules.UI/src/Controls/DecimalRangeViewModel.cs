/*
 * Wraps a DecimalValueRange so DecimalRangeCtrl's text boxes or spin boxes can bind to its start
 * and end values. Each setter writes through to the wrapped range, so edits change the caller's
 * object.
 */
using GalaSoft.MvvmLight;
using NorbeVex.Rules.Core;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public class DecimalRangeViewModel : ViewModelBase
    {
        DecimalValueRange decValueRange = null;
        public DecimalRangeViewModel()
            : this(null)
        { }

        public DecimalRangeViewModel(DecimalValueRange intValueRange)
        {
            decValueRange = intValueRange;
            // A null range, including one from the parameterless constructor, is replaced by a new
            // DecimalValueRange, so the getters never dereference null.
            if (decValueRange == null)
                decValueRange = new DecimalValueRange();
        }

        public decimal StartValue
        {
            get
            {
                return decValueRange.StartValue;
            }
            set
            {
                decValueRange.StartValue = value;
                // Raised after the write, so listeners read the new value.
                RaisePropertyChanged<decimal>(() => StartValue);
            }
        }

        public decimal EndValue
        {
            get
            {
                return decValueRange.EndValue;
            }
            set
            {
                decValueRange.EndValue = value;
                RaisePropertyChanged<decimal>(() => EndValue);
            }
        }
    }
}
