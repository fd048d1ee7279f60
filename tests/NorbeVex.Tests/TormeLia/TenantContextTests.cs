using System.Collections.Generic;
using System.IO;
using System.Security.Claims;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Tests.ServiceProxies;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>The tenant a screen works for (TenantContext): the one its context cookie names, read in the site's host.</summary>
    public class TenantContextTests
    {
        [Fact]
        public void The_cookie_names_only_a_child_tenant_of_the_users_tenant()
        {
            string[] tenants = ViewCompilationTests.InSiteHost<TenantContextReader>(ViewCompilationTests.Site(), reader => reader.Read());

            Assert.Equal(new[] { "child", "parent" }, tenants);
        }
    }

    /// <summary>Reads, for a user of tenant "parent", the tenant of two screens whose cookie names a child tenant and another tenant.</summary>
    public sealed class TenantContextReader : InSiteWork
    {
        public string[] Read()
        {
            var relations = new RecordingService<ITenantRelationService>();
            relations.Results["GetAllChildTenants"] = new Dictionary<string, TenantDetails> { { "child", new TenantDetails() } };
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", "parent") }));
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            HttpContext.Current.Request.Cookies.Add(new HttpCookie(TenantContext.TenantContextCookieName, "_ReportBuilder~child~Child^_Billing~other~Other"));
            return new[] { TenantContext.GetTenantId("_ReportBuilder"), TenantContext.GetTenantId("_Billing") };
        }
    }
}
