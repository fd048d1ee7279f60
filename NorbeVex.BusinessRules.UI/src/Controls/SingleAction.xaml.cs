/*
 * Hosts the value editor for one rule action. When the DataContext becomes an ActionModel, the
 * control subscribes to its changes and builds an editor, and it rebuilds that editor whenever the
 * model's Operator changes. GetControl chooses the editor from the action's variable: a combo box
 * of lookup keys, filtered text boxes for integers and decimals, a date picker, a True/False combo
 * box, or a plain text box. Each editor is bound two-way to the model's Value through
 * RuleValueConvertor, with a converter parameter naming the target value type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeVex.BusinessRules.UI.Helpers;
using System.Windows.Data;
using NorbeVex.BusinessRules.UI.Models;
using System.ComponentModel;
using NorbeVex.Rules.Core;
namespace NorbeVex.BusinessRules.UI.Controls
{
    public partial class SingleAction : UserControl
    {
        public SingleAction()
        {
            InitializeComponent();
            // A DataContext that is null or not an ActionModel leaves whatever editor is already
            // in the pane.
            this.DataContextChanged += (s, e) => 
            {
                var atm = this.DataContext as ActionModel;
                if (atm != null)
                {
                    atm.PropertyChanged += vm_PropertyChanged;
                    AddValueControl(atm);
                }
            };
        }

  

        /// <summary>
        /// Only an Operator change rebuilds the editor; changes to Value or other properties leave
        /// the current editor in place.
        /// </summary>
        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Operator")
            {
                var vm = sender as ActionModel;
                AddValueControl(vm);
            }
        }

        void AddValueControl(ActionModel vm)
        {
            // GenericAction models and actions with no variable get no new editor, and the pane
            // keeps its previous contents.
            if (vm != null && !(vm.Model is GenericAction) && vm.Variable!=null)
            {
                // The pane is cleared first so that it only ever holds the one current editor.
                this.ValueControlPane.Children.Clear();
                Control c = null;
                c = GetControl(vm, vm.Variable);
                ValueControlPane.Children.Add(c);
                // The new editor takes focus so the user can type right after picking an operator.
                c.Focus();
            }
        }

        Control GetControl(object datacontext, IRuleVariable variable)
        {
            Control control = null;
            var valueBinding = new Binding("Value");
            valueBinding.Source = datacontext;
            valueBinding.Converter = new RuleValueConvertor();
            // The PropertyChanged trigger pushes each keystroke or selection to the model, rather
            // than waiting for focus to leave.
            valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            valueBinding.Mode = BindingMode.TwoWay;
            bool lookup = variable is LookupVariable;
            if (lookup)
            {
                // Each item carries the key's Id in Tag and its Name as Content. With
                // SelectedValuePath set to Content, the key name is the value bound and converted
                // as a LookupValue.
                var lookupvar = variable as LookupVariable;
                control = new ComboBox()
                {
                    MinWidth=100,
                    ItemsSource = lookupvar.Keys.Select(e => new ComboBoxItem() { Tag = e.Id, Content = e.Name })
                };
                ((ComboBox)control).SelectedValuePath = "Content";
                valueBinding.ConverterParameter = typeof(LookupValue);
                control.SetBinding(ComboBox.SelectedValueProperty, valueBinding);
            }
            else
            {
                // Any variable that is not a lookup is treated as a Variable, whose Type selects
                // the editor and whose value type becomes the converter parameter.
                var vartype = (variable as Variable).Type;
                valueBinding.ConverterParameter = RuleVariableHellper.GetIRuleValueType(variable as Variable);
                switch (vartype)
                {
                    case VariableType.INTEGER:
                        control = new TextBox();
                        control.MinWidth = 120;
                        TextBoxFilterService.SetFilter(control, TextBoxFilterType.Integer);
                        control.SetBinding(TextBox.TextProperty, valueBinding);
                        break;
                    case VariableType.DECIMAL:
                        control = new TextBox();
                        control.MinWidth = 120;
                        TextBoxFilterService.SetFilter(control, TextBoxFilterType.Decimal);
                        control.SetBinding(TextBox.TextProperty, valueBinding);
                        break;
                    case VariableType.STRING:
                    // The default shares the STRING branch, so an unlisted type still gets a
                    // plain, unfiltered text box.
                    default:
                        control = new TextBox();
                        control.MinWidth = 120;
                        control.SetBinding(TextBox.TextProperty, valueBinding);
                        break;
                    case VariableType.DATE:
                        control = new DatePicker();
                        control.SetBinding(DatePicker.SelectedDateProperty, valueBinding);
                        break;
                    case VariableType.BOOLEAN:
                        var cmbool = new ComboBox();
                        cmbool.MinWidth = 100;
                        // The items are plain strings, so RuleValueConvertor maps between them and
                        // the boolean value type given as its parameter.
                        cmbool.ItemsSource = new List<string>() { "True", "False" };
                        cmbool.SetBinding(ComboBox.SelectedValueProperty, valueBinding);
                        control = cmbool;
                        break;
                }
            }
            // This width cap applies to every editor built above, including the lookup combo box.
            control.MaxWidth = 450;
            return control;
        }

    }
}
