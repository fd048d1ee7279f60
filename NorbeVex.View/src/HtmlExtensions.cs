#region Namespace Directives
#region Framework Directives
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Text;
#endregion

#region Library Directives
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.ViewManagement;
using NorbeVex.View.Controls.CelloGrid;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.VirtualEntityManagement;

using System.IO;

using System.Web.Optimization;

using NorbeVex.ServiceContracts.GlobalVariableManagement;
#endregion

#region Model Directives
using NorbeVex.Model;
using NorbeVex.ServiceProxies.ViewManagement;
using NorbeVex.View.Controls;
#endregion
#endregion Namespace Directives

namespace NorbeVex.View
{
    /// <summary>
    /// Helper To Get JQuery Date Format
    /// </summary>

    public static class HtmlExtensions
    {
        /// <summary>
        /// Returns date format in jquery format like dd-mm-yy
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string JQueryDateFormat(this HtmlHelper html)
        {
            return DateTimeHelper.JQueryDateFormat();
        }

        /// <summary>
        /// Returns browser culture date format in jquery format like dd-mm-yy
        /// </summary>
        /// <param name="html"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string JQueryDateFormat(this HtmlHelper html, string format)
        {
            return DateTimeHelper.JQueryDateFormat(format);
        }

        /// <summary>
        /// Returns enum Items as List<Selectlistitem> which is helpfull for dropdown
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="selectedValue"></param>
        /// <param name="addEmpty"></param>
        /// <param name="emptyText"></param>
        /// <returns></returns>
        public static List<System.Web.Mvc.SelectListItem> ToSelectList( this Type enumType, object selectedValue = null, bool addEmpty = false, string emptyText = "All")
        {
            // Only enum types have System.Enum as their direct base type. Any other type returns
            // null rather than an empty list.
            if(enumType.BaseType != typeof(Enum))
            {
                return null;
            }

            Array values = Enum.GetValues(enumType);
            List<SelectListItem> items = new List<SelectListItem>();
            foreach (var item in values)
            {
                items.Add(new System.Web.Mvc.SelectListItem
                            {
                                Value = item.ToString(),
                                Text = Enum.GetName(enumType, item),
                                Selected = (selectedValue != null && item.Equals(selectedValue))
                            });
            }

            if(addEmpty)
            {
                // The empty entry goes first, has an empty value and is never marked selected.
                items.Insert(0, new System.Web.Mvc.SelectListItem 
                {
                    Text = emptyText,
                    Value = String.Empty
                });
            }

            return items;
        }

        /// <summary>
        /// Returns the enum names as a javascript array string
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static string ToJsArray(this Type enumType)
        {
            if (enumType.BaseType != typeof(Enum))
            {
                return null;
            }
            string[] values = Enum.GetNames(enumType);
            // For example, an enum {Open, Closed} gives "['Open','Closed']". Names are not
            // escaped.
            return String.Format(CultureInfo.InvariantCulture,"['{0}']",String.Join("','", values));
        }

        /// <summary>
        /// Return the Name of entityFieldTypeGuid
        /// </summary>
        /// <param name="entityFieldTypeGuid">Entity Field Type Gard</param>
        /// <returns>Name of EntityFildType</returns>
        public static string GetDataFieldTypeDisplayName(string entityFieldTypeGuid)
        {
            // The GUID match is exact and case-sensitive. Any other string, including null, is
            // reported as "Text".
            switch (entityFieldTypeGuid)
            {
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    return "Boolean";
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    return "Date";
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    return "Float";
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    return "Int";
                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    return "PickupList";
                case "f195bb56-894f-4ab0-9fc3-de7baf40ff31":
                    return "Entity";
                case "baf4eade-cf20-4345-a2da-03aa0b47d51c":
                    return "File";
                default:
                    return "Text";
            }
        }

        #region CelloGrid

        /// <summary>
        /// CelloGrid
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="dataSource"></param>
        /// <param name="dataViewId"></param>
        /// <param name="tenantId"></param>
        /// <param name="gridProperty"></param>
        /// <param name="autoGenerate"></param>
        /// <returns></returns>
        public static CelloGrid<T> CelloGrid<T>(this HtmlHelper htmlHelper, IEnumerable<T> dataSource, string dataViewId, string tenantId, GridProperty gridProperty, bool autoGenerate = false) where T : BaseEntity
        {
            return new CelloGrid<T>(htmlHelper, dataSource, dataViewId, tenantId, gridProperty, autoGenerate);
        }

        /// <summary>
        /// CelloGrid
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="dataSource"></param>
        /// <param name="dataViewId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public static CelloGrid<T> CelloGrid<T>(this HtmlHelper htmlHelper, IEnumerable<T> dataSource, string dataViewId, string tenantId) where T : BaseEntity
        {
            return new CelloGrid<T>(htmlHelper, dataSource, dataViewId, tenantId);
        }

        /// <summary>
        /// GridProperty
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="dataSource"></param>
        /// <param name="dataViewId"></param>
        /// <param name="tenantId"></param>
        /// <param name="modelPrefix"></param>
        /// <returns></returns>
        public static CelloGrid<T> CelloKendoGrid<T>(this HtmlHelper htmlHelper, IEnumerable<T> dataSource, string dataViewId, string tenantId, string modelPrefix) where T : BaseEntity
        {
            // Kendo grids always use the given model prefix and the default GridProperty settings
            // for everything else.
            return new CelloGrid<T>(htmlHelper, dataSource, dataViewId, tenantId, new GridProperty { GridRenderer = GridRenderer.Kendo, ModelPrefix = modelPrefix });
        } 
        #endregion

        #region CelloTextBox

        /// <summary>
        /// Extension method to render Cello TextBox
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">Value of the textbox</param>
        /// <param name="requiredPermissionForEditability">The Required Permission For Editability.</param>
        /// <param name="requiredPermissionForVisibility">Required Permission For Visibility</param>
        /// <returns>Rendered html textbox control</returns>
        public static string CelloTextBox(this HtmlHelper htmlHelper, string name, object value, string requiredPermissionForEditability, string requiredPermissionForVisibility)
        {
            return new CelloTextBoxControl(htmlHelper, name, value, null, requiredPermissionForVisibility, requiredPermissionForEditability).Render();
        }

        /// <summary>
        /// Extension method to render Cello TextBox
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">Value of the textbox</param>
        /// <param name="requiredPermissionForEditability">The Required Permission For Editability.</param>
        /// <returns>Rendered html textbox control</returns>
        public static string CelloTextBox(this HtmlHelper htmlHelper, string name, object value, string requiredPermissionForEditability)
        {
            return new CelloTextBoxControl(htmlHelper, name, value, null, null, requiredPermissionForEditability).Render();
        }

        /// <summary>
        /// Extension method to render Cello TextBox
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">Value of the textbox</param>
        /// <param name="htmlAttributes">Html Attributes</param>
        /// <param name="requiredPermissionForEditability">The Required Permission For Editability.</param>
        /// <param name="requiredPermissionForVisibility">Required Permission For Visibility</param>
        /// <returns>Rendered html textbox control</returns>
        public static string CelloTextBox(this HtmlHelper htmlHelper, string name, object value, string requiredPermissionForEditability, string requiredPermissionForVisibility, Dictionary<string, object> htmlAttributes)
        {
            return new CelloTextBoxControl(htmlHelper, name, value, htmlAttributes, requiredPermissionForVisibility, requiredPermissionForEditability).Render();
        }

        /// <summary>
        /// Extension method to render Cello TextBox
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">Value of the textbox</param>
        /// <returns>Rendered html textbox control</returns>
        public static string CelloTextBox(this HtmlHelper htmlHelper, string name, object value)
        {
            return new CelloTextBoxControl(htmlHelper, name, value, null).Render();
        }
        #endregion


        #region CelloCheckbox
        /// <summary>
        /// Extension method to render the checkbox
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form field name of the checkbox</param>
        /// <param name="isChecked">Whether checked or not</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckbox(this HtmlHelper htmlHelper, string name, bool isChecked)
        {
            return new CelloCheckboxControl(htmlHelper, name, isChecked).Render();
        }

        /// <summary>
        /// Extension method to render the checkbox
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form field name of the checkbox</param>
        /// <param name="isChecked">Whether checked or not</param>
        /// <param name="htmlAttributes">Html attributes for the checkbox</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckbox(this HtmlHelper htmlHelper, string name, bool isChecked, Dictionary<string, object> htmlAttributes)
        {
            return new CelloCheckboxControl(htmlHelper, name, isChecked, htmlAttributes).Render();
        }
        #endregion

        #region CelloRadioButton
        /// <summary>
        /// Extension method to render the radio button control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form field name of the radio button</param>
        /// <param name="value">Value of the radio button</param>
        /// <param name="isChecked">Whether checked or not</param>
        /// <returns>Html markup for the radio button</returns>
        public static string CelloRadioButton(this HtmlHelper htmlHelper, string name, object value, bool isChecked)
        {
            return new CelloRadioButtonControl(htmlHelper, name, value, isChecked).Render();
        }
        #endregion

        #region CelloLabel
        /// <summary>
        /// Extension method to render the label control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formFieldName">Form field name</param>
        /// <param name="value">Text for the label control</param>
        /// <returns>Html markup for the label control</returns>
        public static string CelloLabel(this HtmlHelper htmlHelper, string formFieldName, object value)
        {
            return new CelloLabelControl(htmlHelper, formFieldName, value, String.Empty).Render();
        }

        /// <summary>
        /// Extension method to render the label control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formFieldName">Form field name</param>
        /// <param name="value">Text for the label control</param>
        /// <param name="htmlAttributeString">Html attributes to be rendered into the label control</param>
        /// <returns></returns>
        public static string CelloLabel(this HtmlHelper htmlHelper, string formFieldName, object value, string htmlAttributeString)
        {
            return new CelloLabelControl(htmlHelper, formFieldName, value, htmlAttributeString).Render();
        }

        /// <summary>
        /// Extension method to render the label control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formFieldName">Form field name</param>
        /// <param name="value">Text for the label control</param>
        /// <param name="htmlAttributes">Html attributes to be rendered into the label control</param>
        /// <returns></returns>
        public static string CelloLabel(this HtmlHelper htmlHelper, string formFieldName, object value, Dictionary<string, object> htmlAttributes)
        {
            return new CelloLabelControl(htmlHelper, formFieldName, value, htmlAttributes).Render();
        }

        /// <summary>
        /// Extension method to render the label control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formFieldName">Form field name</param>
        /// <returns>Html markup for the label control</returns>
        public static string CelloLabel(this HtmlHelper htmlHelper, string formFieldName)
        {
            return new CelloLabelControl(htmlHelper, formFieldName, null, String.Empty).Render();
        }
        #endregion

        #region CelloTextArea
        /// <summary>
        /// Extension method to render the Cello TextArea
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field name</param>
        /// <param name="value">Value of the textarea</param>
        /// <returns>Html markup for the CelloTextbox</returns>
        public static string CelloTextArea(this HtmlHelper htmlHelper, string name, string value)
        {
            return new CelloTextAreaControl(htmlHelper, name, value).Render();
        }

        /// <summary>
        /// Extension method to render the Cello TextArea
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field name</param>
        /// <param name="value">Value of the textarea</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <returns>Html markup for the CelloTextbox</returns>
        public static string CelloTextArea(this HtmlHelper htmlHelper, string name, string value, Dictionary<string, object> htmlAttributes)
        {
            return new CelloTextAreaControl(htmlHelper, name, value, 0, 0, htmlAttributes, null, null).Render();
        }

        /// <summary>
        /// Extension method to render the Cello TextArea
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field name</param>
        /// <param name="value">Value of the textarea</param>
        /// <param name="noOfRows">No of rows for the text area control. Default value is 2</param>
        /// <param name="noOfColumns">No of columns for the text area control. Default value is 20</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <returns>Html markup for the CelloTextbox</returns>
        public static string CelloTextArea(this HtmlHelper htmlHelper, string name, string value, int noOfRows, int noOfColumns, Dictionary<string, object> htmlAttributes)
        {
            return new CelloTextAreaControl(htmlHelper, name, value, noOfRows, noOfColumns, htmlAttributes, null, null).Render();
        }

        /// <summary>
        /// Extension method to render the Cello TextArea
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field name</param>
        /// <param name="value">Value of the textarea</param>
        /// <param name="noOfRows">No of rows for the text area control. Default value is 2</param>
        /// <param name="noOfColumns">No of columns for the text area control. Default value is 20</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <param name="requiredPermissionForEditability">The Required Permission For Editability.</param>
        /// <param name="requiredPermissionForVisibility">Required Permission For Visibility</param>
        /// <returns>Html markup for the CelloTextbox</returns>
        public static string CelloTextArea(this HtmlHelper htmlHelper, string name, string value, int noOfRows, int noOfColumns, Dictionary<string, object> htmlAttributes, string requiredPermissionForEditability, string requiredPermissionForVisibility)
        {
            return new CelloTextAreaControl(htmlHelper, name, value, noOfRows, noOfColumns, htmlAttributes, requiredPermissionForVisibility, requiredPermissionForEditability).Render();
        }
        #endregion

        #region CelloCheckBox
        /// <summary>
        /// Extension method to render the Cello CheckBox control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field Name of the checkbox</param>
        /// <param name="isChecked">Whether checked or not</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckBox(this HtmlHelper htmlHelper, string name, bool isChecked, Dictionary<string, object> htmlAttributes)
        {
            return htmlHelper.CheckBox(name, isChecked, htmlAttributes).ToHtmlString();
        }

        /// <summary>
        /// Extension method to render the Cello CheckBox control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field Name of the checkbox</param>
        /// <param name="isChecked">Whether checked or not</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckBox(this HtmlHelper htmlHelper, string name, bool isChecked)
        {
            return htmlHelper.CheckBox(name, isChecked, (IDictionary<string, object>)null).ToHtmlString();
        }

        /// <summary>
        /// Extension method to render the Cello CheckBox control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field Name of the checkbox</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckBox(this HtmlHelper htmlHelper, string name, Dictionary<string, object> htmlAttributes)
        {
            return htmlHelper.CheckBox(name, false, htmlAttributes).ToHtmlString();
        }

        /// <summary>
        /// Extension method to render the Cello CheckBox control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field Name of the checkbox</param>
        /// <returns>Html markup for the checkbox</returns>
        public static string CelloCheckBox(this HtmlHelper htmlHelper, string name)
        {
            return htmlHelper.CheckBox(name, false, (IDictionary<string, object>)null).ToHtmlString();
        }
        #endregion

        #region CelloCalendar
        /// <summary>
        /// Extension method to render the Cello Calendar control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form field name of the calendar control</param>
        /// <param name="value">Value of the calendar</param>
        /// <param name="htmlAttributes"></param>
        /// <returns>Html markup for the Cello calendar control</returns>
        public static string CelloCalendar(this HtmlHelper htmlHelper, string name, string value, Dictionary<string, object> htmlAttributes = null)
        {
            return new CelloCalendarControl(htmlHelper, name, value, htmlAttributes).Render();
        }
        #endregion

        #region CelloDropDown
        /// <summary>
        /// Extension method to render the Cello Drop Down control
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="name">Form Field name of the dropdown control</param>
        /// <param name="selectListItems">List of select list item for the dropdown</param>
        /// <param name="htmlAttributes">Html attributes for the dropdown</param>
        /// <returns>Html markup for the Drop Down control</returns>
        public static string CelloDropDown(this HtmlHelper htmlHelper, string name, IEnumerable<SelectListItem> selectListItems, Dictionary<string, object> htmlAttributes)
        {
            return new CelloDropDownControl(htmlHelper, name, selectListItems, htmlAttributes).Render();
        }
        #endregion

        #region CelloField
        /// <summary>
        /// Extension method to render the Cello Extension Field
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formMode">Mode of the form in which metadata is rendered</param>
        /// <param name="value">Value for the field control</param>
        /// <param name="validationExpression">Validation Expression for the form field</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <param name="modelPrefix">Model Prefix name</param>
        /// <param name="fieldData">Field Datas of Particular Extension Field</param>
        /// <param name="formFieldIdentifier">IDentifier of the Extension Field control</param>
        /// <returns></returns>
        public static string CelloExtensionField(this HtmlHelper htmlHelper, CurrentFormMode formMode, object value, string validationExpression, Dictionary<string, object> htmlAttributes, string modelPrefix, DataViewFieldMetaData fieldData, string formFieldIdentifier)
        {
            string name;
            // Extension fields live under ExtendedRow. For example, prefix "Order" and identifier
            // "Colour" give the name "Order.ExtendedRow.Colour", and with no prefix the name is
            // "ExtendedRow.Colour".
            if (String.IsNullOrEmpty(modelPrefix))
            {
                name = "ExtendedRow." + formFieldIdentifier;
            }
            else
            {
                name = modelPrefix + ".ExtendedRow." + formFieldIdentifier;
            }
            return GetField(htmlHelper, formMode, name, value, validationExpression, htmlAttributes, modelPrefix, fieldData);
        }

        /// <summary>
        /// Extension to get the hidden values of the Metadata
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="value">Value of the filed</param>
        /// <param name="modelPrefix">Model Prefix name</param>
        /// <param name="fieldData">Field Datas of Particular Extension Field</param>
        /// <returns></returns>
        public static string GetCelloHiddenField(this HtmlHelper htmlHelper, object value, string modelPrefix, DataViewFieldMetaData fieldData)
        {
            string name = fieldData.FieldID;
            // The hidden field name follows the same paths that CelloExtensionField and CelloField
            // use, so that the posted value binds to the same model member.
            if (fieldData.IsExtendedField)
            {
                name = String.IsNullOrEmpty(modelPrefix) ? "ExtendedRow." + name : modelPrefix + ".ExtendedRow." + name;
            }
            else
            {
                name = String.IsNullOrEmpty(modelPrefix) ? name : modelPrefix + "." + name;
            }
            return GetHiddenField(htmlHelper, value, name, fieldData);
        }

        /// <summary>
        /// Returns Default Value For Dataview Field
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private static object GetDefaultValue(string defaultValue)
        {
            if(string.IsNullOrWhiteSpace(defaultValue))
            {
                return null;
            }

            // A default value has the form "Type:Name", for example "Request:OrderId". Only the
            // first two parts after splitting on ':' are read, so "Request:a:b" resolves the name
            // "a".
            var splitted = defaultValue.Split(new char[] { ':' });
            if(splitted == null || splitted.Count() < 2)
            {
                return null;
            }

            var defaultValueType = splitted[0];
            var defaultValueString = splitted[1];

            if(string.IsNullOrWhiteSpace(defaultValueType) || string.IsNullOrWhiteSpace(defaultValueString))
            {
                return null;
            }

            object value = null;

            // Only the "Request" type (case-insensitive) is resolved, through the global variable
            // service. Any other type yields null.
            if (defaultValueType.Equals("Request", StringComparison.OrdinalIgnoreCase))
            {
                // The "@Request" scope tells the service to resolve the name against the current
                // request's dynamic variables.
                value = ServiceLocator.Resolve<IGlobalVariableService>().GetDynamicBasedGlobalVariableByName("@Request", defaultValueString);
            }

            return value;
        }

        /// <summary>
        /// Extension to get the hidden values of the fields
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="value">Value of the filed</param>
        /// <param name="name">Name </param>
        /// <param name="fieldData">Field Datas of Particular Extension Field</param>
        /// <returns></returns>
        public static string GetHiddenField(this HtmlHelper htmlHelper, object value, string name, DataViewFieldMetaData fieldData)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                if (!string.IsNullOrEmpty(fieldData.DefaultValue))
                {
                    value = GetDefaultValue(fieldData.DefaultValue);
                }
            }
            FieldType type = fieldData.FieldType;
            if (type.Equals(FieldType.Date) && value != null)
            {
                DateTime time;
                if (DateTime.TryParse(Convert.ToString(value), out time))
                {
                    // This applies the same MinValue-to-today rule as the visible date field, so
                    // hidden and visible date fields post the same value.
                    value = time == DateTime.MinValue ? DateTime.Today.ToShortDateString() : time.ToString();
                }
            }
            return htmlHelper.Hidden(name, value).ToString();
        }

        /// <summary>
        /// Extension method to render the Cello Extension Field
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formMode">Mode of the form in which metadata is rendered</param>
        /// <param name="value">Value for the field control</param>
        /// <param name="validationExpression">Validation Expression for the form field</param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <param name="modelPrefix">Model Prefix name</param>
        /// <param name="fieldData">Field Datas of Particular Extension Field</param>
        /// <param name="formFieldIdentifier">IDentifier of the Extension Field control</param>
        /// <returns></returns>
        public static string CelloField(this HtmlHelper htmlHelper, CurrentFormMode formMode, object value, string validationExpression, Dictionary<string, object> htmlAttributes, string modelPrefix, DataViewFieldMetaData fieldData, string formFieldIdentifier)
        {
            // Standard fields bind directly under the prefix. For example, "Order.Amount", or
            // "Amount" when there is no prefix.
            string name = String.IsNullOrEmpty(modelPrefix) ? formFieldIdentifier : modelPrefix + "." + formFieldIdentifier;

            return GetField(htmlHelper, formMode, name, value, validationExpression, htmlAttributes, modelPrefix, fieldData);
        }

        /// <summary>
        /// Extension method to render the Cello Preview form field
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="formMode">Form Mode</param>
        /// <param name="name">Form Field Name</param>
        /// <param name="value">Value</param>
        /// <param name="validationExpression"></param>
        /// <param name="htmlAttributes">Html attributes</param>
        /// <param name="modelPrefix">Model Prefix name</param>
        /// <param name="fieldData">Field Datas of Particular Extension Field</param>
        /// <returns></returns>
        private static string GetField(this HtmlHelper htmlHelper, CurrentFormMode formMode, string name, object value, string validationExpression, Dictionary<string, object> htmlAttributes, string modelPrefix, DataViewFieldMetaData fieldData)
        {
            // An empty or whitespace value is replaced by the field's configured default, if one
            // exists. A default that cannot be resolved leaves the value null.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                if (!string.IsNullOrEmpty(fieldData.DefaultValue))
                {
                    value = GetDefaultValue(fieldData.DefaultValue);
                }
            }

            string htmlControl = string.Empty;
            FieldType fieldType = fieldData.FieldType;
            // A field that is not editable is always shown as in Preview mode. As a result, list
            // items are never loaded for it, it renders as a label, and no mandatory marker is
            // appended.
            if (!fieldData.IsEditable)
                formMode = CurrentFormMode.Preview;
            // A multi-select pick list gets the multiple attribute and a fixed height. A caller
            // that already supplied a "Multiple" key keeps its own attributes, and no "Style"
            // entry is added for it. The caller's dictionary is changed in place.
            if (fieldType.Equals(FieldType.PickupListMultiple))
            {
                if (htmlAttributes == null)
                    htmlAttributes = new Dictionary<string, object>();
                if (!htmlAttributes.ContainsKey("Multiple"))
                {
                    htmlAttributes.Add("Multiple", "multiple");
                    if (!htmlAttributes.ContainsKey("Style"))
                        htmlAttributes.Add("Style", "Height:50px");
                }
            }

            switch (fieldType)
            {
                case FieldType.Label:
                    htmlControl = htmlHelper.CelloLabel(name, value, htmlAttributes);
                    break;
                case FieldType.RadioButton:
                    htmlControl = htmlHelper.RadioButton(name, value, htmlAttributes).ToHtmlString();
                    break;
                case FieldType.Text:
                    if (formMode.Equals(CurrentFormMode.Insert) || formMode.Equals(CurrentFormMode.Update))
                    {
                        htmlControl = htmlHelper.CelloTextBox(name, value, null, null, htmlAttributes);
                    }
                    else
                    {
                        htmlControl = htmlHelper.CelloLabel(name, value);
                    }
                    break;
                case FieldType.CheckBox:
                    if (formMode.Equals(CurrentFormMode.Insert) || formMode.Equals(CurrentFormMode.Update))
                    {
                        // An empty or null value renders unchecked. Any other value must be text
                        // that Convert.ToBoolean accepts, such as "true" or "False".
                        htmlControl = htmlHelper.CelloCheckBox(name, value != null && !string.IsNullOrEmpty(value.ToString()) ? Convert.ToBoolean(value) : false, htmlAttributes);
                    }
                    else
                    {
                        htmlControl = htmlHelper.CelloLabel(name, value);
                    }
                    break;
                case FieldType.Date:
                    if (!string.IsNullOrEmpty(Convert.ToString(value)))
                    {
                        DateTime time;
                        if (DateTime.TryParse(Convert.ToString(value), out time))
                        {
                            // A date that parses to DateTime.MinValue, the value of an unset
                            // DateTime, is shown as today's short date. Any other parsed date is
                            // reformatted with the current culture. Text that does not parse is
                            // passed through unchanged.
                            value = (time == DateTime.MinValue) ? DateTime.Today.ToShortDateString() : time.ToString();
                        }
                    }
                    if (formMode.Equals(CurrentFormMode.Insert) || formMode.Equals(CurrentFormMode.Update))
                    {
                        htmlControl = htmlHelper.CelloCalendar(name, Convert.ToString(value), htmlAttributes);
                    }
                    else
                    {
                        htmlControl = htmlHelper.CelloLabel(name, value);
                    }
                    break;
                case FieldType.TextArea:
                    if (formMode.Equals(CurrentFormMode.Insert) || formMode.Equals(CurrentFormMode.Update))
                    {
                        htmlControl = htmlHelper.CelloTextArea(name, Convert.ToString(value), 0, 0, htmlAttributes);
                    }
                    else
                    {
                        htmlControl = htmlHelper.CelloLabel(name, value);
                    }
                    break;
                case FieldType.PickupList:
                case FieldType.Entity:
                case FieldType.PickupListMultiple:
                    IEnumerable<SelectListItem> entityList = null;
                    //list item is not required in preview mode
                    if (!formMode.Equals(CurrentFormMode.Preview))
                    {
                        if (fieldData.EntityFieldMetaData != null && !String.IsNullOrEmpty(fieldData.EntityFieldMetaData.ReferenceEntityId))
                        {
                            entityList = GetSelectedEntityListItems(fieldData.EntityFieldMetaData.ReferenceEntityId, value, fieldData.TenantID);
                        }
                        else if ((!string.IsNullOrEmpty(fieldData.ViewDataName)) && htmlHelper.ViewData[fieldData.ViewDataName] != null)
                        {
                            entityList = (IEnumerable<SelectListItem>)htmlHelper.ViewData[fieldData.ViewDataName];
                        }
                        // This runs after the entity lookup above, so when PickupListId is set its
                        // items replace any list built from ReferenceEntityId. The ViewData list
                        // is used only when neither source produced one.
                        if (!String.IsNullOrEmpty(fieldData.PickupListId))
                        {
                            entityList = GetSelectedListItems(fieldData.PickupListId, value, fieldData.TenantID);
                        }
                        else if (entityList == null && (!string.IsNullOrEmpty(fieldData.ViewDataName)) && htmlHelper.ViewData[fieldData.ViewDataName] != null)
                        {
                            entityList = (IEnumerable<SelectListItem>)htmlHelper.ViewData[fieldData.ViewDataName];
                        }
                        // When no source supplies items, the drop-down still renders with a single
                        // selected placeholder whose value is empty.
                        if (entityList == null)
                        {
                            entityList = new List<SelectListItem>
                        {
                              new SelectListItem
                              {
                                 Text = " -- Select -- ",
                                 Value = "",
                                 Selected = true
                              }
                        };
                        }
                    }

                    if (formMode.Equals(CurrentFormMode.Insert) || formMode.Equals(CurrentFormMode.Update))
                    {
                        if (htmlAttributes == null)
                            htmlAttributes = new Dictionary<string, object>();
                        // The "style" key is matched case-sensitively by the default Dictionary
                        // comparer, so it is a separate entry from the "Style" key added for
                        // multi-select fields.
                        if (!htmlAttributes.ContainsKey("style"))
                        {
                            htmlAttributes.Add("style", "width:100%;");
                        }
                        htmlControl = htmlHelper.CelloDropDown(name, entityList, htmlAttributes);
                    }
                    else
                    {
                        //show selected items as label
                        StringBuilder displayItems = new StringBuilder();
                        // In read-only modes the stored value is a comma-separated list of ids.
                        // Each id is turned into its display text, and the texts are joined with
                        // commas.
                        string values = value != null ? value.ToString() : null;
                        if (!string.IsNullOrEmpty(values))
                        {
                            if (fieldData.EntityFieldMetaData != null && !String.IsNullOrEmpty(fieldData.EntityFieldMetaData.ReferenceEntityId))
                            {
                                displayItems.Append(VirtualEntityProxy.GetEntityData(values, fieldData.EntityFieldMetaData.ReferenceEntityId, fieldData.TenantID));
                            }
                            else if (!String.IsNullOrEmpty(fieldData.PickupListId))
                            {
                                string[] mPickupListItemIds = values.Split(',');
                                for (int i = 0; i < mPickupListItemIds.Length; i++)
                                {
                                    PickupListValue pickupVal = PickupListProxy.GetPickupListValue(mPickupListItemIds[i], fieldData.PickupListId, fieldData.TenantID);
                                    if (pickupVal != null)
                                    {
                                        // The comma is added only after the first id position. If
                                        // the first id has no match, the output starts with the
                                        // next found name and no leading comma.
                                        if(i > 0)
                                        {
                                            displayItems.Append(",");
                                        }
                                        displayItems.Append(pickupVal.ItemName);
                                    }
                                }
                            }
                            else if ((!string.IsNullOrEmpty(fieldData.ViewDataName)) && htmlHelper.ViewData[fieldData.ViewDataName] != null)
                            {
                                string[] mPickupListItemIds = values.Split(',');
                                entityList = (IEnumerable<SelectListItem>)htmlHelper.ViewData[fieldData.ViewDataName];
                                for (var i = 0; i < mPickupListItemIds.Length; i++)
                                {
                                    // Ids are compared to SelectListItem.Value exactly and without
                                    // trimming, so "a, b" does not match an item whose value is
                                    // "b".
                                    var listItem = entityList.Where(x => x.Value.Equals(mPickupListItemIds[i])).FirstOrDefault();
                                    if (listItem != null && !string.IsNullOrEmpty(listItem.Text))
                                    {
                                        if (i > 0)
                                        {
                                            displayItems.Append(",");
                                        }
                                        displayItems.Append(listItem.Text);
                                    }
                                }
                            }
                        }
                        htmlControl = htmlHelper.CelloLabel(name, displayItems.ToString());
                    }

                    break;
            }

            // In editable modes a '*' marker is appended whenever ModelState holds a message for
            // this field name.
            if (!formMode.Equals(CurrentFormMode.Preview))
            {
                if (htmlHelper.ValidationMessage(name) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(name).ToHtmlString()))
                {
                    htmlControl += "<span class='mandatory'>*</span>";
                }
            }
            return htmlControl;
        }

        /// <summary>
        /// Returns list of SelectListItem
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="value">Value</param>
        /// <param name="sessionTenantId">Session TenantId</param>
        /// <returns></returns>
        private static IEnumerable<SelectListItem> GetSelectedEntityListItems(string entityId, object value, string sessionTenantId)
        {
            string values = Convert.ToString(value);
            List<SelectListItem> selectListItems = new List<SelectListItem>();
            Dictionary<string, string> entityData = VirtualEntityProxy.SearchEntityData(entityId, sessionTenantId, null);
            // The placeholder is always first and always marked selected, alongside any matched
            // items.
            selectListItems.Add(new SelectListItem
            {
                Text = " -- Select -- ",
                Value = "",
                Selected = true
            });

            List<string> entityDataItemIds = new List<string>();
            if (!string.IsNullOrEmpty(values))
            {
                // The stored value is split on ',' with no trimming. Each id is marked selected
                // only on an exact match with an entity key.
                entityDataItemIds = values.Split(',').ToList();
            }

            foreach (KeyValuePair<string, string> pItem in entityData)
            {
                bool selected = false;
                if (entityDataItemIds.Contains(pItem.Key))
                    selected = true;

                selectListItems.Add(new SelectListItem
                {
                    Text = pItem.Value,
                    Value = pItem.Key,
                    Selected = selected
                });
            }
            return selectListItems;
        }

        /// <summary>
        /// Returns list of SelectListItem
        /// </summary>
        /// <param name="pickupListId">PickupList Id</param>
        /// <param name="value">Value</param>
        /// <param name="sessionTenantId">Session TenantId</param>
        /// <returns></returns>
        private static IEnumerable<SelectListItem> GetSelectedListItems(string pickupListId, object value, string sessionTenantId)
        {
            string values = Convert.ToString(value);
            List<SelectListItem> selectListItems = new List<SelectListItem>();
            List<PickupListValue> pickupLists = PickupListProxy.GetPickupListValues(pickupListId, sessionTenantId);
            selectListItems.Add(new SelectListItem
            {
                Text = " -- Select -- ",
                Value = "",
                Selected = true
            });

            List<string> pickupListItemIds = new List<string>();
            if (!string.IsNullOrEmpty(values))
            {
                // Ids are compared to PickupListValue.ItemId exactly, so they must be stored
                // without surrounding spaces.
                pickupListItemIds = values.Split(',').ToList();
            }

            foreach (PickupListValue pItem in pickupLists)
            {
                bool selected = false;
                if (pickupListItemIds.Contains(pItem.ItemId))
                    selected = true;

                selectListItems.Add(new SelectListItem
                {
                    Text = pItem.ItemName,
                    Value = pItem.ItemId,
                    Selected = selected
                });
            }
            return selectListItems;
        }
        #endregion

        #region CelloMasterPage

        /// <summary>
        /// Extension method to get the master page to be used
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <param name="masterPageKey">Master page key</param>
        /// <returns></returns>
        public static string MasterPage(this HtmlHelper htmlHelper, string masterPageKey)
        {
            // The key is returned unchanged. No lookup is done.
            return masterPageKey;
        }
        #endregion

        #region CelloThemeCSS

        /// <summary>
        /// Extension method to return the theme css file from the name of the theme configured
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <returns></returns>
        public static string Theme(this HtmlHelper htmlHelper)
        {
            return htmlHelper.Theme(UserIdentity.TenantID, UserIdentity.UserId, false);
        }

        /// <summary>
        /// Extension method to return the theme css for the given tenant and user.
        /// </summary>
        /// <param name="htmlHelper">Html helper</param>
        /// <param name="tenantId"> Tenant Id</param>
        /// <param name="userId">User Id</param>
        /// <param name="returnOnlyHref"></param>
        /// <returns></returns>
        public static string Theme(this HtmlHelper htmlHelper, string tenantId = null, string userId = null, bool returnOnlyHref = false)
        {
            // The bundled theme is used only when optimizations are on and a bundle named after
            // the lower-cased theme resolves to a URL. In every other case, each CSS file in the
            // theme folder is linked separately.
            if (BundleTable.EnableOptimizations)
            {
                var themeName = ThemeHelper.GetThemeName(tenantId ?? UserIdentity.TenantID, null, userId ?? UserIdentity.UserId);
                var bundleName = "~/bundles/themes/" + themeName.ToLowerInvariant();
                var url = BundleTable.Bundles.ResolveBundleUrl(bundleName);
                if (!string.IsNullOrEmpty(url))
                {
                    if (returnOnlyHref)
                        return url;
                    return string.Format(CultureInfo.InvariantCulture, "<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\"/>", url);
                }
            }
            var hrefs = GetThemeCssUrls(htmlHelper, tenantId, userId);
            if (hrefs == null) return string.Empty;
            
            if (returnOnlyHref)
                return string.Join(",", hrefs);


            var sb = new StringBuilder();

            foreach (var href in hrefs)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\"/>", href);
            }

            return sb.ToString();
        }
        #endregion

        #region CelloLogo

        /// <summary>
        /// Extension method to get the logo for the user
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <returns>Html image tag for the logo</returns>
        public static string Logo(this HtmlHelper htmlHelper)
        {
            return htmlHelper.Logo(UserIdentity.TenantID);
        }

        /// <summary>
        /// Extension method to get the logo for the user
        /// </summary>
        /// <param name="htmlHelper">Html Helper</param>
        /// <returns>Html image tag for the logo</returns>
        public static string Logo(this HtmlHelper htmlHelper, string tenantId)
        {
            string logo = ConfigHelper.DefaultLogo;
            string logoFolderPath = "/" + ConfigHelper.LogoImageFolderPath + "/";
            if (!string.IsNullOrEmpty(tenantId))
            {
                Dictionary<string, string> parameters = UserIdentity.TenantSettings;
                // For the signed-in tenant, the logo comes from the cached tenant settings. For
                // any other tenant, it is read from that tenant's view metadata.
                // ConfigHelper.DefaultLogo is used when neither source supplies one or when
                // tenantId is empty.
                if (tenantId.Equals(UserIdentity.TenantID, StringComparison.OrdinalIgnoreCase) && parameters != null && parameters.ContainsKey("Logo"))
                {
                    logo = parameters["Logo"];
                }
                else
                {
                    ViewMetaData viewConfiguration = ViewMetaDataProxy.GetViewMetaData(tenantId);
                    if (viewConfiguration != null && !string.IsNullOrEmpty(viewConfiguration.Logo))
                    {
                        logo = viewConfiguration.Logo;
                    }
                }
            }

            // The logo file is resolved through file storage under "/<LogoImageFolderPath>/"
            // before the URL is made absolute.
            string fileNameWithPath = FileStorageProxy.GetFile(logoFolderPath, logo);
            return "<img src='" + fileNameWithPath.ToAbsoluteUrl() + "'  alt='Logo'>";
        }
        #endregion

        /// <summary>
        /// Gets the theme CSS URLS.
        /// </summary>
        /// <param name="helper"></param>
        /// <returns></returns>
        public static string[] GetThemeCssUrls(this HtmlHelper helper, string tenantId = null, string userId = null)
        {
            string themeToApply = ThemeHelper.GetThemeName(tenantId ?? UserIdentity.TenantID, null, userId ?? UserIdentity.UserId);
            // Directory.GetFiles throws if the theme folder does not exist. When the folder exists
            // but holds no .css files, an empty array is returned.
            string[] files = Directory.GetFiles(helper.ViewContext.HttpContext.Server.MapPath("~/App_Themes/" + themeToApply), "*.css");
            
            if (files != null && files.Length > 0)
            {
                List<string> hrefs = new List<string>(files.Length);
                foreach (var file in files)
                {
                    hrefs.Add(("~/App_Themes/" + themeToApply + "/" + Path.GetFileName(file)).ToAbsoluteUrl());
                }

                return hrefs.ToArray();
            }
            return new string[] { };
        }

        /// <summary>
        /// Converts to the absolute URL.
        /// </summary>
        /// <param name="relativeUrl">The relative URL.</param>
        /// <returns></returns>
        public static string ToAbsoluteUrl(this string relativeUrl)
        {
            // Empty input is returned as is. Outside a request, the path is returned unchanged
            // because there is no host to build from.
            if (string.IsNullOrEmpty(relativeUrl))
                return relativeUrl;

            if (HttpContext.Current == null)
                return relativeUrl;

            if (relativeUrl.StartsWith("http://") || relativeUrl.StartsWith("https://"))
                return relativeUrl;

            // Relative forms are normalised to app-relative paths. For example, "/img/a.png" and
            // "img/a.png" both become "~/img/a.png".
            if (relativeUrl.StartsWith("/"))
                relativeUrl = relativeUrl.Insert(0, "~");

            if (!relativeUrl.StartsWith("~/"))
                relativeUrl = relativeUrl.Insert(0, "~/");

            Uri url = HttpContext.Current.Request.Url;
            string port = url.Port != 80 ? (":" + url.Port) : String.Empty;

            return string.Format("{0}://{1}{2}{3}", url.Scheme, url.Host, port, VirtualPathUtility.ToAbsolute(relativeUrl));
        }

        #region Validation Extensions


        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName)
        {
            // A null result means ModelState has no errors at all. An empty string means there are
            // errors, but none produced a message for this key.
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName, object htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <param name="validationMessage"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName, string validationMessage)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName, validationMessage) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName, validationMessage).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName, validationMessage).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <param name="validationMessage"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName, string validationMessage, object htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Message
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="modelName"></param>
        /// <param name="validationMessage"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationMessage(this HtmlHelper htmlHelper, string modelName, string validationMessage, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationMessage(modelName, validationMessage, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Summary
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string CelloValidationSummary(this HtmlHelper htmlHelper, string message)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationSummary(message) != null && !string.IsNullOrEmpty(htmlHelper.ValidationSummary(message).ToHtmlString()))
            {
                return htmlHelper.ValidationSummary(message).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Summary
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="message"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationSummary(this HtmlHelper htmlHelper, string message, object htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationSummary(message, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationSummary(message, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationSummary(message, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Summary
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="message"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloValidationSummary(this HtmlHelper htmlHelper, string message, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationSummary(message, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ValidationSummary(message, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ValidationSummary(message, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Validation Summary
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <returns></returns>
        public static string CelloValidationSummary(this HtmlHelper htmlHelper)
        {
            if (htmlHelper.ViewData.ModelState.IsValid)
            {
                return null;
            }
            if (htmlHelper.ValidationSummary() != null && !string.IsNullOrEmpty(htmlHelper.ValidationSummary().ToHtmlString()))
            {
                return htmlHelper.ValidationSummary().ToHtmlString();
            }
            return string.Empty;
        }

        #endregion


        #region ActionLink
        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName)
        {
            if (htmlHelper.ActionLink(linkText, actionName) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, object routeValues)
        {
            if (htmlHelper.ActionLink(linkText, actionName, routeValues) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, routeValues).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, routeValues).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="controllerName">Controller Name</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName)
        {
            if (htmlHelper.ActionLink(linkText, actionName, controllerName) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, controllerName).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, controllerName).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, System.Web.Routing.RouteValueDictionary routeValues)
        {
            if (htmlHelper.ActionLink(linkText, actionName, routeValues) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, routeValues).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, routeValues).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, object routeValues, object htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, System.Web.Routing.RouteValueDictionary routeValues, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="controllerName">Controller Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName, object routeValues, object htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="controllerName">Controller Name</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName, System.Web.Routing.RouteValueDictionary routeValues, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, controllerName, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="controllerName">Controller Name</param>
        /// <param name="protocol">The protocol for the URL, such as "http" or "https".</param>
        /// <param name="hostName">The host name for the URL.</param>
        /// <param name="fragment">The URL fragment name (the anchor name).</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName, string protocol, string hostName, string fragment, object routeValues, object htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Html anchor tag Link
        /// </summary>
        /// <param name="linkText">Link Name</param>
        /// <param name="actionName">Action Name</param>
        /// <param name="controllerName">Controller Name</param>
        /// <param name="protocol">The protocol for the URL, such as "http" or "https".</param>
        /// <param name="hostName">The host name for the URL.</param>
        /// <param name="fragment">The URL fragment name (the anchor name).</param>
        /// <param name="routeValues">The parameters for a route.</param>
        /// <param name="htmlAttributes">HTML Attributes</param>
        /// <returns></returns>
        public static string CelloActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName, string protocol, string hostName, string fragment, System.Web.Routing.RouteValueDictionary routeValues, IDictionary<string, object> htmlAttributes)
        {
            if (htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes) != null && !string.IsNullOrEmpty(htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes).ToHtmlString()))
            {
                return htmlHelper.ActionLink(linkText, actionName, controllerName, protocol, hostName, fragment, routeValues, htmlAttributes).ToHtmlString();
            }
            return string.Empty;
        }
        #endregion ActionLink


        #region Buttons

        /// <summary>
        /// Returns HMTL element "a" from attributes
        /// </summary>
        /// <param name="html"></param>
        /// <param name="htmlAttributes"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CelloCreateButton(this HtmlHelper html, string url, object text = null, Dictionary<string, object> htmlAttributes = null, string privilege = null, string viewdata_privilege_name = null, string onclick = null)
        {
            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>();
            }

            // The success class is set before delegating, so CelloButton's default class is not
            // applied.
            if (!htmlAttributes.ContainsKey("class"))
            {
                htmlAttributes.Add("class", "btn btn-success");
            }

            return html.CelloButton(url, text, htmlAttributes, privilege, viewdata_privilege_name, onclick);
        }

        /// <summary>
        /// Returns HMTL element "a" from attributes
        /// </summary>
        /// <param name="html"></param>
        /// <param name="htmlAttributes"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CelloButton(this HtmlHelper html, string url, object text = null, Dictionary<string, object> htmlAttributes = null, string privilege = null, string viewdata_privilege_name = null, string onclick = null)
        {

            // An empty privilege skips the check. Otherwise the button is hidden unless the user
            // holds that privilege.
            if (!string.IsNullOrEmpty(privilege) && !UserIdentity.HasPrivilege(privilege))
            {
                return string.Empty;
            }

            // The ViewData flag hides the button only when it is present and parses as false. A
            // missing key leaves the button visible. Text that is not "true" or "false" makes
            // Convert.ToBoolean throw.
            if (!string.IsNullOrEmpty(viewdata_privilege_name) && html.ViewData[viewdata_privilege_name] != null && !Convert.ToBoolean(html.ViewData[viewdata_privilege_name].ToString()))
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
                sb.AppendFormat("<a href=\"{0}\"", url);
            

            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>();;
            }

            if (!htmlAttributes.ContainsKey("class"))
            {
                htmlAttributes.Add("class", "btn btn-default");
            }

            if(!string.IsNullOrEmpty(onclick) && !htmlAttributes.ContainsKey("onclick"))
            {
                htmlAttributes.Add("onclick", onclick);
            }

            foreach (var attribute in htmlAttributes)
            {
                sb.AppendFormat("{0}=\"{1}\"",
                    attribute.Key,
                    attribute.Value != null ? attribute.Value.ToString() : string.Empty
                    );
            }

            sb.Append(">");

            // When no text is supplied, the link reads "Create".
            sb.Append(text ?? "Create");

            sb.Append("</a>");

            return sb.ToString();
        }

        /// <summary>
        /// Returns HMTL element "button" type "submit" from attributes
        /// </summary>
        /// <param name="html"></param>
        /// <param name="text"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static string CelloSubmitButton(this HtmlHelper html, string text = "Submit", Dictionary<string, object> htmlAttributes = null, string privilege = null, string viewdata_privilege_name = null, string onclick = null)
        {

            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>(); ;
            }

            if (!htmlAttributes.ContainsKey("class"))
            {
                htmlAttributes.Add("class", "btn btn-success");
            }

            // The privilege checks run after the class is added, so the caller's attribute
            // dictionary gains "class" even when the button is not rendered.
            if (!string.IsNullOrEmpty(privilege) && !UserIdentity.HasPrivilege(privilege))
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(viewdata_privilege_name) && html.ViewData[viewdata_privilege_name] != null && !Convert.ToBoolean(html.ViewData[viewdata_privilege_name].ToString()))
            {
                return string.Empty;
            }


            var sb = new StringBuilder();
            sb.Append("<button type=\"submit\"");


            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>(); ;
            }

            if (!htmlAttributes.ContainsKey("class"))
            {
                htmlAttributes.Add("class", "btn btn-default");
            }

            if (!string.IsNullOrEmpty(onclick) && !htmlAttributes.ContainsKey("onclick"))
            {
                htmlAttributes.Add("onclick", onclick);
            }

            foreach (var attribute in htmlAttributes)
            {
                sb.AppendFormat("{0}=\"{1}\"",
                    attribute.Key,
                    attribute.Value != null ? attribute.Value.ToString() : string.Empty
                    );
            }

            sb.Append(">");

            sb.Append(text);

            sb.Append("</button>");

            return sb.ToString();
        }

        #endregion Buttons


        /// <summary>
        /// Returns list of List of lists of T in chunk size
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="chunkSize">Size of the chunk.</param>
        /// <param name="zigZag">if set to <c>true</c> [zig zag].</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">chunkSize must be greater than 0.</exception>
        internal static List<List<T>> SplitIntoChunks<T>(this List<T> list, int chunkSize, bool zigZag = false)
        {
            // A zero or negative size is rejected here because it would divide by zero in the
            // chunk-count calculation below.
            if (chunkSize <= 0)
            {
                throw new ArgumentException("chunkSize must be greater than 0.");
            }
            // The chunk count is rounded up so a short last chunk still gets a list. For example,
            // 10 items with chunkSize 3 give Ceiling(3.33) = 4 chunks.
            var chunksRequired = (int)Math.Ceiling((double)list.Count / chunkSize);

            //preallocate the list
            List<List<T>> chunksList = new List<List<T>>(chunksRequired);
            for (int i = 0; i < chunksRequired; i++)
            {
                chunksList.Add(new List<T>());
            }
            

            // Zig-zag deals items round-robin across all chunks instead of filling one chunk
            // before the next. For example, 10 items in 4 chunks give sizes 3,3,2,2: chunk 0 holds
            // items 0,4,8 and chunk 1 holds items 1,5,9.
            if (zigZag)
            {
                int i = 0;
                foreach (T item in list)
                {
                    chunksList[i].Add(item);

                    //We have reached the last list in the chunk so reset the index to 0
                    i++;
                    if (i >= chunksRequired)
                        i = 0;
                }
            }
            else
            {
                // Sequential mode replaces each preallocated list with a slice. For example, 10
                // items with chunkSize 3 give [0..2], [3..5], [6..8] and [9]. An empty input list
                // gives zero chunks and an empty result.
                for (int index = 0; index < list.Count; index += chunkSize)
                    chunksList[index / chunkSize] = list.Skip(index).Take(chunkSize).ToList();
            }
            return chunksList;
        }

        /// <summary>
        /// Truncate the specified string if it is greater than length of 25.
        /// </summary>
        /// <param name="str">String</param>
        /// <returns></returns>
        public static string Truncate(this String str)
        {
            // Strings shorter than 25 characters are returned unchanged. A string of 25 or more
            // characters is cut to 25 characters and "..." is appended, so 30 characters become
            // 28.
            if (string.IsNullOrWhiteSpace(str) || str.Length < 25)
            {
                return str;
            }
            return str.Substring(0, 25) + "...";
        }

        /// <summary>
        /// Truncate the specified string if it is greater than the given length.
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="length">Maximum length</param>
        /// <returns></returns>
        public static string Truncate(this String str, int length)
        {
            // The same rule applies with the given length. For example, length 10 turns a
            // 12-character string into 10 characters plus "...".
            if (string.IsNullOrWhiteSpace(str) || str.Length < length)
            {
                return str;
            }
            return str.Substring(0, length) + "...";
        }

    }
}
