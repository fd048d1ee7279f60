using NorbeVex.Rules.Core;
using System.Windows;
using System.Windows.Controls;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class DateRangeCtrl : UserControl
    {
        /// <summary>
        /// Date range value for date range control
        /// </summary>
        public static readonly DependencyProperty CustomValueProperty =
            DependencyProperty.Register(
            "CustomValue", typeof(DateValueRange), typeof(DateRangeCtrl),
            new PropertyMetadata(new DateValueRange(), OnValueChanged));
        /// <summary>
        /// Date range value for date range control
        /// </summary>
        public DateValueRange CustomValue
        {
            get { return (DateValueRange)GetValue(CustomValueProperty); }
            set { SetValue(CustomValueProperty, value); }
        }

        /// <summary>
        /// Every new value gets a fresh DateRangeViewModel that both pickers bind to, so From and
        /// To edit the same range object.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateRangeCtrl ctrl = (DateRangeCtrl)d;
            DateRangeViewModel dateRange = new DateRangeViewModel(ctrl.CustomValue);
            ctrl.txtFrom.DataContext = dateRange;
            ctrl.txtTo.DataContext = dateRange;
        }

        /// <summary>
        /// Read-only property to control the value whether it should be editable.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
            "IsReadOnly", typeof(BoolValue), typeof(DateRangeCtrl),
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
        /// Pickers are enabled when Value is false. A null IsReadOnly, or a null Value, throws here.
        /// </summary>
        private static void OnReadyOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateRangeCtrl dateCtrl = (DateRangeCtrl)d;
            dateCtrl.txtFrom.IsEnabled = !(bool)dateCtrl.IsReadOnly.Value;
            dateCtrl.txtTo.IsEnabled = !(bool)dateCtrl.IsReadOnly.Value;
        }

        public DateRangeCtrl()
        {
            InitializeComponent();
        }

        internal Grid LayoutRoot;
        internal DatePicker txtFrom;
        internal DatePicker txtTo;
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/NorbeVex.BusinessRules.UI;component/Controls/DateRangeCtrl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((Grid)(this.FindName("LayoutRoot")));
            this.txtFrom = ((DatePicker)(this.FindName("txtFrom")));
            this.txtTo = ((DatePicker)(this.FindName("txtTo")));
        }
#endregion
    }
}
