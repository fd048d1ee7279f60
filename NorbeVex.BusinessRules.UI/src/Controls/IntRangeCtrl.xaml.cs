/*
 * Edits an integer range through either a pair of spin boxes or a pair of text boxes, with
 * IntRangeViewModel wrapping the IntValueRange so edits write straight into that object. Setting
 * CustomValue builds a fresh view model and hands it to whichever pair is visible. Changing
 * DisplaySpinBox swaps which panel is visible, then reruns the value and read-only handlers so the
 * newly shown pair gets the data and the right editability. IsReadOnly maps to IsEditable on the
 * spin boxes and to IsReadOnly on the text boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeVex.Rules.Core;
namespace NorbeVex.BusinessRules.UI.Controls
{   
    public class IntRangeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Setters write through to this reference, so the IntValueRange passed in is changed in
        /// place rather than copied.
        /// </summary>
        private IntValueRange intValueRange;

        public IntRangeViewModel()
        {
            this.intValueRange = new IntValueRange();
        }

        /// <summary>
        /// A null range falls back to a new empty one, so the property getters never dereference
        /// null.
        /// </summary>
        public IntRangeViewModel(IntValueRange intValueRange)
        {
            this.intValueRange = intValueRange;
            if (this.intValueRange == null)
                this.intValueRange = new IntValueRange();
        }
        public int StartValue
        {
            get { return this.intValueRange.StartValue; }
            // The change is raised after the write so that bound inputs read the new value.
            set { this.intValueRange.StartValue = value; RaisePropertyChanged(() => StartValue); }
        }

        public int EndValue
        {
            get { return this.intValueRange.EndValue; }
            set { this.intValueRange.EndValue = value; RaisePropertyChanged(() => EndValue); }
        }
    }
    public partial class IntRangeCtrl : UserControl
    {
       
        public IntRangeCtrl()
        {
            this.InitializeComponent();
            // The default DisplaySpinBox value of false never fires its changed callback, so the
            // spin panel has to be hidden here at construction.
            spinBoxStackPanel.Visibility = Visibility.Collapsed; 
        }

        /// <summary>
        /// Until CustomValue is set, OnValueChanged does not run, so neither input pair gets a
        /// DataContext from this code.
        /// </summary>
        public static readonly DependencyProperty CustomValueProperty = DependencyProperty.Register("CustomValue", typeof(IntValueRange), typeof(IntRangeCtrl), new PropertyMetadata(new IntValueRange(), OnValueChanged));

        public IntValueRange CustomValue
        {
            get { return (IntValueRange)GetValue(CustomValueProperty); }
            set { SetValue(CustomValueProperty, value); }
        }

        /// <summary>
        /// Besides real CustomValue changes, this is called from the display switch with that
        /// switch's event args; those args are ignored and the current CustomValue is read instead.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as IntRangeCtrl;
            // A fresh view model is built on each change and is handed only to the pair of inputs
            // currently shown; switching DisplaySpinBox hands the value to the newly shown pair.
            var vm = new IntRangeViewModel(c.CustomValue);
            if (c.DisplaySpinBox)
            {
                c.spinFrom.DataContext = vm;
                c.spinTo.DataContext = vm;
            }
            else
            {
                c.txtFrom.DataContext = vm;
                c.txtTo.DataContext = vm;
            }
        }
    }
    public partial class IntRangeCtrl
    {
        /// <summary>
        /// The default is null, and the callback reads IsReadOnly.Value, so the display switch only
        /// reapplies it once a value has been set.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(BoolValue), typeof(IntRangeCtrl), new PropertyMetadata(null, OnReadyOnlyPropertyChanged));
        public BoolValue IsReadOnly
        {
            get { return (BoolValue)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        private static void OnReadyOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (d as IntRangeCtrl);
            if (c.DisplaySpinBox)
            {
                // Spin boxes use the inverse flag; for example, Value true gives IsEditable false.
                c.spinFrom.IsEditable = !c.IsReadOnly.Value;
                c.spinTo.IsEditable = !c.IsReadOnly.Value;
            }
            else
            {
                c.txtFrom.IsReadOnly = c.IsReadOnly.Value;
                c.txtTo.IsReadOnly = c.IsReadOnly.Value;
            }
        }

        public static readonly DependencyProperty DisplaySpinBoxProperty = DependencyProperty.Register("DisplaySpinBox", typeof(bool), typeof(IntRangeCtrl), new PropertyMetadata(false, OnDisplaySpinBoxPropertyChanged));
        public bool DisplaySpinBox
        {
            get { return (bool)GetValue(DisplaySpinBoxProperty); }
            set { SetValue(DisplaySpinBoxProperty, value); }
        }
        /// <summary>
        /// The order matters: set visibility first, then rebind the shown pair, then reapply
        /// read-only state to that same pair.
        /// </summary>
        private static void OnDisplaySpinBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (d as IntRangeCtrl);
            if (c.DisplaySpinBox)
            {
                c.spinBoxStackPanel.Visibility = Visibility.Visible;
                c.txtBoxStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                c.spinBoxStackPanel.Visibility = Visibility.Collapsed;
                c.txtBoxStackPanel.Visibility = Visibility.Visible;
            }
            OnValueChanged(d, e);
            // This guard is needed because the read-only handler dereferences IsReadOnly without a
            // null check.
            if (c.IsReadOnly != null)
                OnReadyOnlyPropertyChanged(d, e);
        }
    }
}
