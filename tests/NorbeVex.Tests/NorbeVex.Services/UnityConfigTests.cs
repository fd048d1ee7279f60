/*
 * Loads the Unity configuration fragment copied to Config/unity.config beside the test assembly,
 * the way a site loads it, through a unity section whose configSource points at the fragment. For
 * every register element in the fragment, the test requires that the mapTo type can be assigned to
 * the contract type. It also requires that named registrations in the Services container are
 * registered under the contract's type name. Finally it checks that IExpressionParserProvider
 * resolves to ExpressionParserProvider.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;
using NorbeVex.Library.Provider;
using NorbeVex.Services.AccessControlManagement;
using Xunit;

namespace NorbeVex.Tests.Services
{
    public class UnityConfigTests
    {
        /// <summary>
        /// This is the fragment the test reads twice: once as configuration through
        /// ProgramContainer, and once as plain XML to list its register elements.
        /// </summary>
        private static readonly string Fragment = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "unity.config");

        /// <summary>
        /// A container of the programs' unity fragment, loaded as the sites load it: a unity section whose
        /// configSource names the fragment.
        /// </summary>
        internal static IUnityContainer ProgramContainer(string name)
        {
            // configSource must be a relative path at or below the configuration file's folder, so
            // each call builds a fresh temporary folder holding a generated site.config and a
            // Config subfolder with a copy of the fragment.
            string folder = Path.Combine(Path.GetTempPath(), "norbevex-unity-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Config"));
            File.Copy(Fragment, Path.Combine(folder, "Config", "unity.config"));
            string site = Path.Combine(folder, "site.config");
            File.WriteAllText(site,
                "<configuration><configSections><section name=\"unity\" type=\"Microsoft.Practices.Unity.Configuration.UnityConfigurationSection, Microsoft.Practices.Unity.Configuration\" /></configSections>" +
                "<unity configSource=\"Config" + Path.DirectorySeparatorChar + "unity.config\" /></configuration>");
            try
            {
                // OpenMappedExeConfiguration reads the generated site.config instead of the test
                // host's own configuration file.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = site };
                var section = (UnityConfigurationSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("unity");
                var container = new UnityContainer();
                // Picks the container element with the given name and applies its registrations to
                // the new container.
                section.Containers[name].Configure(container);
                return container;
            }
            finally
            {
                // The caller uses the returned container after this deletion, so Configure must
                // already have read everything it needs from the files.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheWebApplicationsUnityFragmentMapsEachContractToAnImplementationUnderTheContractsName()
        {
            IUnityContainer container = ProgramContainer("Services");
            foreach (XElement register in XDocument.Load(Fragment).Descendants("register"))
            {
                // Passing true makes a type name that cannot be loaded throw and fail the test,
                // instead of returning null.
                Type contract = Type.GetType((string)register.Attribute("type"), true);
                Type implementation = Type.GetType((string)register.Attribute("mapTo"), true);
                Assert.True(contract.IsAssignableFrom(implementation), implementation + " is no " + contract);
                // The service container looks a contract up under its type name (an unnamed registration is a
                // constructor's dependency; the DataAccess container is the DAL factory's).
                if (register.Attribute("name") != null && (string)register.Parent.Attribute("name") == "Services")
                {
                    Assert.True(container.IsRegistered(contract, contract.Name), contract + " is not registered under " + contract.Name);
                }
            }
            // The provider is resolved under its contract's type name, the same naming rule the
            // loop checks.
            Assert.IsType<ExpressionParserProvider>(container.Resolve<IExpressionParserProvider>(typeof(IExpressionParserProvider).Name));
        }
    }
}
