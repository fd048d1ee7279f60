using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// The data, master data, billing and events pages render, in an application host of the site,
    /// with the empty view data an action leaves when its services fail (here every screen's
    /// services end at the licence refusal): a page that compiles can still fail as it runs (a
    /// dynamic ViewBag value that is null, a list the action did not fill).
    /// </summary>
    public class ScreenViewRenderingTests
    {
        [Fact]
        public void Pages_render_without_data()
        {
            string site = ViewCompilationTests.Site();
            // Dashboard runs the revenue actions as child actions, whose controller needs a signed-in
            // tenant; the invoice template is rendered only with an invoice.
            var pages = new[] { "Data", "MasterData", "Billing", "Events" }
                .SelectMany(folder => Directory.GetFiles(Path.Combine(site, "Views", folder), "*.aspx"))
                .Select(file => FolderOf(file) + "/" + Path.GetFileName(file))
                .Where(page => page != "Billing/Dashboard.aspx" && page != "Billing/DownloadInvoiceTemplate.aspx")
                .ToArray();

            string[] failures = ViewCompilationTests.InSiteHost<PageRenderer>(site, renderer => renderer.Render(pages));

            Assert.True(pages.Length > 20, pages.Length + " pages");
            Assert.True(failures.Length == 0, string.Join("\n", failures));
        }

        private static string FolderOf(string file)
        {
            return Path.GetFileName(Path.GetDirectoryName(file));
        }
    }

    /// <summary>Renders pages inside the site's application domain, as their controller's view.</summary>
    public sealed class PageRenderer : InSiteWork
    {
        public string[] Render(string[] pages)
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional });
            return pages.Select(page =>
            {
                var output = new StringWriter();
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest(page, "", output));
                var route = new RouteData(RouteTable.Routes[0], new MvcRouteHandler());
                route.Values["controller"] = page.Split('/')[0];
                route.Values["action"] = Path.GetFileNameWithoutExtension(page);
                var context = new ControllerContext(new HttpContextWrapper(HttpContext.Current), route, new EmptyController());
                var view = new WebFormView(context, "~/Views/" + page);
                try
                {
                    view.Render(new ViewContext(context, view, new ViewDataDictionary(), new TempDataDictionary(), output), output);
                    return output.ToString().Contains("</html>") ? null : page + ": not rendered whole";
                }
                catch (Exception ex)
                {
                    return page + ": " + ex.GetBaseException();
                }
            }).Where(failure => failure != null).ToArray();
        }

        private sealed class EmptyController : Controller
        {
        }
    }
}
