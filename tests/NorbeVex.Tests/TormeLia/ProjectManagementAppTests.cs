using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Mvc;
using ProjectManagementWeb.Areas.ProjectManagementApp.Controllers;
using ProjectManagementWeb.Controllers;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// The ProjectManagementApp area through the running site: its screens are routed to their
    /// controllers, which send an unsigned user to sign-in; a controller the area lacks is not found.
    /// </summary>
    public class ProjectManagementAppSiteTests : IClassFixture<TormeLiaSite>
    {
        private readonly HttpClient client;

        public ProjectManagementAppSiteTests(TormeLiaSite site)
        {
            client = site.Client;
        }

        [Fact]
        public void Area_screens_ask_for_sign_in_and_an_unknown_one_is_not_found()
        {
            foreach (var screen in new[] { "Project/Index", "ProjectTask/AssignedTaskList", "ProjectDashBoard/ManageDashBoard" })
            {
                var response = client.GetAsync("ProjectManagementApp/" + screen).Result;

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal("/Account/Logon", response.Headers.Location.AbsolutePath);
            }
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("ProjectManagementApp/Nothing/Index").Result.StatusCode);
        }
    }

    /// <summary>
    /// The project screens' and API's answers to a request without an id, given before any service
    /// (and so before the licence check).
    /// </summary>
    public class ProjectManagementControllersTests
    {
        [Fact]
        public void Empty_ids_are_not_found()
        {
            Assert.IsType<HttpNotFoundResult>(new ProjectTaskController().Index(Guid.Empty));

            var notFound = Assert.Throws<HttpResponseException>(() => new ProjectWebAPIController().Get(string.Empty));
            Assert.Equal(HttpStatusCode.NotFound, notFound.Response.StatusCode);
        }
    }
}
