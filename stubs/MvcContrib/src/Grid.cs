// Stand-in for MvcContrib's grid (MvcContrib.UI.Grid): a grid holds its data source and columns
// and hands them to its renderer, which writes an HTML table, one cell per column and row.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace MvcContrib.UI.Grid
{
    public class GridRowViewData<T>
    {
        public GridRowViewData(T item, bool isAlternate)
        {
            Item = item;
            IsAlternate = isAlternate;
        }

        public T Item { get; private set; }

        public bool IsAlternate { get; private set; }
    }

    public class GridColumn<T> where T : class
    {
        private readonly Func<T, object> _columnValueFunc;

        public GridColumn(Func<T, object> columnValueFunc, string name, Type type)
        {
            _columnValueFunc = columnValueFunc;
            Name = name;
            DisplayName = name;
            ColumnType = type;
            Visible = true;
        }

        public string Name { get; private set; }

        public string DisplayName { get; set; }

        public Type ColumnType { get; private set; }

        public bool Visible { get; set; }

        public GridColumn<T> Named(string name)
        {
            DisplayName = name;
            return this;
        }

        public virtual object GetValue(T instance)
        {
            return _columnValueFunc == null || instance == null ? null : _columnValueFunc(instance);
        }
    }

    public interface IGridRenderer<T> where T : class
    {
        /// <summary>
        /// MvcContrib's renderer is also handed the grid model and the view context. This one gets
        /// only the columns, the data and the writer, so no view or model option reaches it.
        /// </summary>
        void Render(IList<GridColumn<T>> columns, IEnumerable<T> dataSource, TextWriter output);
    }

    public abstract class GridRenderer<T> : IGridRenderer<T> where T : class
    {
        private TextWriter _writer;

        protected IList<GridColumn<T>> Columns { get; private set; }

        protected IEnumerable<T> DataSource { get; private set; }

        public void Render(IList<GridColumn<T>> columns, IEnumerable<T> dataSource, TextWriter output)
        {
            _writer = output;
            Columns = columns.Where(c => c.Visible).ToList();
            DataSource = dataSource ?? Enumerable.Empty<T>();

            bool isEmpty = !DataSource.Any();
            RenderGridStart();
            RenderHeader();
            if (isEmpty)
            {
                RenderEmpty();
            }
            else
            {
                RenderItems();
            }
            RenderGridEnd(isEmpty);
        }

        protected void RenderText(string text)
        {
            _writer.Write(text);
        }

        protected virtual void RenderItems()
        {
            bool isAlternate = false;
            foreach (var item in DataSource)
            {
                var rowData = new GridRowViewData<T>(item, isAlternate);
                RenderRowStart(rowData);
                foreach (var column in Columns)
                {
                    RenderStartCell(column, rowData);
                    RenderCellValue(column, rowData);
                    RenderEndCell();
                }
                RenderRowEnd();
                isAlternate = !isAlternate;
            }
        }

        protected virtual void RenderCellValue(GridColumn<T> column, GridRowViewData<T> rowData)
        {
            var value = column.GetValue(rowData.Item);
            if (value != null)
            {
                // Every cell value is HTML-encoded here. In MvcContrib a column encodes by default
                // but can be told not to, and this stub's columns cannot be.
                RenderText(HttpUtility.HtmlEncode(value.ToString()));
            }
        }

        protected abstract void RenderGridStart();

        protected abstract void RenderGridEnd(bool isEmpty);

        protected abstract void RenderHeader();

        protected abstract void RenderEmpty();

        protected abstract void RenderRowStart(GridRowViewData<T> rowData);

        protected abstract void RenderRowEnd();

        protected abstract void RenderStartCell(GridColumn<T> column, GridRowViewData<T> rowData);

        protected abstract void RenderEndCell();
    }

    public class HtmlTableGridRenderer<T> : GridRenderer<T> where T : class
    {
        protected override void RenderGridStart()
        {
            RenderText("<table class=\"grid\">");
        }

        protected override void RenderGridEnd(bool isEmpty)
        {
            RenderText("</tbody></table>");
        }

        protected override void RenderHeader()
        {
            RenderText("<thead><tr>");
            foreach (var column in Columns)
            {
                RenderText("<th>" + HttpUtility.HtmlEncode(column.DisplayName) + "</th>");
            }
            RenderText("</tr></thead><tbody>");
        }

        protected override void RenderEmpty()
        {
            RenderText("<tr><td colspan=\"" + Columns.Count + "\">There is no data available.</td></tr>");
        }

        protected override void RenderRowStart(GridRowViewData<T> rowData)
        {
            RenderText(rowData.IsAlternate ? "<tr class=\"gridrow_alternate\">" : "<tr class=\"gridrow\">");
        }

        protected override void RenderRowEnd()
        {
            RenderText("</tr>");
        }

        protected override void RenderStartCell(GridColumn<T> column, GridRowViewData<T> rowData)
        {
            RenderText("<td>");
        }

        protected override void RenderEndCell()
        {
            RenderText("</td>");
        }
    }

    public class Grid<T> : IHtmlString where T : class
    {
        public Grid(IEnumerable<T> dataSource)
        {
            DataSource = dataSource;
            Columns = new List<GridColumn<T>>();
            Renderer = new HtmlTableGridRenderer<T>();
        }

        public IEnumerable<T> DataSource { get; private set; }

        public IList<GridColumn<T>> Columns { get; private set; }

        public IGridRenderer<T> Renderer { get; set; }

        public virtual string ToHtmlString()
        {
            using (var writer = new StringWriter())
            {
                Renderer.Render(Columns, DataSource, writer);
                return writer.ToString();
            }
        }

        public override string ToString()
        {
            return ToHtmlString();
        }
    }
}
