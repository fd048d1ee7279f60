// Stand-in for Telerik.Web.Mvc's grid (Grid, GridBuilder, columns, column settings and generator,
// component factory and script registrar): a grid renders its data source as an HTML table, one
// column per visible column, a value from the column's template or its member.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telerik.Web.Mvc.Infrastructure;
using Telerik.Web.Mvc.UI.Html;

namespace Telerik.Web.Mvc.UI
{
    public interface IClientSideObjectWriterFactory
    {
    }

    public class GridColumnSettings
    {
        public string Member { get; set; }

        public string Title { get; set; }

        public bool Hidden { get; set; }

        public string ClientTemplate { get; set; }
    }

    public class GridColumnBase<T> where T : class
    {
        public string Member { get; set; }

        public string Title { get; set; }

        public bool Hidden { get; set; }

        public string ClientTemplate { get; set; }

        public Func<T, object> InlineTemplate { get; set; }

        public virtual object Value(T item)
        {
            if (InlineTemplate != null)
            {
                return InlineTemplate(item);
            }
            var property = string.IsNullOrEmpty(Member) ? null : typeof(T).GetProperty(Member);
            return property == null ? null : property.GetValue(item, null);
        }
    }

    public class GridColumnGenerator<T> where T : class
    {
        public GridColumnGenerator(Grid<T> grid)
        {
            Grid = grid;
        }

        public Grid<T> Grid { get; private set; }

        public GridColumnBase<T> CreateColumn(GridColumnSettings settings)
        {
            return new GridColumnBase<T>
            {
                Member = settings.Member,
                Title = settings.Title ?? settings.Member,
                Hidden = settings.Hidden,
                ClientTemplate = settings.ClientTemplate
            };
        }
    }

    public class Grid<T> where T : class
    {
        /// <summary>
        /// This stub ignores the writer factory, URL generator, localization service and HTML
        /// builder factory, which Telerik's grid keeps and uses for its URLs, texts and markup.
        /// </summary>
        public Grid(ViewContext viewContext, IClientSideObjectWriterFactory clientSideObjectWriterFactory, IUrlGenerator urlGenerator,
            ILocalizationService localization, IGridHtmlBuilderFactory htmlBuilderFactory)
        {
            ViewContext = viewContext;
            Columns = new List<GridColumnBase<T>>();
            Name = "Grid";
        }

        public ViewContext ViewContext { get; private set; }

        public string Name { get; set; }

        public IList<GridColumnBase<T>> Columns { get; private set; }

        public IEnumerable<T> DataSource { get; set; }

        /// <summary>
        /// This stub writes only a bare table of HTML-encoded values, with no client-side object or
        /// script, unlike Telerik's grid.
        /// </summary>
        public void Render()
        {
            var columns = Columns.Where(c => !c.Hidden).ToList();
            var writer = ViewContext.Writer;
            writer.Write("<table id=\"" + HttpUtility.HtmlAttributeEncode(Name) + "\"><thead><tr>");
            foreach (var column in columns)
            {
                writer.Write("<th>" + HttpUtility.HtmlEncode(column.Title) + "</th>");
            }
            writer.Write("</tr></thead><tbody>");
            foreach (var item in DataSource ?? Enumerable.Empty<T>())
            {
                writer.Write("<tr>");
                foreach (var column in columns)
                {
                    writer.Write("<td>" + HttpUtility.HtmlEncode(Convert.ToString(column.Value(item))) + "</td>");
                }
                writer.Write("</tr>");
            }
            writer.Write("</tbody></table>");
        }
    }

    public class ScriptRegistrar
    {
        public ScriptRegistrar()
        {
            Components = new List<object>();
        }

        public IList<object> Components { get; private set; }

        public void Register(object component)
        {
            Components.Add(component);
        }
    }

    public class ScriptRegistrarBuilder
    {
        private readonly ScriptRegistrar _registrar;

        public ScriptRegistrarBuilder(ScriptRegistrar registrar)
        {
            _registrar = registrar;
        }

        public ScriptRegistrar ToRegistrar()
        {
            return _registrar;
        }
    }

    public class StyleSheetRegistrarBuilder
    {
    }

    public class ViewComponentFactory
    {
        /// <summary>
        /// The writer factory and both registrar builders are ignored here, whereas Telerik's
        /// factory keeps them for the components it creates.
        /// </summary>
        public ViewComponentFactory(HtmlHelper htmlHelper, IClientSideObjectWriterFactory clientSideObjectWriterFactory,
            StyleSheetRegistrarBuilder styleSheetRegistrar, ScriptRegistrarBuilder scriptRegistrar)
        {
            HtmlHelper = htmlHelper;
        }

        public HtmlHelper HtmlHelper { get; private set; }
    }
}

namespace Telerik.Web.Mvc.UI.Fluent
{
    public class GridBuilder<T> where T : class
    {
        public GridBuilder(Grid<T> component)
        {
            Component = component;
        }

        protected internal Grid<T> Component { get; private set; }

        public virtual void Render()
        {
            Component.Render();
        }
    }
}
