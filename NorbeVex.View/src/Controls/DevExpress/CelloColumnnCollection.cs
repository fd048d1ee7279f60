using System;
using System.Linq.Expressions;
using System.Collections.Generic;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using Telerik.Web.Mvc;
using System.Web.Mvc;


namespace NorbeVex.View.Controls.DevExpress
{
    /// <summary>
    /// Cello Column
    /// </summary>
    public class CelloColumnnCollection
    {
        public Dictionary<string, CelloMVCxGridViewColumn> Columns { get; set; }

        public CelloColumnnCollection()
        {
            Columns = new Dictionary<string, CelloMVCxGridViewColumn>();
        }

        /// <summary>
        /// The owner argument is accepted but not used; both constructors start with an empty
        /// collection.
        /// </summary>
        public CelloColumnnCollection(global::DevExpress.Web.ASPxClasses.Internal.IWebControlObject owner)
        {
            Columns = new Dictionary<string, CelloMVCxGridViewColumn>();
        }

        /// <summary>
        /// Adds the specified column.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <exception cref="System.Exception"></exception>
        public CelloMVCxGridViewColumn Add(string fieldId)
        {
            var gridViewColumn = new CelloMVCxGridViewColumn();
            // Field ids are unique keys; adding an id twice throws and leaves the existing column
            // in place.
            if (!Columns.ContainsKey(fieldId))
            {
                Columns.Add(fieldId, gridViewColumn);
                return gridViewColumn;
            }
            throw new Exception();
        }

        public void Add(string fieldId, Action<CelloMVCxGridViewColumn> method)
        {
            // The new column is passed to the callback for configuration only after it has been
            // stored under its field id.
            method(this.Add(fieldId));
        }

        /// <summary>
        /// Adds a column to the collection and returns it.
        /// Time: O(1)
        /// </summary>
        /// <param name="fieldName">The FieldName property value</param>
        /// <returns>The newly added column</returns>
        public CelloMVCxGridViewColumn Add(string fieldId, string fieldName)
        {
            // Defaults to an empty caption and a TextBox column.
            return this.Add(fieldId, fieldName, string.Empty, global::DevExpress.Web.Mvc.MVCxGridViewColumnType.TextBox);
        }

        /// <summary>
        /// Adds a column to the collection and returns it.
        /// Time: O(1)
        /// </summary>
        /// <param name="columnType">The GridViewColumnType.</param>
        /// <returns>The newly added column</returns>
        public CelloMVCxGridViewColumn Add(string fieldId, string fieldName, global::DevExpress.Web.Mvc.MVCxGridViewColumnType columnType)
        {
            return this.Add(fieldId, fieldName, string.Empty, columnType);
        }

        /// <summary>
        /// Adds a column to the collection and returns it.
        /// Time: O(1)
        /// </summary>
        /// <param name="fieldName">The FieldName property value</param>
        /// <param name="caption">The Caption of the column. Spaces are added between words</param>
        /// <returns>The newly added column</returns>
        public CelloMVCxGridViewColumn Add(string fieldId, string fieldName, string caption)
        {
            return this.Add(fieldId, fieldName, caption, global::DevExpress.Web.Mvc.MVCxGridViewColumnType.TextBox);
        }

        /// <summary>
        /// Adds a column to the collection and returns it.
        /// Time: O(1)
        /// </summary>
        /// <param name="fieldName">The FieldName property value</param>
        /// <param name="caption">The Caption of the column. Spaces are added between words</param>
        /// <param name="columnType">The GridViewColumnType.</param>
        /// <returns>The newly added column</returns>
        public CelloMVCxGridViewColumn Add(string fieldId, string fieldName, string caption, global::DevExpress.Web.Mvc.MVCxGridViewColumnType columnType)
        {
            // The column is constructed before the duplicate check, so a rejected id still builds
            // an instance that is then discarded.
            var gridViewColumn = new CelloMVCxGridViewColumn(fieldName, caption, columnType);
            if (!Columns.ContainsKey(fieldId))
            {
                Columns.Add(fieldId, gridViewColumn);
                return gridViewColumn;
            }
            throw new Exception();
        }
    }
}
