using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeVex.Rules.Core;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class DecimalRangeCtrl : UserControl
    {
        /// <summary>
        /// Decimal Range value for decimal range control
        /// </summary>
        public static readonly DependencyProperty CustomValueProperty =
            DependencyProperty.Register(
            "CustomValue", typeof(DecimalValueRange), typeof(DecimalRangeCtrl),
            new PropertyMetadata(new DecimalValueRange(), OnValueChanged));
        /// <summary>
        /// Decimal Range value for decimal range control
        /// </summary>
        public DecimalValueRange CustomValue
        {
            get { return (DecimalValueRange)GetValue(CustomValueProperty); }
            set { SetValue(CustomValueProperty, value); }
        }

        /// <summary>
        /// Only the inputs for the current DisplaySpinBox mode get the new DataContext. Switching the
        /// mode later gives the newly visible pair a DataContext from the current CustomValue.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecimalRangeCtrl ctrl = (DecimalRangeCtrl)d;
            DecimalRangeViewModel decimalRange = new DecimalRangeViewModel(ctrl.CustomValue);
            if (ctrl.DisplaySpinBox)
            {
                ctrl.spinFrom.DataContext = decimalRange;
                ctrl.spinTo.DataContext = decimalRange;
            }
            else
            {
                ctrl.txtFrom.DataContext = decimalRange;
                ctrl.txtTo.DataContext = decimalRange;
            }
        }

        /// <summary>
        /// Read-only property to control the value whether it should be editable.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
            "IsReadOnly", typeof(BoolValue), typeof(DecimalRangeCtrl),
            new PropertyMetadata(null, OnReadyOnlyPropertyChanged));

        /// <summary>
        /// Read-only property to control the value whether it should be editable.
        /// </summary>
        public BoolValue IsReadOnly
        {
            get { return (BoolValue)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// In spin mode the negated Value feeds IsEditable; in text mode Value feeds the text boxes'
        /// IsReadOnly, so true means read-only in both modes. A null IsReadOnly throws.
        /// </summary>
        private static void OnReadyOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecimalRangeCtrl spinCtrl = (DecimalRangeCtrl)d;
            if (spinCtrl.DisplaySpinBox)
            {
                spinCtrl.spinFrom.IsEditable = !(bool)spinCtrl.IsReadOnly.Value;
                spinCtrl.spinTo.IsEditable = !(bool)spinCtrl.IsReadOnly.Value;
            }
            else
            {
                spinCtrl.txtFrom.IsReadOnly = (bool)spinCtrl.IsReadOnly.Value;
                spinCtrl.txtTo.IsReadOnly = (bool)spinCtrl.IsReadOnly.Value;
            }
        }

        /// <summary>
        /// Whether to display a spinbox
        /// </summary>
        public static readonly DependencyProperty DisplaySpinBoxProperty =
            DependencyProperty.Register(
            "DisplaySpinBox", typeof(bool), typeof(DecimalRangeCtrl),
                new PropertyMetadata(false, OnDisplaySpinBoxPropertyChanged));
        /// <summary>
        /// Whether to display a spinbox
        /// </summary>
        public bool DisplaySpinBox
        {
            get { return (bool)GetValue(DisplaySpinBoxProperty); }
            set { SetValue(DisplaySpinBoxProperty, value); }
        }

        /// <summary>
        /// Exactly one of the two panels is visible, chosen by DisplaySpinBox.
        /// </summary>
        private static void OnDisplaySpinBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecimalRangeCtrl dateCtrl = (DecimalRangeCtrl)d;

            if ((bool)dateCtrl.DisplaySpinBox)
            {
                dateCtrl.spinBoxStackPanel.Visibility = Visibility.Visible;
                dateCtrl.txtBoxStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                dateCtrl.spinBoxStackPanel.Visibility = Visibility.Collapsed;
                dateCtrl.txtBoxStackPanel.Visibility = Visibility.Visible;
            }
            OnValueChanged(d, e);
            if (dateCtrl.IsReadOnly != null)
                OnReadyOnlyPropertyChanged(d, e);
        }

        public DecimalRangeCtrl()
        {
            InitializeComponent();
            // Matches the default DisplaySpinBox of false, whose change callback never fires for
            // the default value.
            this.spinBoxStackPanel.Visibility = Visibility.Collapsed;
        }

        internal Grid LayoutRoot;
        internal StackPanel txtBoxStackPanel;
        internal TextBox txtFrom;
        internal TextBox txtTo;
        internal StackPanel spinBoxStackPanel;
        internal NumericUpDown spinFrom;
        internal NumericUpDown spinTo;
        private bool _contentLoaded;

#region Assets
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/DecimalRangeCtrl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.txtBoxStackPanel = ((StackPanel)(this.FindName("txtBoxStackPanel")));
            this.txtFrom = ((TextBox)(this.FindName("txtFrom")));
            this.txtTo = ((TextBox)(this.FindName("txtTo")));
            this.spinBoxStackPanel = ((StackPanel)(this.FindName("spinBoxStackPanel")));
            this.spinFrom = ((NumericUpDown)(this.FindName("spinFrom")));
            this.spinTo = ((NumericUpDown)(this.FindName("spinTo")));
        }
#endregion
    }
}
