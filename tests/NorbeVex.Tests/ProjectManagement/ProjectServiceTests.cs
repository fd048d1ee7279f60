using System;
using System.Linq;
using System.Data.Entity;
using System.Reflection;
using System.ComponentModel;
using ProjectManagement.Model;
using ProjectManagement.ServiceProxies;
using ProjectManagement.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.ProjectManagement
{
    /// <summary>The project services, as the web application's project screens reach them.</summary>
    public class ProjectServiceTests
    {
        [Fact]
        public void AProjectIsOnlyAddedUnderALicence()
        {
            // The licence manager refuses every licence here, so the service the proxy finds
            // refuses before any project is stored.
            Exception refused = Record.Exception(() => ProjectServiceProxy.AddProject(new Project { ProjectName = "Harbour" }));

            // A service reached through reflection throws TargetInvocationException, possibly
            // nested, so every wrapping level is removed. If nothing was thrown, refused is null
            // and the assertion fails.
            while (refused is TargetInvocationException)
            {
                refused = refused.InnerException;
            }
            Assert.IsAssignableFrom<LicenseException>(refused);
        }

        [Fact]
        public void AProjectIsStoredWithItsTasksThroughTheModelTheDALsLoad()
        {
            Assert.NotNull(NorbeVex.Tests.SqlServer.SqlServerStandIn.ConnectionString);
            Guid tenant = Guid.NewGuid(), user = Guid.NewGuid();
            // A project's tenant is the signed-in user's.
            System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(new NorbeVex.Library.SignalRIdentity(tenant.ToString(), user.ToString(), "anna"), new string[0]);
            var project = new Project { Id = Guid.NewGuid(), TenantId = tenant, ProjectName = "Harbour", StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(30), Project_Status = true, CreatedBy = user, CreatedOn = DateTime.Now, Cost = 1200.5 };
            project.ProjectTasks.Add(new ProjectTask { Id = Guid.NewGuid(), TenantId = tenant, TaskName = "Survey", Estimated_StartDate = DateTime.Today, Estimated_EndDate = DateTime.Today.AddDays(2), Status = true, CreatedBy = user, CreatedOn = DateTime.Now, Estimated_Hours = 16 });
            using (var context = DbContextHelper.GetContext<Project>())
            {
                context.Projects.Add(project);
                context.SaveChanges();
            }

            // A second context makes the read come from the database rather than from the first
            // context's tracked objects.
            using (var context = DbContextHelper.GetContext<Project>())
            {
                // Include loads the tasks eagerly. Single requires exactly one project with this
                // id and exactly one task.
                Project read = context.Projects.Include("ProjectTasks").Single(p => p.Id == project.Id);
                Assert.Equal(1200.5, read.Cost);
                Assert.Equal("Survey", read.ProjectTasks.Single().TaskName);
            }
        }
    }
}
