/*
 * Builds the HTML for a nested dropdown menu from a site map. Render treats the children of the
 * first node in the passed collection as first-level items and descends through at most four more
 * nested levels, writing ul, li and a markup into one StringBuilder. A first-level node whose
 * title equals the addOn constant is filled by AddVirtualEntityMenus, which lists the tenant
 * entities the current user may view. Relative '~' URLs are resolved through the UrlHelper, and
 * URLs containing rel=nofollow are rendered as '#'.
 */
namespace NorbeVex.View
{
    using NorbeVex.Model.DataManagement;
    using NorbeVex.Library;
    using NorbeVex.ServiceProxies.DataManagement;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Threading;

    /// <summary>
    /// Represents the Menu Provider.
    /// </summary>
    public class MenuProvider : IMenuProvider
    {
        /// <summary>
        /// Title that marks a first-level site map node as the placeholder for the virtual entity
        /// menu; the title check uses case-sensitive Equals.
        /// </summary>
        public const string addOn = "AddOn";
        /// <summary>
        /// Builds the menu html.
        /// </summary>
        /// <param name="helper">The html helper.</param>
        /// <param name="urlHelper">The URL helper.</param>
        /// <param name="menuCssClass">The css class.</param>
        /// <param name="selectedMenuItemCssClass">The selected menu item css class.</param>
        /// <param name="menuHtmlAttributes">The HTML attributes.</param>
        /// <param name="rootNode">The root node.</param>
        /// <returns>The Html of the menu.</returns>
        public string Render(HtmlHelper helper, UrlHelper urlHelper, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes, SiteMapNodeCollection rootNode)
        {
            if (menuCssClass == null)
            {
                menuCssClass = string.Empty;
            }

            if (selectedMenuItemCssClass == null)
            {
                selectedMenuItemCssClass = string.Empty;
            }

            StringBuilder htmlBuilder = new StringBuilder();
            htmlBuilder.AppendFormat("<ul class=\"first-level {0}\">", menuCssClass);

            // Only rootNode[0] is read, and that node itself is not rendered: its children form
            // the first level. An empty collection makes this index fail.
            foreach (SiteMapNode childNode in rootNode[0].ChildNodes)
            {
                // level 2 children
                SiteMapNodeCollection siteMapNodeCollection = childNode.ChildNodes;

                // A node with children renders as a toggle followed by a nested list. hasDropDown
                // is reassigned at each deeper level, but the outer value has already been read
                // before the inner loop overwrites it.
                bool hasDropDown = siteMapNodeCollection.Count > 0;

                // The AddOn placeholder always gets the submenu class, even when
                // AddVirtualEntityMenus writes nothing, in which case the li holds no link.
                htmlBuilder.AppendFormat(CultureInfo.InvariantCulture, "<li class=\"{0}\">", hasDropDown || childNode.Title.Equals(addOn) ? "dropdown-submenu" : string.Empty);

                string url = childNode.Url;
                // The nofollow check runs on the raw URL before '~' resolution, so
                // '~/Help?rel=nofollow' is emitted as href '#'.
                bool isNofollowUrl = url.Contains("rel=nofollow");
                if (url.StartsWith("~"))
                {
                    url = urlHelper.Content(childNode.Url);
                }

                // For the placeholder, the anchor and list come from AddVirtualEntityMenus instead
                // of the node's own URL and title link. If the node also has children, its site
                // map submenu is still appended after them.
                if (childNode.Title.Equals(addOn))
                {
                    AddVirtualEntityMenus(helper, selectedMenuItemCssClass, htmlBuilder, childNode);
                }
                else
                {
                    string iconClass = childNode["iconClass"];
                    // Format arguments: {0} is the href, {1} the HTML-encoded title, {2} an
                    // optional icon element followed by a non-breaking space, and {3} the toggle
                    // attributes written only for nodes with children.
                    htmlBuilder.AppendFormat("<a href=\"{0}\" {3}>{2}<span>{1}</span></a>", isNofollowUrl ? "#" : url, helper.Encode(childNode.Title), !string.IsNullOrEmpty(iconClass) ? "<i class=\"" + iconClass + "\"></i>&nbsp;" : string.Empty, hasDropDown ? "class=\"dropdown-toggle\" data-toggle=\"dropdown\"" : "");
                }

                if (hasDropDown)
                {
                    // selectedMenuItemCssClass is added to every nested list, not just to a
                    // selected item. The level word (second, third, fourth) lets styles tell the
                    // depths apart.
                    htmlBuilder.AppendFormat("<ul class=\"dropdown-menu second-level {0}\">", selectedMenuItemCssClass);

                    foreach (SiteMapNode childNodeLevel3 in siteMapNodeCollection)
                    {
                        // level 3 children
                        SiteMapNodeCollection siteMapNodeCollectionL3 = childNodeLevel3.ChildNodes;
                        hasDropDown = siteMapNodeCollectionL3.Count > 0;
                        htmlBuilder.AppendFormat(CultureInfo.InvariantCulture, "<li class=\"{0}\">", hasDropDown ? "dropdown-submenu" : string.Empty);

                        url = childNodeLevel3.Url;
                        isNofollowUrl = url.Contains("rel=nofollow");
                        if (url.StartsWith("~"))
                        {
                            url = urlHelper.Content(childNodeLevel3.Url);
                        }

                        string iconClassL3 = childNodeLevel3["iconClass"];
                        htmlBuilder.AppendFormat("<a href=\"{0}\" {3}>{2}<span>{1}</span></a>", isNofollowUrl ? "#" : url, helper.Encode(childNodeLevel3.Title), !string.IsNullOrEmpty(iconClassL3) ? "<i class=\"" + iconClassL3 + "\"></i>&nbsp;" : string.Empty, hasDropDown ? "class=\"dropdown-toggle\" data-toggle=\"dropdown\"" : "");

                        if (hasDropDown)
                        {
                            htmlBuilder.AppendFormat("<ul class=\"dropdown-menu third-level {0}\">", selectedMenuItemCssClass);

                            foreach (SiteMapNode childNodeLevel4 in siteMapNodeCollectionL3)
                            {
                                // level 4 children
                                SiteMapNodeCollection siteMapNodeCollectionL4 = childNodeLevel4.ChildNodes;
                                hasDropDown = siteMapNodeCollectionL4.Count > 0;
                                htmlBuilder.AppendFormat(CultureInfo.InvariantCulture, "<li class=\"{0}\">", hasDropDown ? "dropdown-submenu" : string.Empty);

                                url = childNodeLevel4.Url;
                                isNofollowUrl = url.Contains("rel=nofollow");
                                if (url.StartsWith("~"))
                                {
                                    url = urlHelper.Content(childNodeLevel4.Url);
                                }

                                string iconClassL4 = childNodeLevel4["iconClass"];
                                htmlBuilder.AppendFormat("<a href=\"{0}\" {3}>{2}<span>{1}</span></a>", isNofollowUrl ? "#" : url, helper.Encode(childNodeLevel4.Title), !string.IsNullOrEmpty(iconClassL4) ? "<i class=\"" + iconClassL4 + "\"></i>&nbsp;" : string.Empty, hasDropDown ? "class=\"dropdown-toggle\" data-toggle=\"dropdown\"" : "");

                                if (hasDropDown)
                                {
                                    htmlBuilder.AppendFormat("<ul class=\"dropdown-menu fourth-level {0}\">", selectedMenuItemCssClass);

                                    // Fifth-level nodes are treated as leaves: their own children
                                    // are never read, and their anchors carry no toggle
                                    // attributes.
                                    foreach (SiteMapNode childNodeLevel5 in siteMapNodeCollectionL4)
                                    {
                                        // level 5 children
                                        htmlBuilder.Append("<li>");

                                        url = childNodeLevel5.Url;
                                        isNofollowUrl = url.Contains("rel=nofollow");
                                        if (url.StartsWith("~"))
                                        {
                                            url = urlHelper.Content(childNodeLevel5.Url);
                                        }

                                        string iconClassL5 = childNodeLevel5["iconClass"];
                                        htmlBuilder.AppendFormat("<a href=\"{0}\">{2}<span>{1}</span></a>", isNofollowUrl ? "#" : url, helper.Encode(childNodeLevel5.Title), !string.IsNullOrEmpty(iconClassL5) ? "<i class=\"" + iconClassL5 + "\"></i>&nbsp;" : string.Empty);

                                        htmlBuilder.Append("</li>");
                                    }

                                    htmlBuilder.AppendLine("</ul>");
                                }

                                htmlBuilder.Append("</li>");
                            }

                            htmlBuilder.AppendLine("</ul>");
                        }

                        htmlBuilder.Append("</li>");
                    }

                    htmlBuilder.AppendLine("</ul>");
                }

                htmlBuilder.Append("</li>");
            }

            // Each level closes its ul after its loop and each li after any nested list, so the
            // returned markup is balanced for trees of any depth; nodes deeper than five levels
            // are left out.
            htmlBuilder.AppendLine("</ul>");
            return htmlBuilder.ToString();
        }

        /// <summary>
        /// Writes the placeholder's anchor and second-level list only when the thread principal is
        /// authenticated and at least one entity passes the filters; otherwise it appends nothing
        /// to sb.
        /// </summary>
        private static void AddVirtualEntityMenus(HtmlHelper helper, string selectedMenuItemCssClass, StringBuilder sb, SiteMapNode mainnode)
        {
            if (System.Threading.Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                // Entries are collected in a separate builder so that the toggle anchor and the
                // list wrapper are written only once at least one entry is known to exist.
                StringBuilder virEntityBuilder = new StringBuilder();

                Dictionary<string, EntityMetaData> entities = DataManagementProxy.GetAllEntityMetaData();

                if (entities != null && entities.Count > 0)
                {
                    // Entities with an empty TenantId are skipped. Each remaining one needs the
                    // privilege named EntityPrivilegePrefix.ViewPrefix followed by its
                    // EntityIdentifier.
                    foreach (var entity in entities.Values.Where(x => !string.IsNullOrEmpty(x.TenantId)))
                    {
                        if (!UserIdentity.HasPrivilege(EntityPrivilegePrefix.ViewPrefix + entity.EntityIdentifier))
                        {
                            continue;
                        }

                        // The name is URL-encoded for the query string and HTML-encoded for the
                        // label, so 'Sales Orders' yields entityName=Sales+Orders and the text
                        // 'Manage Sales Orders'. The href is rooted at the site root and is not
                        // resolved through the UrlHelper.
                        virEntityBuilder.AppendFormat("<li><a href=\"/VirtualEntity/GetVirtualEntityDataViews?entityId={0}&entityName={1}\"><span>Manage {2}</span></a></li>", entity.EntityIdentifier, HttpUtility.UrlEncode(entity.EntityName), helper.Encode(entity.EntityName));
                    }
                }

                if (virEntityBuilder.Length > 0)
                {
                    string iconClass = mainnode["iconClass"];
                    sb.AppendFormat("<a class=\"dropdown-toggle\" data-toggle=\"dropdown\" href=\"#\">{1}<span>{0}</span></a>", helper.Encode(mainnode.Title), !string.IsNullOrEmpty(iconClass) ? "<i class=\"" + iconClass + "\"></i>&nbsp;" : string.Empty);
                    sb.AppendFormat("<ul class=\"dropdown-menu second-level {0}\">", selectedMenuItemCssClass);
                    sb.Append(virEntityBuilder);
                    sb.AppendLine("</ul>");
                }
            }
        }
    }
}
