/*
 * Renders the input, edit and read-only forms for one configured master data type into a
 * DataViewTable. AddMasterDataDetailsColumns looks the type up by name in the
 * masterDataConfiguration section and returns without output when the name is not there. It then
 * walks the configured columns three times, once inside each of the table's insert, edit and view
 * sections. For each column it starts a cell, adds a label and adds the built HTML as the field
 * content. Values come from the entity's Properties keyed by column name, while controls are named
 * modelPrefix plus '.' plus the column's field id.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using NorbeVex.Library.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.Model.ViewManagement;

namespace NorbeVex.View
{
    /// <summary>
    /// Master Data Web Adapter
    /// </summary>
    public static class MasterDataWebAdapter
    {
        /// <summary>
        /// Text fields whose maximum length exceeds this many characters are rendered as text areas
        /// instead of text boxes.
        /// </summary>
        private static int _varcharTextLimit = 50;
        /// <summary>
        /// Prepended to the field name to form the key of each field's validation message.
        /// </summary>
        private const string _validatePrefix = "val";
        private const string PRODUCTROLEID = "GR$Product_Admin";
        private const string ISFORALL = "All";

        /// <summary>
        /// Adds the master data details columns.
        /// </summary>
        /// <param name="Html">The HTML.</param>
        /// <param name="masterDataName">Name of the master data.</param>
        /// <param name="frmTable">The frm table.</param>
        /// <param name="modelPrefix">The model prefix.</param>
        /// <param name="masterDataEntity">The master data entity.</param>
        public static void AddMasterDataDetailsColumns(HtmlHelper Html, string masterDataName, DataViewTable frmTable, string modelPrefix, GenericMasterData masterDataEntity)
        {
            string primaryColumn = string.Empty;
            string tenantNameColumn = string.Empty;

            StringBuilder htmlBuilder;

            MasterDataConfiguration masterDataConfiguration =
                ConfigurationManager.GetSection("masterDataConfiguration") as MasterDataConfiguration;

            // Looks up the master data definition by name; an unknown name produces no sections at
            // all.
            MasterDataElement masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);

            if (masterDataElement == null)
            {
                return;
            }

            // Audit information names the primary column, which the edit section shows read-only.
            // Without audit information primaryColumn stays empty and matches no column with a
            // non-empty name.
            if (masterDataElement.AuditInformation != null)
            {
                primaryColumn = masterDataElement.AuditInformation.PrimaryColumn;
                tenantNameColumn = masterDataElement.AuditInformation.TenantColumn;
            }
            
            // Insert section: each column gets an editable control prefilled with the entity's
            // value, so with a null entity every control starts empty.
            frmTable.StartInsertSection();
            foreach (MasterDataColumnElement columnElement in masterDataElement.Columns)
            {
                htmlBuilder = new StringBuilder();
                frmTable.StartTableCell(columnElement.FieldId);
                frmTable.AddFieldLabel("", columnElement.FieldId, columnElement.DisplayHeader, columnElement.Mandatory);

                string attribValue = string.Empty;
                // The value is used only when the entity has a non-null property under the
                // column's name; otherwise it stays empty.
                if (masterDataEntity != null && masterDataEntity.Properties != null && masterDataEntity.Properties.Count > 0
                    && masterDataEntity.Properties.Keys.Contains(columnElement.Name)
                    && masterDataEntity.Properties[columnElement.Name] != null)
                {
                    attribValue = masterDataEntity.Properties[columnElement.Name].ToString();
                }

                switch (columnElement.DisplayAs)
                {
                    case DisplayAs.TextBox:
                        int maxLength = columnElement.MaxLength;
                        // Multi-line columns and columns longer than the limit use a text area,
                        // and a MaxLength of 0 adds no maxlength attribute. For example, MaxLength
                        // 200 gives a text area with maxlength 200, and MaxLength 30 gives a text
                        // box with maxlength 30.
                        if (columnElement.MultiLine || maxLength > _varcharTextLimit)
                        {
                            htmlBuilder.Append(
                                maxLength == 0 ? Html.TextArea(modelPrefix + "." + columnElement.FieldId, attribValue)
                                : Html.TextArea(modelPrefix + "." + columnElement.FieldId, attribValue, new { maxlength = maxLength }));
                        }
                        else
                        {
                            htmlBuilder.Append(
                                maxLength == 0 ? Html.TextBox(modelPrefix + "." + columnElement.FieldId, attribValue)
                                : Html.TextBox(modelPrefix + "." + columnElement.FieldId, attribValue, new { maxlength = maxLength }));
                        }
                        break;
                    // The insert checkbox is always rendered unchecked and without a value
                    // attribute, whatever the entity holds.
                    case DisplayAs.CheckBox:
                        htmlBuilder.Append("<input type=\"checkbox\" name=\"" + modelPrefix + "." + columnElement.FieldId
                            + "\" id=\"" + modelPrefix + "." + columnElement.FieldId + "\" />");
                        break;
                    case DisplayAs.DatePicker:
                        htmlBuilder.Append(Html.CelloCalendar(modelPrefix + "." + columnElement.FieldId, attribValue));
                        break;
                    case DisplayAs.Radio:
                        // The current value is passed as the radio button's value, not as its
                        // checked state.
                        htmlBuilder.Append(Html.RadioButton(modelPrefix + "." + columnElement.FieldId, attribValue));
                        break;
                    case DisplayAs.Select:
                    case DisplayAs.MultiSelect:
                        // Only the name is passed, so the MVC helper takes the options from the
                        // view data entry of the same name.
                        htmlBuilder.Append(Html.DropDownList(modelPrefix + "." + columnElement.FieldId));
                        break;

                }
                // The validation message key is 'val' joined to the field name, e.g. prefix 'Item'
                // and field 'Code' give 'valItem.Code'.
                htmlBuilder.Append(Html.ValidationMessage(_validatePrefix + modelPrefix + "." + columnElement.FieldId));
                frmTable.AddFieldContent(columnElement.FieldId, htmlBuilder.ToString());
            }
            frmTable.EndInsertSection();

            // The edit section repeats the insert layout, except that the primary column is
            // read-only and checkboxes reflect the stored value.
            frmTable.StartEditSection();
            foreach (MasterDataColumnElement columnElement in masterDataElement.Columns)
            {
                htmlBuilder = new StringBuilder();
                frmTable.StartTableCell(columnElement.FieldId);
                frmTable.AddFieldLabel("", columnElement.FieldId, columnElement.DisplayHeader, columnElement.Mandatory);

                string attribValue = string.Empty;
                if (masterDataEntity != null && masterDataEntity.Properties != null && masterDataEntity.Properties.Count > 0
                    && masterDataEntity.Properties.Keys.Contains(columnElement.Name)
                    && masterDataEntity.Properties[columnElement.Name] != null)
                {
                    attribValue = masterDataEntity.Properties[columnElement.Name].ToString();
                }


                // The primary column goes through CelloLabel together with a hidden input of the
                // same name. It cannot be edited here, yet its current value still posts back with
                // the form.
                if (columnElement.Name.Equals(primaryColumn))
                {
                    htmlBuilder.Append(Html.CelloLabel(modelPrefix + "." + columnElement.FieldId, attribValue));
                    htmlBuilder.Append(Html.Hidden(modelPrefix + "." + columnElement.FieldId, attribValue));
                    frmTable.AddFieldContent(columnElement.FieldId, htmlBuilder.ToString());
                }
                else
                {
                    switch (columnElement.DisplayAs)
                    {
                        case DisplayAs.TextBox:
                            int maxLength = columnElement.MaxLength;
                            if (columnElement.MultiLine || maxLength > _varcharTextLimit)
                            {
                                htmlBuilder.Append(
                                    maxLength == 0 ? Html.TextArea(modelPrefix + "." + columnElement.FieldId, attribValue)
                                    : Html.TextArea(modelPrefix + "." + columnElement.FieldId, attribValue, new { maxlength = maxLength }));
                            }
                            else
                            {
                                htmlBuilder.Append(
                                    maxLength == 0 ? Html.TextBox(modelPrefix + "." + columnElement.FieldId, attribValue)
                                    : Html.TextBox(modelPrefix + "." + columnElement.FieldId, attribValue, new { maxlength = maxLength }));
                            }
                            break;
                        case DisplayAs.CheckBox:
                            bool isChecked;
                            // The box is checked only when the stored value parses as true, e.g.
                            // 'True' or 'true'. Values that do not parse, such as '1' or an empty
                            // string, give an unchecked box.
                            if (bool.TryParse(attribValue, out isChecked))
                            {
                                if (isChecked)
                                {
                                    htmlBuilder.Append("<input type=\"checkbox\" name=\"" + modelPrefix + "." + columnElement.FieldId
                                        + "\" id=\"" + modelPrefix + "." + columnElement.FieldId + "\" checked=\"checked\" />");
                                }
                                else
                                {
                                    htmlBuilder.Append("<input type=\"checkbox\" name=\"" + modelPrefix + "." + columnElement.FieldId
                                        + "\" id=\"" + modelPrefix + "." + columnElement.FieldId + "\" />");
                                }
                               
                            }
                            else
                            {
                                htmlBuilder.Append("<input type=\"checkbox\" name=\"" + modelPrefix + "." + columnElement.FieldId
                                    + "\" id=\"" + modelPrefix + "." + columnElement.FieldId + "\" />");
                            }
                            break;
                        case DisplayAs.DatePicker:
                            htmlBuilder.Append(Html.CelloCalendar(modelPrefix + "." + columnElement.FieldId, attribValue));
                            break;
                        case DisplayAs.Radio:
                            htmlBuilder.Append(Html.RadioButton(modelPrefix + "." + columnElement.FieldId, attribValue));
                            break;
                        case DisplayAs.Select:
                        case DisplayAs.MultiSelect:
                            htmlBuilder.Append(Html.DropDownList(modelPrefix + "." + columnElement.FieldId));
                            break;

                    }
                    htmlBuilder.Append(Html.ValidationMessage(_validatePrefix + modelPrefix + "." + columnElement.FieldId));
                    frmTable.AddFieldContent(columnElement.FieldId, htmlBuilder.ToString());
                }
            }
            frmTable.EndEditSection();

            // The view section shows every column's value through CelloLabel and adds no inputs or
            // validation messages. Its label gets false as the mandatory flag, whatever the
            // configuration says.
            frmTable.StartViewSection();
            foreach (MasterDataColumnElement columnElement in masterDataElement.Columns)
            {
                htmlBuilder = new StringBuilder();

                frmTable.StartTableCell(columnElement.FieldId);
                frmTable.AddFieldLabel("", columnElement.FieldId, columnElement.DisplayHeader, false);

                string attribValue = string.Empty;
                if (masterDataEntity != null && masterDataEntity.Properties != null && masterDataEntity.Properties.Count > 0
                    && masterDataEntity.Properties.Keys.Contains(columnElement.Name)
                    && masterDataEntity.Properties[columnElement.Name] != null)
                {
                    attribValue = masterDataEntity.Properties[columnElement.Name].ToString();
                }

                htmlBuilder.Append(Html.CelloLabel(modelPrefix + "." + columnElement.FieldId, attribValue));
                frmTable.AddFieldContent(columnElement.FieldId, htmlBuilder.ToString());
            }
            frmTable.EndViewSection();
        }


    }
}
