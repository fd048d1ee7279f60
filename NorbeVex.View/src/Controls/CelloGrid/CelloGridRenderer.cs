/*
 * Renders an MvcContrib HTML table of entities and, in Kendo mode, builds a JSON array of the row
 * data alongside it. In Kendo mode, grid start writes the column metadata and opens the array, and
 * each row with a non-empty Identifier opens an object. Each cell appends one field to that
 * object, row end closes it, and grid end closes the array and emits hidden inputs. In Contrib
 * mode, cell text is written directly, and rows without an Identifier get search inputs instead.
 * The hooks share the JsonData buffer and the NTC flag, so they must run in the order grid start,
 * then each row's start, cells and end, then grid end.
 */
using NorbeVex.Model;
using MvcContrib.UI.Grid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
namespace NorbeVex.View.Controls.CelloGrid
{
    public class CelloGridRenderer<T> : HtmlTableGridRenderer<T> where T:BaseEntity
    {        
        /// <summary>
        /// Maps a permission name to entity Identifier to allowed. Only an explicit false hides a
        /// value; a missing permission or identifier leaves the value shown.
        /// </summary>
        Dictionary<string, System.Collections.Generic.Dictionary<string, bool>> _accessPrivileges;
        const string VIEW_PERMISSION_PREFIX = "ViewField_";
        const string appKey = "AccessDenied";
        /// <summary>
        /// Comes from the AppSettings key "AccessDenied", or "***" when that key is unset.
        /// </summary>
        string accessDeniedString = System.Configuration.ConfigurationManager.AppSettings[appKey] ?? "***";
        /// <summary>
        /// JSON text assembled by hand across the render calls; GetJsonData returns it.
        /// </summary>
        private StringBuilder JsonData = new StringBuilder();
        private List<Object> _jsonDataObject = new List<Object>();
        /// <summary>
        /// Set only when RenderRowStart opened a JSON object, so RenderRowEnd closes only those
        /// rows.
        /// </summary>
        bool NTC;
        private dynamic _currentRowData;
        private string _dataViewId;
        private string _modelPrefix;
        private string _operationalTenantId;
        private GridProperty _gridProperty;
        private string _columnMetaData;
        private string _jsonDataControlName;

        public CelloGridRenderer(Dictionary<string, System.Collections.Generic.Dictionary<string, bool>> accessPrivileges, string dataViewId, string operationalTenantId, GridProperty gridProperty, string columnMetaData, string jsonDataControlName)
        {
            _accessPrivileges = accessPrivileges;
            _dataViewId = dataViewId;
            _gridProperty = gridProperty;
            _modelPrefix = _gridProperty.ModelPrefix;
            _operationalTenantId = operationalTenantId;
            _columnMetaData = columnMetaData;
            _jsonDataControlName = jsonDataControlName;
        }
        protected override void RenderGridStart()
        {
            if (_gridProperty.GridRenderer == GridRenderer.Kendo)
            {
                RenderText(_columnMetaData);
                _jsonDataObject.Clear();
                this.JsonData.Append("[");               
            }    
            base.RenderGridStart();
        }
        protected override void RenderGridEnd(bool isEmpty)
        {
            if (_gridProperty.GridRenderer == GridRenderer.Kendo)
            {
                // Each row ends with "}," so the final comma is dropped. With no rows the last
                // character is "[" and the result is "[]".
                if (JsonData[JsonData.Length - 1].Equals(','))
                {
                    JsonData.Remove(JsonData.Length - 1, 1);
                }
                JsonData.Append("]");
                RenderMetaData();
                // Attribute encoding keeps the JSON quotes from ending the value attribute.
                RenderText("<input type='hidden' name='" + _jsonDataControlName + "' value='" + HttpUtility.HtmlAttributeEncode(GetJsonData()) + "'/>");
            }
            base.RenderGridEnd(isEmpty);
        }
        
        protected override void RenderRowStart(GridRowViewData<T> rowData)
        {
            if (_gridProperty.GridRenderer == GridRenderer.Kendo && !string.IsNullOrEmpty(((BaseEntity)rowData.Item).Identifier))
            {
                NTC = true;
                // With prefix "Order" and Identifier "42", this begins {"Order__Identifier":"42".
                this.JsonData.Append("{\"" + _modelPrefix + "__Identifier\":\"" + ((BaseEntity)rowData.Item).Identifier + "\"");
                _currentRowData = new Dictionary<string, object>();
                _currentRowData.Add(_modelPrefix + "__Identifier",((BaseEntity)rowData.Item).Identifier);
            }
            base.RenderRowStart(rowData);
        }

        protected override void RenderRowEnd()
        {
            if (_gridProperty.GridRenderer == GridRenderer.Kendo && NTC)
            {
                this.JsonData.Append("},");
                NTC = false;
                if (_currentRowData != null)
                {
                    _jsonDataObject.Add(_currentRowData);
                }
            }
            base.RenderRowEnd();
        }

        protected override void RenderCellValue(GridColumn<T> column, GridRowViewData<T> rowData)
        {
            var celloColumn = (CelloGridColumn<T>)column;
            // In Contrib mode, an item with an empty Identifier acts as the search row: each named
            // column gets a hidden key input and an empty text input.
            if (string.IsNullOrEmpty(((BaseEntity)rowData.Item).Identifier) &&
                    !string.IsNullOrEmpty(celloColumn.ColumnName) && _gridProperty.GridRenderer == GridRenderer.Contrib)
            {
                RenderText("<input type=\"hidden\" class=\"searchStringKey\" name=\"searchStringKey\" value=\"" + celloColumn.ColumnName + "\"/>" +
                    "<input type=\"text\" class=\"searchStringValue\" name=\"searchStringValue\" value=\"\"/>");
                return;
            }
            var fieldvalue = celloColumn.GetValue(rowData.Item);
            var fieldId = celloColumn.FieldIdentifier;
            // In Kendo mode a null value still adds its key, with an empty string in the JSON and
            // null in the row dictionary.
            if(fieldvalue == null)
            {
                if (_gridProperty.GridRenderer.Equals(GridRenderer.Kendo))
                {
                    this.GetFieldIdAndJsonData(celloColumn, fieldId, null, null);
                }
                return;
            }
            string content = fieldvalue.ToString();
            string accessPrivilege = string.Empty;
            // With FieldIdentifier "Amount" the privilege checked is "ViewField_Amount"; without
            // one, the column's Permission is used.
            if (!string.IsNullOrEmpty(celloColumn.FieldIdentifier))
            {
                accessPrivilege = $"{VIEW_PERMISSION_PREFIX}{celloColumn.FieldIdentifier}";
            }
            else if (!string.IsNullOrEmpty(celloColumn.Permission))
            {
                accessPrivilege = celloColumn.Permission;
            }            
            if (!string.IsNullOrEmpty(accessPrivilege) && _accessPrivileges != null 
                            && _accessPrivileges.ContainsKey(accessPrivilege) && _accessPrivileges[accessPrivilege] != null
                            && _accessPrivileges[accessPrivilege].ContainsKey(((BaseEntity)rowData.Item).Identifier) 
                            && !_accessPrivileges[accessPrivilege][((BaseEntity)rowData.Item).Identifier])
            {
                content = accessDeniedString;
            }
            if (_gridProperty.GridRenderer == GridRenderer.Contrib)
            {
                RenderText(content);
            }
            else
            {
                // In Kendo mode, columns without a FieldIdentifier contribute nothing to the JSON.
                if (!string.IsNullOrEmpty(fieldId))
                {
                    GetFieldIdAndJsonData(celloColumn, fieldId, content, fieldvalue);
                }
            }
        }

        /// <summary>
        /// Rebuilds the key from the column and ignores the passed fieldId. With prefix "Order" and
        /// field "Amount", the key is "Order__Amount", or "Order__ExtendedRow__Amount" for
        /// extension fields. The encoded text goes into the JSON and the raw value into the row
        /// dictionary.
        /// </summary>
        private void GetFieldIdAndJsonData(CelloGridColumn<T> celloColumn, string fieldId, string content, object fieldValue)
        {
            if (celloColumn.IsExtnField)
            {
                fieldId = $"{celloColumn.ModelPrefix}__ExtendedRow__{celloColumn.FieldIdentifier}";
            }
            else
            {
                fieldId = $"{celloColumn.ModelPrefix}__{celloColumn.FieldIdentifier}";
            }
            this.JsonData.Append((", \"" + fieldId + "\":\"" + HttpUtility.JavaScriptStringEncode(content) + "\""));
            if(_currentRowData != null)
            {
                _currentRowData.Add(fieldId,fieldValue);
            }   
        }

        /// <summary>
        /// Writes the data view id, model prefix (under the name ModalPrefix) and tenant id as
        /// hidden form inputs.
        /// </summary>
        public void RenderMetaData()
        {
            RenderText("<input type='hidden' name='DataViewId' value='" + _dataViewId + "'/>");
            RenderText("<input type='hidden' name='ModalPrefix' value='" + _modelPrefix + "'/>");
            RenderText("<input type='hidden' name='OperationalTenantId' value='" + _operationalTenantId + "'/>");
        }

        /// <summary>
        /// The text is a complete array only after RenderGridEnd has appended "]".
        /// </summary>
        public string GetJsonData()
        {
            var jsonModel = JsonConvert.SerializeObject(_jsonDataObject);
            return JsonData.ToString();
        }
    }
}
