/*
 * Builds the value editor for one rule condition, choosing the control from the condition's
 * variable and its operator. Each time the DataContext becomes a ConditionModel, the control
 * subscribes to that model's PropertyChanged and builds an editor; later "Operator" changes
 * rebuild it. GetControl first replaces the model's Value with a rule value of the type the chosen
 * operator needs, then creates a control bound two-way to Value through RuleValueConvertor, with
 * the target value type as the converter parameter. The new editor replaces whatever
 * ValueControlPane held and takes focus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using NorbeVex.BusinessRules.UI.Helpers;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.Rules.Core;

namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class SingleCondition : UserControl
    {
        public SingleCondition()
        {
            this.InitializeComponent();
            // Same wiring as SingleAction: a new model is subscribed to on every DataContext
            // change and the editor is rebuilt.
            this.DataContextChanged += (s, e) =>
            {
                // The "as" cast gives null when the DataContext is cleared or is another type, and
                // then nothing is subscribed and the current editor stays.
                var cvm = this.DataContext as ConditionModel;
                if (cvm != null)
                {
                    // A model that becomes the DataContext again is subscribed again, so one of
                    // its Operator changes then runs the rebuild more than once.
                    cvm.PropertyChanged += vm_PropertyChanged;
                    AddValueControl(cvm);
                }
            };
        }
        #region Code Behind Functions
        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The editor depends on the operator, so only an operator change rebuilds it.
            if (e.PropertyName == "Operator")
            {
                // Sender is the model that raised the event, which need not be the current
                // DataContext; a sender that is not a ConditionModel gives null, and
                // AddValueControl then does nothing.
                var vm = sender as ConditionModel;
                AddValueControl(vm);
            }
        }

        void AddValueControl(ConditionModel vm)
        {
            // Unlike actions, every condition with a variable gets an editor.
            if (vm != null && vm.Variable!=null)
            {
                // Clearing before adding keeps ValueControlPane at exactly one editor.
                this.ValueControlPane.Children.Clear();
                Control c = GetControl(vm, vm.Variable);
                ValueControlPane.Children.Add(c);
                c.Focus();
            }
        }

        /// <summary>
        /// Before building an editor, each branch replaces Value with a rule value of the shape
        /// that operator needs, so the binding and converter always see a matching type.
        /// </summary>
        Control GetControl(ConditionModel datacontext, IRuleVariable variable)
        {
            // Every switch case assigns control, and the default label catches unknown variable
            // types, so control is set before MaxWidth is applied.
            Control control = null;
            var valueBinding = new Binding("Value");
            valueBinding.Source = datacontext;
            valueBinding.Converter = new RuleValueConvertor();
            valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            valueBinding.Mode = BindingMode.TwoWay;
            // The lookup test comes first because LookupVariable is handled without reading a
            // VariableType.
            bool lookup = variable is LookupVariable;
            if (lookup)
            {
                var lookupvar = variable as LookupVariable;
                control = new ComboBox()
                {
                    MinWidth=100,
                    ItemsSource = lookupvar.Keys.Select(e => new ComboBoxItem() { Tag = e.Id, Content = e.Name })
                };
                ((ComboBox)control).SelectedValuePath = "Content";
                // SelectedValuePath is "Content", so the converter receives the key's Name, not
                // its Id, and Value is not replaced beforehand in this branch.
                valueBinding.ConverterParameter = typeof(LookupValue);
                control.SetBinding(ComboBox.SelectedValueProperty, valueBinding);
            }
            else
            {
                var vartype = (variable as Variable).Type;
                // This parameter follows the variable's type; the "Length Between" and "Length"
                // branches overwrite it with an integer type.
                valueBinding.ConverterParameter = RuleVariableHellper.GetIRuleValueType(variable as Variable);
                switch (vartype)
                {
                    case VariableType.INTEGER:
                        // "Between" needs a start and end, so it gets a range control and an
                        // IntValueRange.
                        if (datacontext.Operator == "Between")
                        {
                            // A Value that is already an IntValueRange is kept, so switching the
                            // operator away and back to "Between" reuses it; anything else, such
                            // as a single IntValue, is dropped for an empty range.
                            if (!(datacontext.Value is IntValueRange))
                                datacontext.Value = new IntValueRange();
                            var inttextBox = new IntRangeCtrl();
                            control = inttextBox;
                            control.MinWidth = 200;
                            control.SetBinding(IntRangeCtrl.CustomValueProperty, valueBinding);
                            // CustomValue is set directly after binding so the control shows the
                            // range just placed on the model.
                            inttextBox.CustomValue = datacontext.Value as IntValueRange;
                        }
                        else
                        {
                            // Any other Value, including a range left by "Between", becomes a new
                            // empty IntValue, so both range ends are lost.
                            if (!(datacontext.Value is IntValue))
                                datacontext.Value = new IntValue();
                            control = new TextBox();
                            control.MinWidth = 120;
                            TextBoxFilterService.SetFilter(control, TextBoxFilterType.Integer);
                            control.SetBinding(TextBox.TextProperty, valueBinding);
                        }
                        break;
                    case VariableType.DECIMAL:
                        // The decimal branch mirrors the integer one, with DecimalValueRange,
                        // DecimalRangeCtrl and the Decimal input filter.
                        if (datacontext.Operator == "Between")
                        {
                            if (!(datacontext.Value is DecimalValueRange))
                                datacontext.Value = new DecimalValueRange();
                            var inttextBox = new DecimalRangeCtrl();
                            control = inttextBox;
                            control.MinWidth = 200;
                            control.SetBinding(DecimalRangeCtrl.CustomValueProperty, valueBinding);
                            inttextBox.CustomValue = datacontext.Value as DecimalValueRange;
                        }
                        else
                        {
                            if (!(datacontext.Value is DecimalValue))
                                datacontext.Value = new DecimalValue();
                            control = new TextBox();
                            control.MinWidth = 120;
                            TextBoxFilterService.SetFilter(control, TextBoxFilterType.Decimal);
                            control.SetBinding(TextBox.TextProperty, valueBinding);
                        }

                        break;
                    // Operators are matched as exact strings, so a differently cased or spaced
                    // name falls through to the plain text box.
                    case VariableType.STRING:
                    default:
                        // "Length Between" compares string length, so it reuses the integer range
                        // control and overrides the converter parameter to IntValueRange instead
                        // of the string type.
                        if (datacontext.Operator == "Length Between")
                        {
                            if (!(datacontext.Value is IntValueRange))
                            {
                                datacontext.Value = new IntValueRange();
                            }
                            var inttextBox = new IntRangeCtrl();
                            control = inttextBox;
                            control.MinWidth = 200;
                            valueBinding.ConverterParameter = typeof(IntValueRange);
                            control.SetBinding(IntRangeCtrl.CustomValueProperty, valueBinding);
                            inttextBox.CustomValue = datacontext.Value as IntValueRange;
                        }
                        else
                        {
                            // For operators other than "Length", Value is left as it is, no input
                            // filter is set, and the converter parameter stays the one taken from
                            // the variable.
                            control = new TextBox();
                            // "Length" keeps the text box but holds an integer, filtered to
                            // positive whole numbers.
                            if (datacontext.Operator == "Length")
                            {
                                // Only a StringValue is converted to a length; an IntValue is kept
                                // unchanged, and any other value, null included, becomes an empty
                                // IntValue.
                                if (datacontext.Value != null && datacontext.Value is StringValue)
                                {
                                    int length;
                                    // A previous string value is carried over as a length when it
                                    // parses; otherwise TryParse leaves 0, e.g. "12" becomes 12
                                    // and "abc" becomes 0.
                                    int.TryParse((datacontext.Value as StringValue).Value, out length);
                                    datacontext.Value = new IntValue() { Value = length };
                                }
                                else if (!(datacontext.Value is IntValue))
                                {
                                    datacontext.Value = new IntValue();
                                }
                                // The parameter must match the IntValue now held by the model, not
                                // the string type set from the variable.
                                valueBinding.ConverterParameter = typeof(IntValue);
                                TextBoxFilterService.SetFilter(control, TextBoxFilterType.PositiveInteger);
                            }
                            control.MinWidth = 120;
                            control.SetBinding(TextBox.TextProperty, valueBinding);
                        }
                        break;
                    case VariableType.DATE:
                        if (datacontext.Operator == "Between")
                        {
                            // Same keep-or-replace rule as the integer range: an existing
                            // DateValueRange survives, any other Value becomes an empty
                            // DateValueRange.
                            if (!(datacontext.Value is DateValueRange))
                                datacontext.Value = new DateValueRange();
                            var daterange = new DateRangeCtrl();
                            control = daterange;
                            control.SetBinding(DateRangeCtrl.CustomValueProperty, valueBinding);
                            daterange.CustomValue = datacontext.Value as DateValueRange;
                        }
                        else if (datacontext.Operator == "Today")
                        {
                            if (!(datacontext.Value is TodayDateRuleValue))
                                datacontext.Value = new TodayDateRuleValue();
                            // This editor sets no MinWidth, unlike the other editors.
                            control = new TodayDateRuleCtrl();
                            // This editor is not bound to Value; it edits the TodayDateRuleValue
                            // object that the model already holds.
                            control.DataContext = new TodayDateRuleViewModel(datacontext.Value as TodayDateRuleValue);
                        }
                        else
                        {
                            // A TodayDateRuleValue or DateValueRange left by another operator is
                            // replaced by an empty DateValue.
                            if (!(datacontext.Value is DateValue))
                                datacontext.Value = new DateValue();
                            // IsTodayHighlighted only marks today in the calendar; it does not
                            // select a date.
                            control = new DatePicker()
                            {
                                IsTodayHighlighted=true
                            };

                            control.SetBinding(DatePicker.SelectedDateProperty, valueBinding);
                        }
                        break;
                    case VariableType.BOOLEAN:
                        // Value is not replaced here, so the converter receives whatever value the
                        // model already holds, together with the selected "True" or "False"
                        // string.
                        var cmbool = new ComboBox();
                        cmbool.MinWidth = 100;
                        // Same yes/no strings as in SingleAction; no operator changes this editor.
                        cmbool.ItemsSource = new List<string>() { "True", "False" };
                        cmbool.SetBinding(ComboBox.SelectedValueProperty, valueBinding);
                        control = cmbool;
                        break;
                }
            }
            // The cap applies to every editor built above, including the wider range controls.
            control.MaxWidth = 450;
            return control;
        }
        #endregion

        
    }
}
