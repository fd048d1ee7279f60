/*
 * Builds data grid header styles and per-cell DataTemplates at run time by assembling XAML text
 * and parsing it with XamlReader. A shared wrapper, prepared once in the static constructor,
 * declares the XML namespaces for the custom controls, the helpers, the toolkit and the sdk
 * controls, and places each generated control inside a padded Grid. GetViewControlTemplate
 * produces read-only display cells and GetEditControlTemplate produces editing cells. Both choose
 * the control from a controlType label and the variable's VariableType, and most controls bind the
 * named property through a converter resource keyed rvc, which must be resolvable where the
 * template is used.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Text;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    public static class TemplateHelper
    {
        /// <summary>
        /// This is a composite format string whose {0} receives the generated control markup. Any
        /// other literal brace added to it must be doubled, or String.Format will throw a
        /// FormatException.
        /// </summary>
        private static string BaseDataTemplate = string.Empty;

        /// <summary>
        /// The static constructor runs once before first use, so every template parse reuses the
        /// same namespace declarations.
        /// </summary>
        static TemplateHelper()
        {
            BaseDataTemplate = new StringBuilder("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"")
         .Append(" xmlns:my=\"clr-namespace:NorbeVex.BusinessRules.UI.Controls;assembly=NorbeVex.BusinessRules.UI\"")
         .Append(" xmlns:Helpers=\"clr-namespace:NorbeVex.BusinessRules.UI.Helpers;assembly=NorbeVex.BusinessRules.UI\"")
         .Append(" xmlns:dataprimitives=\"clr-namespace:System.Windows.Controls.Primitives;assembly=System.Windows.Controls.Data\"")
         .Append(" xmlns:toolkit=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit\" ")
         .Append(" xmlns:sdk=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk\" >")
         .Append("<Grid Margin='5,1' VerticalAlignment='Stretch' HorizontalAlignment='Stretch'>")
         .Append("{0}")
         .Append("</Grid>")
         .Append("</DataTemplate>").ToString();
        }

        /// <summary>
        /// Each call creates a new Style for DataGridColumnHeader. If the application resources
        /// lack myDataGridColumnHeaderStyle, the as cast yields null and the style simply has no
        /// base style.
        /// </summary>
        public static Style GetHeaderStyle()
        {
            Style myHeaderStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            myHeaderStyle.BasedOn = Application.Current.Resources["myDataGridColumnHeaderStyle"] as Style;

            // The header content object must expose DisplayName and Description properties, which
            // become the centered header text and its tooltip.
            DataTemplate headerTempate = (DataTemplate)XamlReader.Parse(
                                            "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">"
                                            + "<TextBlock Text=\"{Binding Path=DisplayName}\" HorizontalAlignment='Center' ToolTipService.ToolTip=\"{Binding Path=Description}\"/>"
                                            + "</DataTemplate>");

            myHeaderStyle.Setters.Add(new Setter(System.Windows.Controls.Primitives.DataGridColumnHeader.ContentTemplateProperty, headerTempate));

            return myHeaderStyle;
        }

        /// <summary>
        /// Every control type other than Check Box renders the same read-only TextBlock, so the
        /// listed labels only show which inputs share this display.
        /// </summary>
        public static DataTemplate GetViewControlTemplate(string columnName,string controlType,IRuleVariable variable)
        {
            StringBuilder stringTemplate = new StringBuilder();
            // A variable that is not a Variable is treated as LOV, which gets no date format and
            // no right alignment.
            VariableType type = VariableType.LOV;

            if (variable is Variable)
                type = ((Variable)variable).Type;
            
            switch (controlType)
            {
                case "Date Picker":
                case "Spin Box":
                case "Drop Down Box":
                case "Text Box":
                case "Text Box Range":
                case "Drop Down Box Range":
                case "Spin Box Range":
                case "Date Picker Range":
                default:
                    stringTemplate.Append("<TextBlock MinHeight='25' MinWidth='100' HorizontalAlignment='Stretch' VerticalAlignment='Center' TextWrapping='Wrap'")
                                  .Append(" Text=\"{Binding ")
                                  .Append(columnName)
                                  .Append(" ,Converter={StaticResource rvc} ")
                                  .Append( type == VariableType.Date  ? ", StringFormat=d" : string.Empty)
                                  .Append(" }\"");
                    // Numbers are right-aligned with a small right margin so that digits line up
                    // down the column.
                    if (type == VariableType.Decimal || type == VariableType.Int)
                    {
                        stringTemplate.Append(" TextAlignment='Right' Margin='0,0,5,0'");
                    }
                    stringTemplate.Append(" />");
                    break;
                case "Check Box":
                    // The box is disabled and bound OneWay, so it shows the stored bool but the
                    // user cannot change it, and ConvertBack is never called.
                    stringTemplate.Append("<CheckBox IsEnabled='False' MinHeight='25' MinWidth='75' HorizontalAlignment='Center' VerticalAlignment='Center' IsChecked=\"{Binding ")
                                  .Append(columnName)
                                  .Append(", Mode=OneWay, Converter={StaticResource rvc}}\" />");
                    break;
            }

            // The control markup is passed as a format argument rather than as the format string,
            // so the braces of its Binding expressions are copied literally.
            return (DataTemplate)XamlReader.Parse(String.Format(BaseDataTemplate, stringTemplate.ToString()));
        }

        /// <summary>
        /// Editing templates bind TwoWay so that changes flow back through the converter's
        /// ConvertBack into the bound rule value.
        /// </summary>
        public static DataTemplate GetEditControlTemplate(string columnName, string controlType, IRuleVariable variable)
        {
            StringBuilder stringTemplate = new StringBuilder();
            var type = (variable as Variable).Type;
            switch (controlType)
            {
                case "Text Box":
                default:
                    // Any unrecognised control label falls through to this plain TextBox.
                    stringTemplate.Append("<TextBox MinHeight='25' Width='100' VerticalAlignment='Center' HorizontalAlignment='Stretch'");
                    if (type == VariableType.Decimal || type == VariableType.Int)
                    {
                        stringTemplate.Append(" TextAlignment='Right'");
                    }
                    // With ValidatesOnExceptions, a conversion exception raised in ConvertBack,
                    // such as one from unparsable number text, is shown as a validation error on
                    // the box instead of escaping the binding.
                    stringTemplate.Append(" Text=\"{Binding ")
                                  .Append(columnName)
                                  .Append(", Mode=TwoWay, Converter={StaticResource rvc}, NotifyOnValidationError=True,")
                                  .Append("ValidatesOnNotifyDataErrors=True,")
                                  .Append("ValidatesOnDataErrors=True,ValidatesOnExceptions=True}\" />");
                    break;
                case "Text Box Range":
                    if (type == VariableType.Int)
                    {
                        // Range editors bind CustomValue without the converter, so the bound
                        // property holds the range object itself. DisplaySpinBox='False' asks the
                        // control for plain entry without spinners.
                        stringTemplate.Append("<my:IntRangeCtrl DisplaySpinBox='False' MinHeight='25' VerticalAlignment='Center' HorizontalAlignment='Center' CustomValue=\"{Binding Path=")
                                      .Append(columnName)
                                      .Append(", Mode=TwoWay }\" />");
                    }
                    else if (type == VariableType.Decimal)
                    {
                        stringTemplate.Append("<my:DecimalRangeCtrl DisplaySpinBox='False' MinHeight='25' VerticalAlignment='Center' HorizontalAlignment='Center' CustomValue=\"{Binding Path=")
                                     .Append(columnName)
                                     .Append(", Mode=TwoWay }\" />");
                    }
                    break;
                case "Drop Down Box":
                    // SelectedValuePath='Tag' makes the selected value the item's Tag, which holds
                    // the entry Id. In the other direction, Convert hands the bound LookupValue's
                    // Id to this untyped property, so the matching item appears selected.
                    stringTemplate.Append("<ComboBox MinHeight='25' MinWidth='100' VerticalAlignment='Center' HorizontalAlignment='Stretch'")
                                  .Append(" SelectedValue=\"{Binding ")
                                  .Append(columnName)
                                  .Append(", Mode=TwoWay, Converter={StaticResource rvc}}\" SelectedValuePath='Tag'>");
                    stringTemplate.Append("<ComboBox.Items>");
                    if (variable is LookupVariable)
                    {
                        // One item is written into the markup per LookupEntry, so the list is
                        // fixed when the template is built and later changes to Keys are not
                        // reflected.
                        foreach (var key in ((LookupVariable)variable).Keys as System.Collections.Generic.List<LookupEntry>)
                        {
                            stringTemplate.Append(string.Format("<ComboBoxItem Tag=\"{0}\" Content=\"{1}\" />", key.Id, key.Name));
                        }
                    }
                    stringTemplate.Append("</ComboBox.Items>");
                    stringTemplate.Append("</ComboBox>");
                    break;
                case "Drop Down Box Range":
                    break;
                case "Check Box":
                    stringTemplate.Append("<CheckBox MinHeight='25' MinWidth='75' VerticalAlignment='Center' HorizontalAlignment='Center' IsChecked=\"{Binding ")
                    .Append(columnName)
                    .Append(", Mode=TwoWay, Converter={StaticResource rvc}}\" />");
                    break;
                case "Date Picker":
                    // SelectedDate is a nullable DateTime, so Convert supplies either the stored
                    // date or the current date and time when nothing is stored.
                    stringTemplate.Append("<sdk:DatePicker MinHeight='25' MinWidth='75' VerticalAlignment='Center' HorizontalAlignment='Stretch' SelectedDate=\"{Binding ")
                    .Append(columnName)
                    .Append(", Mode=TwoWay, Converter={StaticResource rvc}}\" />");
                    break;
                case "Date Picker Range":
                     stringTemplate.Append("<my:DateRangeCtrl MinHeight='25' VerticalAlignment='Center' HorizontalAlignment='Stretch' CustomValue=\"{Binding Path=")
                                   .Append(columnName)
                                   .Append(", Mode=TwoWay }\" />");
                    break;
                 case "Spin Box":
                    // The numeric box is capped at int.MaxValue. Decimal variables also get two
                    // decimal places and a step of 0.25.
                    stringTemplate.Append("<toolkit:NumericUpDown MinHeight='25' Maximum='")
                                 .Append(int.MaxValue)
                                 .Append("' MinWidth='75'");
                    if (variable is Variable)
                    {
                        if (((Variable)variable).Type == VariableType.Decimal)
                        {
                            stringTemplate.Append(" DecimalPlaces='2' Increment='.25'");
                        }
                    }
                    stringTemplate.Append(" VerticalAlignment='Center' HorizontalAlignment='Stretch' Value=\"{Binding ")
                                      .Append(columnName)
                                      .Append(" , Mode=TwoWay, Converter={StaticResource rvc}}\"/>");
                    break;
                case "Spin Box Range":
                    if (type == VariableType.Int)
                    {
                        // These are the same range controls as Text Box Range, but with
                        // DisplaySpinBox='True' and stretched horizontally.
                        stringTemplate.Append("<my:IntRangeCtrl DisplaySpinBox='True' MinHeight='25' VerticalAlignment='Center' HorizontalAlignment='Stretch' CustomValue=\"{Binding Path=")
                                        .Append(columnName)
                                        .Append(", Mode=TwoWay }\" />");
                    }
                    else if (type == VariableType.Decimal)
                    {
                        stringTemplate.Append("<my:DecimalRangeCtrl DisplaySpinBox='True' MinHeight='25' VerticalAlignment='Center' HorizontalAlignment='Stretch' CustomValue=\"{Binding Path=")
                                     .Append(columnName)
                                     .Append(", Mode=TwoWay }\" />");
                    }
                    break;
            }

            return (DataTemplate)XamlReader.Parse(String.Format(BaseDataTemplate, stringTemplate.ToString()));
        }
    }
}
