/*
 * Builds an MvcContrib grid whose columns may come from data view metadata and whose cells are
 * gated per row by privilege. The constructor settles tenant and grid properties and, with
 * autoGenerate, fills Columns from ViewMetaDataProxy. At ToHtmlString, GetAccessPrivileges asks
 * AccessControlProxy in one call for every column permission over every row identifier.
 * GetColumnMetaData writes the visible columns as JSON into a hidden input, and both results go to
 * a new CelloGridRenderer.
 */
namespace NorbeVex.View.Controls.CelloGrid
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using MvcContrib.UI.Grid;
    using Newtonsoft.Json;
    using NorbeVex.Library;
    using NorbeVex.Model;
    using NorbeVex.Model.ViewManagement;
    using NorbeVex.ServiceProxies.AccessControlManagement;
    using NorbeVex.ServiceProxies.ViewManagement;

    /// <summary>
    /// Grid of a data view's rows. With autoGenerate, each visible field of the data view becomes a
    /// column in the view's order (entity properties and extended fields alike); otherwise the page
    /// adds its columns to Columns. A field's values are shown only to users with its ViewField_
    /// privilege for that row, and a column's own permission is checked the same way.
    /// </summary>
    public class CelloGrid<T> : Grid<T> where T : BaseEntity
    {
        private const string VIEW_PERMISSION_PREFIX = "ViewField_";
        private const string JsonDataControlName = "JsonData";

        private readonly string _dataViewId;
        private readonly string _tenantId;
        private readonly GridProperty _gridProperty;
        private string _mainEntity;

        public CelloGrid(HtmlHelper htmlHelper, IEnumerable<T> dataSource, string dataViewId, string tenantId, GridProperty gridProperty = null, bool autoGenerate = false)
            : base(dataSource)
        {
            this._dataViewId = dataViewId;
            // A null or empty tenant id falls back to UserIdentity.TenantID.
            this._tenantId = string.IsNullOrEmpty(tenantId) ? UserIdentity.TenantID : tenantId;
            this._gridProperty = gridProperty ?? new GridProperty();

            if (autoGenerate)
            {
                this.GenerateColumns();
            }
        }

        private void GenerateColumns()
        {
            DataView dataView = ViewMetaDataProxy.GetDataView(this._dataViewId);
            if (dataView == null)
            {
                // With no data view, no columns are made and _mainEntity stays null, so it is
                // looked up again at render time.
                return;
            }

            this._mainEntity = dataView.MainEntity;
            DataViewMetaData metaData = ViewMetaDataProxy.GetDataViewMetaData(this._tenantId, this._dataViewId, dataView.MainEntity);
            if (metaData == null || metaData.AvailableFields == null)
            {
                return;
            }

            foreach (var field in metaData.AvailableFields.Values.Where(f => f.IsVisible).OrderBy(f => f.Ordinal))
            {
                string fieldId = field.FieldID;
                // A field with no property name is looked up by its field id, and a non-extended
                // field with no matching public property on T is skipped.
                string propertyName = string.IsNullOrEmpty(field.PropertyName) ? field.FieldID : field.PropertyName;
                var property = typeof(T).GetProperty(propertyName);

                if (!field.IsExtendedField && property == null)
                {
                    continue;
                }

                // An extended field's cell is read from the row's extended values by field id. It
                // is null when the row has no extended data or no entry for that field.
                var column = field.IsExtendedField
                    ? new CelloGridColumn<T>(item => item.ExtendedRow != null && item.ExtendedRow.ExtendedEntityColumnValues != null && item.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId)
                        ? item.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value : null, fieldId, field.DisplayName)
                    : new CelloGridColumn<T>(item => property.GetValue(item, null), propertyName, field.DisplayName);

                column.FieldIdentifier = fieldId;
                column.IsExtnField = field.IsExtendedField;
                column.ModelPrefix = this._gridProperty.ModelPrefix;
                this.Columns.Add(column);
            }
        }

        private Dictionary<string, Dictionary<string, bool>> GetAccessPrivileges()
        {
            var celloColumns = this.Columns.OfType<CelloGridColumn<T>>().ToList();
            // A column with a field id asks for ViewField_ plus that id, for example
            // ViewField_Age. Other columns add their own Permission if they have one, and
            // duplicates are removed.
            string[] permissions = celloColumns.Where(c => !string.IsNullOrEmpty(c.FieldIdentifier)).Select(c => VIEW_PERMISSION_PREFIX + c.FieldIdentifier)
                .Concat(celloColumns.Where(c => string.IsNullOrEmpty(c.FieldIdentifier) && !string.IsNullOrEmpty(c.Permission)).Select(c => c.Permission))
                .Distinct().ToArray();
            // Null rows and rows without an Identifier are left out, and a null data source counts
            // as empty.
            string[] referenceIds = (this.DataSource ?? Enumerable.Empty<T>()).Where(i => i != null && !string.IsNullOrEmpty(i.Identifier)).Select(i => i.Identifier).ToArray();

            if (permissions.Length == 0 || referenceIds.Length == 0)
            {
                return null;
            }

            // When columns were added by hand, _mainEntity was never set, so the data view is
            // fetched again; a missing view passes a null entity.
            return AccessControlProxy.CheckPrivilegeForFields(this._mainEntity ?? ViewMetaDataProxy.GetDataView(this._dataViewId)?.MainEntity, referenceIds, permissions);
        }

        private string GetColumnMetaData()
        {
            // Hidden columns are left out. With ModelPrefix Item, field Age becomes Item__Age and
            // extended field Color becomes Item__ExtendedRow__Color.
            var columns = this.Columns.OfType<CelloGridColumn<T>>().Where(c => c.Visible)
                .Select(c => new { field = c.IsExtnField ? c.ModelPrefix + "__ExtendedRow__" + c.FieldIdentifier : c.ModelPrefix + "__" + c.FieldIdentifier, title = c.DisplayName });
            return "<input type='hidden' name='ColumnMetaData' value='" + HttpUtility.HtmlAttributeEncode(JsonConvert.SerializeObject(columns)) + "'/>";
        }

        public override string ToHtmlString()
        {
            // A new renderer is made on every call, so privileges are fetched again each time and
            // reflect the columns and rows present then.
            this.Renderer = new CelloGridRenderer<T>(this.GetAccessPrivileges(), this._dataViewId, this._tenantId, this._gridProperty, this.GetColumnMetaData(), JsonDataControlName);
            return base.ToHtmlString();
        }
    }
}
