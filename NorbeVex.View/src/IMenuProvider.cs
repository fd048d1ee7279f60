/*
 * Contract that renders a site map node collection as menu markup, given CSS classes and
 * attributes.
 */
using System.Web;
using System.Web.Mvc;

namespace NorbeVex.View
{
	public interface IMenuProvider
	{
		string Render(HtmlHelper helper, UrlHelper urlHelper, string menuCssClass, string selectedMenuItemCssClass, object menuHtmlAttributes, SiteMapNodeCollection rootNode);
	}
}
