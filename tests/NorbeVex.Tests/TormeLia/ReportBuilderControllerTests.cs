/*
 * Drives the report screen's PDF export inside an ASP.NET application host of the site folder, so
 * the controller works against the real site. The test passes ReportExporter to
 * ViewCompilationTests.InSiteHost, which creates it in the site's application domain. Export
 * installs a minimal request, builds a one-table report model, calls ExportReportAsPdf and hands
 * back the download name and the file path as strings.
 */
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using NorbeVex.ReportBuilder.Model.ViewModels;
using TormeLia.Controllers;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>The report screen's PDF export (ReportBuilderController), run in the site's host.</summary>
    public class ReportBuilderControllerTests
    {
        [Fact]
        public void A_report_named_with_a_date_exports_under_its_name_in_the_site_folder()
        {
            string site = ViewCompilationTests.Site();
            // file[0] is the download name and file[1] the path on disk; the name contains a space
            // and a slash, so the test checks that characters unfit for a file name are replaced.
            string[] file = ViewCompilationTests.InSiteHost<ReportExporter>(site, exporter => exporter.Export("Sales 1/2024"));
            // Deleted before the assertions so that a failing assertion does not leave the PDF
            // behind in the site folder.
            File.Delete(file[1]);

            // Worked example: "Sales 1/2024" must come out as "Sales_1_2024", with both the space
            // and the slash turned into underscores.
            Assert.StartsWith("Sales_1_2024", file[0]);
            // The file on disk sits directly under the site root and carries the same name as the
            // download.
            Assert.Equal(Path.Combine(site, file[0]), file[1]);
        }
    }

    /// <summary>Exports a report of one table, as the screen posts it (its source fails here, which the PDF tells).</summary>
    public sealed class ReportExporter : InSiteWork
    {
        public string[] Export(string name)
        {
            // A request with an empty page and query is made current before the controller exists;
            // its response text goes to a writer that is never read.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            var controller = new ReportBuilderController();
            // The controller's context wraps that same current HttpContext, so both views of the
            // request agree.
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);
            var model = new ReportViewModel { Name = name };
            // One report object is enough for an export; its source cannot be read here, so the
            // PDF reports that failure instead of showing data.
            model.ReportObjects.Add(new ReportObjectModel { Name = "Orders", SourceId = "orders", TypeId = "A0DFECED-33F3-4DE1-91C4-3203E5EB2194" });
            // The cast expects a file path result; any other result type throws
            // InvalidCastException and fails the test.
            var pdf = (FilePathResult)controller.ExportReportAsPdf(model);
            // Only strings cross back over the application-domain boundary to the test.
            return new[] { pdf.FileDownloadName, pdf.FileName };
        }
    }
}
