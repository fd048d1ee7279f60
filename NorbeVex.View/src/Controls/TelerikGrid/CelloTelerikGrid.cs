/*
 * Builds a Telerik grid whose columns come from tenant-specific data view metadata combined with
 * caller-supplied column settings. The constructor creates the Grid from services in Telerik's DI
 * container, then Initialize reads the route's action and controller and loads the metadata. The
 * caller then passes a callback to CelloColumns, which fills the column builder and calls
 * BuildColumns. BuildColumns adds a hidden Identifier column, then the visible metadata fields in
 * Ordinal order, then the caller's settings that have no field identifier. Extended-field values
 * are read from the entity's ExtendedRow, either through a compiled server template or through a
 * client template that calls a page script function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.ViewManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.ServiceProxies.ViewManagement;
using Telerik.Web.Mvc;
using Telerik.Web.Mvc.Infrastructure;
using Telerik.Web.Mvc.UI;
using Telerik.Web.Mvc.UI.Fluent;
using Telerik.Web.Mvc.UI.Html;

namespace NorbeVex.View.Controls.TelerikGrid
{
    /// <summary>
    /// Derives from the fluent GridBuilder, so the usual Telerik builder methods still work on the
    /// wrapped grid. T must derive from BaseEntity because extended values are read from its
    /// ExtendedRow.
    /// </summary>
    public class CelloTelerikGrid<T> : GridBuilder<T> where T : BaseEntity
    {
        private const string VIEW_PERMISSION_PREFIX = "ViewField_";

        private IEnumerable<T> _dataSource;
        private DataViewMetaData dataViewMetaData;
        string entityIdentifier;

        public string DataViewID { get; set; }
        public string TenantId { get; set; }

        List<string> referenceIds;
        /// <summary>
        /// Holds the distinct non-empty permissions of the explicit columns that passed their
        /// permission check.
        /// </summary>
        List<string> permissionList;

        ViewContext viewContext;

        private Type _entityType;
        private string _actionName;
        private string _controllerName;

        public Grid<T> Grid { get; set; }

        /// <summary>
        /// ColumnBuilder and columnGenerator are created before Initialize runs. celloGridBinding
        /// is set afterwards, which is enough because only BuildColumns, through
        /// AddExtendedFieldColumn, reads it.
        /// </summary>
        public CelloTelerikGrid(IEnumerable<T> dataSource, ViewContext context, string dataViewID, string tenantId, CelloGridBinding binding)
            : base(new Grid<T>(
                context,
                Telerik.Web.Mvc.Infrastructure.DI.Current.Resolve<Telerik.Web.Mvc.UI.IClientSideObjectWriterFactory>(),
                Telerik.Web.Mvc.Infrastructure.DI.Current.Resolve<IUrlGenerator>(),
                Telerik.Web.Mvc.Infrastructure.DI.Current.Resolve<ILocalizationServiceFactory>().Create("GridLocalization", CultureInfo.CurrentUICulture),
                Telerik.Web.Mvc.Infrastructure.DI.Current.Resolve<Telerik.Web.Mvc.UI.Html.IGridHtmlBuilderFactory>()
                )
                    )
        {
            // Component is the Grid created in the base constructor call; it is exposed so the
            // factory can register it with the script registrar.
            Grid = this.Component;
            viewContext = context;
            DataViewID = dataViewID;
            _dataSource = dataSource;
            TenantId = tenantId;

            _entityType = typeof(T);

            ColumnBuilder = new CelloColumnBuilder<T>();
            // The generator turns column settings into columns bound to this grid's model type.
            columnGenerator = new GridColumnGenerator<T>(Component);
            Initialize();
            celloGridBinding = binding;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Both route values must be present: GetValue returns null for a missing key, and the
            // RawValue access then throws.
            _actionName = this.viewContext.Controller.ValueProvider.GetValue("action").RawValue.ToString();
            _controllerName = this.viewContext.Controller.ValueProvider.GetValue("controller").RawValue.ToString();

            referenceIds = new List<string>();
            permissionList = new List<string>();

            // An empty tenant falls back to the signed-in user's tenant, so metadata is looked up
            // for that tenant.
            if (string.IsNullOrEmpty(TenantId))
                TenantId = UserIdentity.TenantID;

            // The data view supplies the main entity that the tenant-specific metadata lookup
            // needs; BuildColumns later reads the result from dataViewMetaData.
            DataView dataView = ViewMetaDataProxy.GetDataView(DataViewID);
            dataViewMetaData = ViewMetaDataProxy.GetDataViewMetaData(TenantId, DataViewID, dataView.MainEntity);
            var availableFields = dataViewMetaData.AvailableFields;
        }

        /// <summary>
        /// Returns the formatted value of the given extended field
        /// </summary>
        private static string GetExtendedFieldValue(T y, string fieldId, FieldType fieldType, string pickUpListId, string tenantId)
        {
            //PickList
            if (fieldType.Equals(FieldType.MultiSelectPickUpList) || fieldType.Equals(FieldType.PickUpList))
            {
                // Pick-list values are stored as comma-separated item ids, and each id is resolved
                // to its item name. For example, "a1,b2" where only a1 resolves to an item named
                // Red gives "Red". With no pick-list id, control falls through to the raw-value
                // branch below.
                if (!string.IsNullOrEmpty(pickUpListId))
                {
                    if (y.ExtendedRow != null &&
                        y.ExtendedRow.ExtendedEntityColumnValues != null &&
                        y.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId) &&
                        !string.IsNullOrEmpty(y.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value))
                    {
                        var fielValues = y.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value.Split(',').ToList<string>();

                        if (fielValues != null)
                        {
                            var pickValue = new StringBuilder();
                            foreach (var item in fielValues)
                            {
                                // The proxy is called once per stored item for each row rendered.
                                var pickupValue = PickupListProxy.GetPickupListValue(item, pickUpListId, tenantId);
                                if (pickupValue != null)
                                    pickValue.Append(pickupValue.ItemName + ",");
                            }

                            // Drops the trailing comma left by the loop; the result is empty when
                            // no item resolved.
                            if (!string.IsNullOrEmpty(pickValue.ToString()))
                                pickValue.Remove(pickValue.Length - 1, 1);

                            return pickValue.ToString();
                        }
                    }

                    return string.Empty;
                }
            }

            // A date is parsed first with the default culture rules, then with the exact format
            // from DateTimeHelper. If both fail, the stored string is returned unchanged.
            if (fieldType.Equals(FieldType.Date))
            {
                if (y.ExtendedRow != null && y.ExtendedRow.ExtendedEntityColumnValues != null && y.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId))
                {
                    var dateValue = y.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value;
                    DateTime dateFormat;
                    if (DateTime.TryParse(dateValue, out dateFormat))
                    {
                        return dateFormat.ToUIDateString();
                    }

                    if (DateTime.TryParseExact(dateValue, DateTimeHelper.GetDateFormat(), CultureInfo.CurrentCulture, DateTimeStyles.None, out dateFormat))
                    {
                        return dateFormat.ToUIDateString();
                    }
                    //To check issues raised while importing, data time fomart
                    return dateValue;
                }
            }
            else
            {
                // All other field types show the stored string as it is.
                if (y.ExtendedRow != null && y.ExtendedRow.ExtendedEntityColumnValues != null && y.ExtendedRow.ExtendedEntityColumnValues.ContainsKey(fieldId))
                {
                    return y.ExtendedRow.ExtendedEntityColumnValues[fieldId].Value;
                }
            }
            // Reached when the row holds no value for this field.
            return string.Empty;
        }

        /// <summary>
        /// Customizes the columns to be displayed in the grid
        /// </summary>
        public CelloTelerikGrid<T> CelloColumns(Action<CelloColumnBuilder<T>> celloColumnBuilder)
        {
            // The callback must fill ColumnBuilder first, because BuildColumns matches metadata
            // fields to these settings by FieldIdentifier.
            celloColumnBuilder(ColumnBuilder);
            // Each call appends a full set of columns to the grid.
            BuildColumns();

            return this;
        }

        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Builds the columns.
        /// </summary>
        private void BuildColumns()
        {
            // The hidden identifier column comes first, so each row carries its entity key without
            // displaying it.
            GridColumnSettings entityIdentifierColumn = new CelloTelerikGridColumnSettings()
            {
                Member = "Identifier",
                Hidden = true
            };

            Component.Columns.Add(columnGenerator.CreateColumn(entityIdentifierColumn));

            if (dataViewMetaData.AvailableFields != null)
            {
                // Ordinal sets the display order, and invisible fields are skipped.
                foreach (var field in dataViewMetaData.AvailableFields.OrderBy(a => a.Value.Ordinal))
                {
                    //Skip the is not visiable
                    if (!field.Value.IsVisible)
                        continue;

                    //is extended field
                    if (field.Value.IsExtendedField)
                    {
                        AddExtendedFieldColumn(field);
                        continue;
                    }

                    #region Normal column is build here
                    // SingleOrDefault throws if two settings share one FieldIdentifier. A normal
                    // metadata field without matching settings is not shown.
                    var column = ColumnBuilder.SingleOrDefault(a => a.FieldIdentifier == field.Value.FieldID);
                    if (column != null)
                    {
                        //checps if the field is permitted to view
                        if (string.IsNullOrEmpty(column.Permission) || AccessControlProxy.CheckPermission(column.Permission))
                        {
                            AddColumn(field, column);
                        }
                        // A matched field is skipped even when permission is denied, so it never
                        // reaches the explicit-column pass.
                        continue;
                    }
                    #endregion Normal column is build here
                }
            }

            // Explicit columns are appended after all metadata-driven columns.
            GetPermissionListForColumns();
        }

        /// <summary>
        /// Gets the permission list for columns.
        /// </summary>
        private void GetPermissionListForColumns()
        {
            foreach (var param in ColumnBuilder)
            {
                // Only settings without a field identifier are added here; those with one are
                // added in BuildColumns when they match a metadata field.
                if (string.IsNullOrEmpty(param.FieldIdentifier)) // handled explicit permissions 
                {
                    if (string.IsNullOrEmpty(param.Permission) || AccessControlProxy.CheckPermission(param.Permission))
                    {
                        Component.Columns.Add(columnGenerator.CreateColumn(param));
                        if (!string.IsNullOrEmpty(param.Permission) && !permissionList.Contains(param.Permission))
                        {
                            permissionList.Add(param.Permission);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the column.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="column">The column settings.</param>
        private void AddColumn(KeyValuePair<string, DataViewFieldMetaData> field, CelloTelerikGridColumnSettings column)
        {
            // The metadata display name overrides the caller's title. Otherwise tildes are
            // stripped, so "~First Name~" becomes "First Name".
            if (!string.IsNullOrEmpty(field.Value.DisplayName))
            {
                column.Title = field.Value.DisplayName;
            }
            else
            {
                //remove ~ if it contains in title
                column.Title = column.Title.Replace("~", string.Empty);
            }

            Component.Columns.Add(columnGenerator.CreateColumn(column));
        }

        /// <summary>
        /// Adds the extended field column.
        /// </summary>
        /// <param name="field">The field.</param>
        private void AddExtendedFieldColumn(KeyValuePair<string, DataViewFieldMetaData> field)
        {
            string fieldId = field.Value.FieldID;
            FieldType fieldType = field.Value.FieldType;
            string pickUpListId = field.Value.PickupListId;

            // TenantId is read through this instance when the template runs, not when the lambda
            // is built.
            Expression<Func<T, object>> lamda = y => GetExtendedFieldValue(y, fieldId, fieldType, pickUpListId, TenantId);

            // Binding the column to ExtendedRow makes that object available to the client
            // template.
            GridColumnSettings extendedLoadColumn = new CelloTelerikGridColumnSettings()
            {
                Member = "ExtendedRow"
            };

            GridColumnBase<T> extendedColumn = columnGenerator.CreateColumn(extendedLoadColumn);
            // Server binding renders each cell on the server with the compiled delegate; every
            // other binding emits a client template instead.
            if (celloGridBinding == CelloGridBinding.Server)
            {
                extendedColumn.InlineTemplate = lamda.Compile();
            }
            else
            {
                // The values are placed into single-quoted script arguments, and fieldType is
                // written as its enum name. BindExtendedColumn must be defined in the page script.
                extendedColumn.ClientTemplate = "<#= BindExtendedColumn(ExtendedRow, '" + fieldId + "','" + fieldType + "','" + pickUpListId + "','" + TenantId + "') #>";
            }

            // The title comes only from metadata, even when the display name is empty.
            extendedColumn.Title = field.Value.DisplayName;
            Component.Columns.Add(extendedColumn);
        }

        private static Regex HeaderNameRegex = new Regex("[~]+[\\w|\\s|$|&|?|.|%]+[~]");

        /// <summary>
        /// Filled by the CelloColumns callback and read by both column-building passes.
        /// </summary>
        private CelloColumnBuilder<T> ColumnBuilder { get; set; }
        private GridColumnGenerator<T> columnGenerator;
        /// <summary>
        /// Decides whether extended columns use a server template or a client template.
        /// </summary>
        private CelloGridBinding celloGridBinding;
    }


    /// <summary>
    /// To allow permission definition for columns
    /// </summary>
    public class CelloTelerikGridColumnSettings : GridColumnSettings
    {
        private const string VIEW_PERMISSION_PREFIX = "ViewField_";

        /// <summary>
        /// To set Permissions based on Roles [NOTE: This is supported only for JSON, Ajax, Ajax Batch bindings]
        /// </summary>
        public string FieldIdentifier { get; set; }
        /// <summary>
        /// An empty value means the column is always shown; otherwise the column is shown only when
        /// AccessControlProxy grants this permission.
        /// </summary>
        public string Permission { get; set; }

        /// <summary>
        /// Returns the base settings type, so chained calls continue with GridColumnSettings
        /// members.
        /// </summary>
        public GridColumnSettings SetFieldIdentifierAndPermissions(string fieldId, string permission)
        {
            FieldIdentifier = fieldId;
            Permission = permission;

            return this;
        }

        public GridColumnSettings SetFieldIdentifier(string fieldId)
        {
            FieldIdentifier = fieldId;
            return this;
        }
    }
}
