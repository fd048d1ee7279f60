using System;
using System.Reflection;
using System.ComponentModel;
using ProjectManagement.Model;
using ProjectManagement.ServiceProxies;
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

            while (refused is TargetInvocationException)
            {
                refused = refused.InnerException;
            }
            Assert.IsAssignableFrom<LicenseException>(refused);
        }
    }
}
