/*
 * Builds DevExpress MVC grid settings from per-tenant view metadata. Both constructors store the
 * data source, view context, grid id and tenant, then call Initialize, which creates an empty
 * CelloColumns collection and loads the view's field metadata. Callers must fill CelloColumns
 * before calling CreateColumns. CreateColumns walks the visible metadata fields in ordinal order.
 * Extended fields become template columns whose cells come from GetExtendedFieldValue, and other
 * fields take the matching CelloColumns entry, with its caption rewritten, when the permission
 * check passes. A column descriptor class and a column subclass carrying a field id and a
 * permission complete the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Web.Mvc;
using System.Web.Mvc;
using DevExpress.Web.ASPxGridView;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Model;
using NorbeVex.ServiceProxies.ViewManagement;
using NorbeVex.Library;
using NorbeVex.ServiceProxies.AccessControlManagement;
using System.Web.UI;
using NorbeVex.ServiceProxies.Configuration;
namespace NorbeVex.View.Controls.DevExpress
{
    /// <summary>
    /// Only Initialize loads dataViewMetaData, so setting GridViewId or TenantId after construction
    /// does not change the fields CreateColumns uses.
    /// </summary>
    public class CelloGridViewSettings : GridViewSettings
    {
        /// <summary>
        /// fill the grid from the Datasource
        /// </summary>
        /// <param name="dataSource">datasource</param>
        /// <param name="viewContext">view context</param>
        /// <param name="gridViewId">grid view id</param>
        public CelloGridViewSettings(IEnumerable<BaseEntity> dataSource, ViewContext viewContext, string gridViewId)
        {
            GridViewId = gridViewId;
            // This overload always takes the tenant from the current user identity.
            TenantId = UserIdentity.TenantID;
            Viewcontext = viewContext;
            DataSource = dataSource;
            // Initialize reads GridViewId and TenantId, so it must run after both are assigned.
            this.Initialize();
        }

        /// <summary>
        /// fill the grid from the Datasource
        /// </summary>
        /// <param name="dataSource">datasource</param>
        /// <param name="viewContext">view context</param>
        /// <param name="gridViewId">grid view id</param>
        /// <param name="tenantId">tenant id</param>
        public CelloGridViewSettings(IEnumerable<BaseEntity> dataSource, ViewContext viewContext, string gridViewId, string tenantId)
        {
            GridViewId = gridViewId;
            // A null or empty tenantId is replaced with the current user's tenant inside
            // Initialize.
            TenantId = tenantId;
            Viewcontext = viewContext;
            DataSource = dataSource;
            this.Initialize();
        }
        /// <summary>
        /// Set only by Initialize; CreateColumns reads its AvailableFields to decide which columns
        /// appear and in what order.
        /// </summary>
        private DataViewMetaData dataViewMetaData;
        /// <summary>
        /// Get / Set Data Source
        /// </summary>
        public IEnumerable<BaseEntity> DataSource { get; set; }
        /// <summary>
        /// Get / Set Grid View Id
        /// </summary>
        public string GridViewId { get; set; }
        /// <summary>
        /// Get / Set Tenant Id
        /// </summary>
        public string TenantId { get; set; }
        /// <summary>
        /// Get / Set View Context
        /// </summary>
        public ViewContext Viewcontext { get; set; }
        /// <summary>
        /// This method adds the additional columns to the grid
        /// </summary>
        public void CreateColumns()
        {
            // When CelloColumns is empty no column is added at all, not even the Identifier column
            // or extended-field columns.
            if (CelloColumns.Columns.Count > 0)
            {
                bool hasPermission = false;
                // The hidden Identifier column is what each extended-field cell template reads
                // from its row to find the matching entity in DataSource.
                this.Columns.Add("Identifier").Visible = false;
                if (dataViewMetaData.AvailableFields != null)
                {
                    // Sorting by Ordinal sets the left-to-right order of the added columns.
                    foreach (var field in dataViewMetaData.AvailableFields.OrderBy(a => a.Value.Ordinal))
                    {
                        if (field.Value.IsVisible)
                        {
                            if (field.Value.IsExtendedField)//If extened Field
                            {
                                // These values are copied into locals that the cell template
                                // lambda captures, because that template runs later, once per row,
                                // at render time.
                                string fieldId = field.Value.FieldID;
                                FieldType fieldType = field.Value.FieldType;
                                string pickUpListId = field.Value.PickupListId;
                                // The cell and header text are HTML-encoded before being written
                                // to the view.
                                this.Columns.Add(column =>
                                {
                                    //Row Template
                                    column.SetDataItemTemplateContent(c => Viewcontext.Writer.Write(System.Web.HttpUtility.HtmlEncode(GetExtendedFieldValue((DataBinder.Eval(c.DataItem, "Identifier")).ToString(), fieldId, fieldType, pickUpListId))));
                                    //Header Template
                                    column.SetHeaderTemplateContent(System.Web.HttpUtility.HtmlEncode(field.Value.DisplayName));

                                });
                            }
                            else
                            {
                                // A non-extended field is shown only if CelloColumns holds a
                                // column under the same FieldID key. Otherwise it is skipped
                                // without error.
                                if (CelloColumns.Columns.ContainsKey(field.Value.FieldID))
                                {
                                    var column = CelloColumns.Columns[field.Value.FieldID];
                                    if (column != null)
                                    {


                                        // A metadata display name replaces each tilde-delimited
                                        // token in the column caption.
                                        if (!string.IsNullOrEmpty(field.Value.DisplayName))
                                        {
                                            // Matches one or more '~', then word characters,
                                            // whitespace or the listed symbols, then a closing
                                            // '~'. Inside the brackets '|' is a literal character,
                                            // not alternation. For example, caption "Total
                                            // ~Amount~" with display name "Net" becomes "Total
                                            // Net".
                                            string regdx = @"[~]+[\w|\s|$|&|?|.|%]+[~]";
                                            System.Text.RegularExpressions.Regex posRegex = new System.Text.RegularExpressions.Regex(regdx);
                                            StringBuilder strCaption = new StringBuilder(column.Caption);

                                            // Matches are taken from the unchanged column.Caption,
                                            // so text inserted into the builder is never matched
                                            // again.
                                            for (var temp = posRegex.Match(column.Caption); temp.Success; temp = temp.NextMatch())
                                            {
                                                string str = temp.Value;
                                                strCaption.Replace(str, field.Value.DisplayName);
                                            }
                                            column.Caption = strCaption.ToString();
                                        }
                                        else
                                        {
                                            // Without a display name only the tilde characters are
                                            // removed, so "~Amount~" becomes "Amount".
                                            StringBuilder strCaption = new StringBuilder(column.Caption);
                                            strCaption.Replace("~", string.Empty);
                                            column.Caption = strCaption.ToString();
                                        }

                                        // The caption has already been rewritten on the stored
                                        // column object by this point, whether or not permission
                                        // is granted.
                                        hasPermission = AccessControlProxy.CheckPermission(column.Permission);
                                        if (hasPermission)
                                        {
                                            this.Columns.Add(column);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Get / Set Cello Columns
        /// </summary>
        public CelloColumnnCollection CelloColumns { get; set; }

        /// <summary>
        /// Creates the column collection and loads the view metadata
        /// </summary>
        private void Initialize()
        {
            // Any columns added before Initialize are discarded here.
            CelloColumns = new CelloColumnnCollection();
            if (string.IsNullOrEmpty(TenantId))
            {
                TenantId = UserIdentity.TenantID;
            }
            // The data view is fetched only to supply its MainEntity for the metadata lookup.
            DataView view = ViewMetaDataProxy.GetDataView(this.GridViewId);

            dataViewMetaData = ViewMetaDataProxy.GetDataViewMetaData(this.TenantId, this.GridViewId, view.MainEntity);

        }



        /// <summary>
        /// Get the value of the ExtendedFieldValue
        /// </summary>
        /// <param name="Id">Row Item Identifier</param>
        /// <param name="fieldId">FieldId</param>
        /// <param name="fieldType">Field Type</param>
        /// <param name="pickUpListId">Pickup List Id</param>
        /// <returns>Extended Field Value</returns>
        private string GetExtendedFieldValue(string Id, string fieldId, FieldType fieldType, string pickUpListId)
        {
            // With a null or empty data source, every extended cell renders as an empty string.
            if (DataSource != null && DataSource.Count() > 0)
            {
                // Id comes from the row's hidden Identifier column, so this matches the cell's own
                // entity.
                var item = (from d in DataSource where d.Identifier == Id select d).FirstOrDefault();
                //This will convert the pickup list's Unique id, value to Pickup list value
                if ((fieldType.Equals(FieldType.multiple_choice) || fieldType.Equals(FieldType.single_choice)) && !string.IsNullOrEmpty(pickUpListId))
                {
                    if (item.ExtendedRow != null && item.ExtendedRow.ExtendedEntityColumnValues != null && item.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId) && !string.IsNullOrEmpty(item.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value))
                    {
                        // Split(',') never returns null, so the check below always passes.
                        var subItems = item.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value.Split(',').ToList();
                        if (subItems != null)
                        {
                            StringBuilder strBldr = new StringBuilder();
                            foreach (var subItem in subItems)
                            {
                                // Ids that resolve to null are dropped. For stored value "a,b"
                                // where only "b" resolves to "Blue", the result is "Blue".
                                var pickUpListItem = PickupListProxy.GetPickupListValue(subItem, pickUpListId, TenantId);
                                if (pickUpListItem != null)
                                    strBldr.Append(pickUpListItem.ItemName + ",");
                            }
                            // This drops the trailing comma left by the append loop. When nothing
                            // resolved, the empty string is returned.
                            if (!string.IsNullOrEmpty(strBldr.ToString()))
                                strBldr.Remove(strBldr.Length - 1, 1);
                            return strBldr.ToString();
                        }
                    }
                }
                else if (fieldType.Equals(FieldType.date))
                {
                    // Date values are parsed with DateTime.TryParse under the current culture and
                    // reformatted with ToUIDateString. Text that does not parse is returned
                    // unchanged.
                    if (item.ExtendedRow != null && item.ExtendedRow.ExtendedEntityColumnValues != null && item.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId))
                    {
                        string data = item.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value;
                        if (DateTime.TryParse(data, out DateTime date))
                            return date.ToUIDateString();
                        else
                            return data;
                    }
                }
                else
                {
                    // All other field types return the stored value as-is, with no conversion.
                    if (item.ExtendedRow != null && item.ExtendedRow.ExtendedEntityColumnValues != null && item.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId))
                    {
                        return item.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value;
                    }
                }
            }
            // This is reached when the data source is empty, the row has no extended values, the
            // field key is absent, or a choice value is empty.
            return string.Empty;
        }
    }

    /// <summary>
    /// DevExpressColumn
    /// </summary>
    public class DevExpressColumn
    {
        /// <summary>
        /// Gets or sets For Field Display Name
        /// </summary>
        public string FieldIdentifier { get; set; }
        /// <summary>
        /// Gets or sets For Field Name
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// Gets or sets For Custom label
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Gets or sets For Custom Column typeas string
        /// </summary>
        public MVCxGridViewColumnType columnType { get; set; }
        /// <summary>
        /// Gets or sets gridViewColumn
        /// </summary>
        public MVCxGridViewColumn gridViewColumn { get; set; }
    }

    /// <summary>
    /// CelloMVCxGridViewColumn
    /// </summary>
    public class CelloMVCxGridViewColumn : MVCxGridViewColumn
    {
        public CelloMVCxGridViewColumn() : base() { }
        /// <summary>
        /// Passes the field name, caption and column type straight to the DevExpress base
        /// constructor.
        /// </summary>
        public CelloMVCxGridViewColumn(string fieldName, string caption, MVCxGridViewColumnType columnType) : base(fieldName, caption, columnType) { }
        /// <summary>
        /// Gets or Sets an Identifier for a group of fields that composes a field value
        /// </summary>
        public string FieldId { get; set; }
        /// <summary>
        /// Gets or Sets Permission
        /// </summary>
        public string Permission { get; set; }

        /// <summary>
        /// Set Permission
        /// </summary>
        /// <param name="permission">Permission</param>
        /// <returns>CelloMVCxGridViewColumn</returns>
        public CelloMVCxGridViewColumn SetPermission(string permission)
        {
            // Permission is the value CreateColumns passes to AccessControlProxy.CheckPermission
            // before adding the column.
            Permission = permission;
            // Returning this lets construction and permission setting be chained, as in new
            // CelloMVCxGridViewColumn(name, caption, type).SetPermission(p).
            return this;
        }
    }
}
