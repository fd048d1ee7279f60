namespace NorbeVex.View.Controls.CelloGrid
{
    using System;
    using MvcContrib.UI.Grid;
    using NorbeVex.Model;

    /// <summary>
    /// A CelloGrid column: the data view field it shows (an entity property or an extended field),
    /// the privilege needed to see its values, and the model prefix of its posted name.
    /// </summary>
    public class CelloGridColumn<T> : GridColumn<T> where T : BaseEntity
    {
        public CelloGridColumn(Func<T, object> columnValueFunc, string columnName, string displayName)
            : base(columnValueFunc, columnName, typeof(object))
        {
            this.ColumnName = columnName;
            this.DisplayName = displayName;
        }

        public string ColumnName { get; set; }

        public string FieldIdentifier { get; set; }

        public string Permission { get; set; }

        public bool IsExtnField { get; set; }

        public string ModelPrefix { get; set; }
    }
}
