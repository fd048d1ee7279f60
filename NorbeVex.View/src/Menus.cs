using System.Linq;
using System.Web;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Library.Configuration;

namespace NorbeVex.View
{
    /// <summary>
    /// Menus
    /// </summary>
    public static class Menus
    {
        /// <summary>
        /// Shared by all requests; it is created on the first render that has nodes and then
        /// reused.
        /// </summary>
        private static IMenuProvider menuProvider;

        //Initialize menuProvider as the third party provider given
        static void Initialize()
        {
            menuProvider = MenuProviderFactory.GetMenuProvider();
        }

        /// <summary>
        /// Menus the specified menu CSS class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, string menuCssClass, string selectedMenuItemCssClass)
        {
            // Shows the starting node, starts from the site map root and adds no extra attributes.
            return Menu(helper, true, false, menuCssClass, selectedMenuItemCssClass, null);
        }


        /// <summary>
        /// Menus the specified menu CSS class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <param name="menuHtmlAttributes">The menu HTML attributes.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes)
        {
            return Menu(helper, true, false, menuCssClass, selectedMenuItemCssClass, menuHtmlAttributes);
        }

        /// <summary>
        /// Menus the specified show starting node.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="showStartingNode">if set to <c>true</c> [show starting node].</param>
        /// <param name="startFromCurrentNode">if set to <c>true</c> [start from current node].</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <param name="menuHtmlAttributes">The menu HTML attributes.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, bool showStartingNode, bool startFromCurrentNode, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes)
        {
            // Uses the default site map provider.
            return Menu(helper, System.Web.SiteMap.Provider.Name, showStartingNode, startFromCurrentNode, menuCssClass, selectedMenuItemCssClass, menuHtmlAttributes);
        }

        /// <summary>
        /// Menus the specified provider name.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, string providerName, string menuCssClass, string selectedMenuItemCssClass)
        {
            return Menu(helper, providerName, true, false, menuCssClass, selectedMenuItemCssClass, null);
        }

        /// <summary>
        /// Menus the specified provider name.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <param name="menuHtmlAttributes">The menu HTML attributes.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, string providerName, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes)
        {
            return Menu(helper, providerName, true, false, menuCssClass, selectedMenuItemCssClass, menuHtmlAttributes);
        }

        /// <summary>
        /// Menus the specified provider name.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="showStartingNode">if set to <c>true</c> [show starting node].</param>
        /// <param name="startFromCurrentNode">if set to <c>true</c> [start from current node].</param>
        /// <param name="menuCssClass">The menu CSS class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item CSS class.</param>
        /// <param name="menuHtmlAttributes">The menu HTML attributes.</param>
        /// <returns></returns>
        public static string Menu(this HtmlHelper helper, string providerName, bool showStartingNode, bool startFromCurrentNode, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes)
        {
            SiteMapProvider provider = System.Web.SiteMap.Providers[providerName];
            SiteMapNodeCollection rootNodes = new SiteMapNodeCollection();
            // Builds the URL helper from the current HTTP context and the route table rather than
            // from the helper, so HttpContext.Current must be set.
            HttpContextBase httpContext = new HttpContextWrapper(HttpContext.Current);
            UrlHelper urlHelper = new UrlHelper(new System.Web.Routing.RequestContext(httpContext, System.Web.Routing.RouteTable.Routes.GetRouteData(httpContext)));
            SiteMapNode rootNode = null;
            // The current node is null for a page outside the site map, which gives an empty menu
            // below.
            if (startFromCurrentNode)
                rootNode = System.Web.SiteMap.Providers[providerName].CurrentNode;
            else
                rootNode = System.Web.SiteMap.Providers[providerName].RootNode;

            // With showStartingNode the node itself is the single top item; otherwise its children
            // are. A root with three children gives one top item or three.
            if (showStartingNode && rootNode != null)
            {
                rootNodes.Add(rootNode);
            }
            else if (rootNode != null)
            {
                rootNodes.AddRange(rootNode.ChildNodes);
            }

            //No starting node (e.g. a page outside the site map): there is no menu to render
            if (rootNodes.Count == 0)
            {
                return string.Empty;
            }

            //Check menuProvider if value is null initalize menuProvider
            if (menuProvider == null)
            {
                Initialize();
            }

            // All markup comes from the provider; this method only picks the nodes and builds the
            // URL helper.
            return menuProvider.Render(helper, urlHelper, menuCssClass, selectedMenuItemCssClass, menuHtmlAttributes, rootNodes);

        }
    }
}
