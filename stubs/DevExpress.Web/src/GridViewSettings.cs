// Stand-in for DevExpress's MVC grid view settings (GridViewSettings, MVCxGridViewColumn and its
// collection, MVCxGridViewColumnType, GridViewDataItemTemplateContainer, IWebControlObject): the
// columns a grid is shown with, their captions, visibility and cell and header templates.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Web.ASPxClasses.Internal
{
    public interface IWebControlObject
    {
    }
}

namespace DevExpress.Web.ASPxGridView
{
    public class GridViewDataItemTemplateContainer
    {
        public GridViewDataItemTemplateContainer(object dataItem, int visibleIndex)
        {
            DataItem = dataItem;
            VisibleIndex = visibleIndex;
        }

        public object DataItem { get; private set; }

        public int VisibleIndex { get; private set; }
    }
}

namespace DevExpress.Web.Mvc
{
    using DevExpress.Web.ASPxGridView;

    /// <summary>
    /// DevExpress's enum also has editor types such as HyperLink, Image and ProgressBar, which this
    /// stub lacks.
    /// </summary>
    public enum MVCxGridViewColumnType
    {
        TextBox,
        CheckBox,
        ComboBox,
        DateEdit,
        Memo,
        SpinEdit
    }

    public class MVCxGridViewColumn
    {
        public MVCxGridViewColumn()
        {
            Visible = true;
        }

        public MVCxGridViewColumn(string fieldName, string caption, MVCxGridViewColumnType columnType)
            : this()
        {
            FieldName = fieldName;
            Caption = caption;
            ColumnType = columnType;
        }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public MVCxGridViewColumnType ColumnType { get; set; }

        public bool Visible { get; set; }

        public Action<GridViewDataItemTemplateContainer> DataItemTemplateContent { get; private set; }

        public string HeaderTemplateContent { get; private set; }

        public void SetDataItemTemplateContent(Action<GridViewDataItemTemplateContainer> contentMethod)
        {
            DataItemTemplateContent = contentMethod;
        }

        public void SetHeaderTemplateContent(string content)
        {
            HeaderTemplateContent = content;
        }
    }

    public class MVCxGridViewColumnCollection : Collection<MVCxGridViewColumn>
    {
        public MVCxGridViewColumn Add(string fieldName)
        {
            var column = new MVCxGridViewColumn { FieldName = fieldName };
            Add(column);
            return column;
        }

        public MVCxGridViewColumn Add(Action<MVCxGridViewColumn> method)
        {
            var column = new MVCxGridViewColumn();
            method(column);
            Add(column);
            return column;
        }
    }

    /// <summary>
    /// Only a name and columns are kept, whereas DevExpress's settings also carry paging, sorting,
    /// editing and styles; nothing here renders the grid or runs the column templates.
    /// </summary>
    public class GridViewSettings
    {
        public GridViewSettings()
        {
            Columns = new MVCxGridViewColumnCollection();
        }

        public string Name { get; set; }

        public MVCxGridViewColumnCollection Columns { get; private set; }
    }
}
