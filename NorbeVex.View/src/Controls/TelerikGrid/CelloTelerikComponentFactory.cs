/*
 * Extends the Telerik view component factory with a method that builds the tenant-aware grid
 * wrapper from the current view context. It registers the wrapped grid with the script registrar,
 * so the grid's client scripts are written when the registrar renders.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Telerik.Web.Mvc.UI;
using System.Collections;
using NorbeVex.Model;

namespace NorbeVex.View.Controls.TelerikGrid
{
    public class CelloTelerikComponentFactory : ViewComponentFactory
    {
        /// <summary>
        /// Kept from the constructor so that CelloTelerikGrid can reach the registrar later.
        /// </summary>
        private ScriptRegistrarBuilder register;
        public CelloTelerikComponentFactory(HtmlHelper htmlHelper, IClientSideObjectWriterFactory clientSideObjectWriterFactory, StyleSheetRegistrarBuilder styleSheetRegistrar, ScriptRegistrarBuilder scriptRegistrar)
            : base(htmlHelper, clientSideObjectWriterFactory, styleSheetRegistrar, scriptRegistrar)
        {
            register = scriptRegistrar;
        }

        public CelloTelerikGrid<T> CelloTelerikGrid<T>(IEnumerable<T> dataSource, string dataViewID, string tenantId, CelloGridBinding binding) where T : BaseEntity
        {
            var celloTelerikGrid = new CelloTelerikGrid<T>(dataSource, HtmlHelper.ViewContext, dataViewID, tenantId, binding);
            // The grid is registered before the caller configures its columns; later configuration
            // changes this same Grid instance.
            register.ToRegistrar().Register(celloTelerikGrid.Grid);
            return celloTelerikGrid;
        }
    }
}
