/*
 * Defines the IGreeter and Greeter resolution targets and tests configuring containers from a
 * unity section. ReadSection wraps the given unity XML in a configuration element that declares
 * the section, writes it to a temp file, opens that file as a mapped exe configuration and returns
 * the section. Each test then configures a fresh UnityContainer from one named container element
 * and checks what it registered.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;
using Xunit;

namespace NorbeVex.Tests.Unity
{
    public interface IGreeter
    {
        string Greet(string name);
    }

    public class Greeter : IGreeter
    {
        public string Greet(string name)
        {
            // A null name throws, which the interception tests use to produce a failing call.
            if (name == null)
                throw new ArgumentNullException("name");
            return "Hello " + name;
        }
    }

    /// <summary>The containers' way in: the unity section read from a config file, a container configured from it.</summary>
    public class UnityConfigurationTests
    {
        internal static UnityConfigurationSection ReadSection(string unityXml)
        {
            // A Guid file name keeps concurrent callers from overwriting each other's file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(path,
                "<configuration><configSections><section name=\"unity\" type=\"Microsoft.Practices.Unity.Configuration.UnityConfigurationSection, Microsoft.Practices.Unity.Configuration\"/></configSections>"
                + unityXml + "</configuration>");
            try
            {
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
                return (UnityConfigurationSection)config.GetSection("unity");
            }
            finally
            {
                // The finally deletes the temp file even when opening or casting the section
                // throws.
                File.Delete(path);
            }
        }

        [Fact]
        public void NamedContainerRegistersTheMappingsOfTheSection()
        {
            var section = ReadSection(
                "<unity><alias alias=\"IGreeter\" type=\"NorbeVex.Tests.Unity.IGreeter, NorbeVex.Tests\"/>"
                + "<namespace name=\"NorbeVex.Tests.Unity\"/><assembly name=\"NorbeVex.Tests\"/>"
                + "<container name=\"Services\"><register type=\"IGreeter\" mapTo=\"Greeter\" name=\"IGreeter\"><lifetime type=\"singleton\"/></register></container></unity>");

            // The containers indexer gives null for a name the section does not define.
            Assert.Null(section.Containers["DataAccess"]);

            var container = new UnityContainer();
            section.Containers["Services"].Configure(container);

            Assert.True(container.IsRegistered(typeof(IGreeter), "IGreeter"));
            // The mapping is only registered under the name "IGreeter", so the default unnamed
            // registration is absent.
            Assert.False(container.IsRegistered(typeof(IGreeter)));
            var greeter = container.Resolve<IGreeter>("IGreeter");
            Assert.Equal("Hello Ann", greeter.Greet("Ann"));
            // The singleton lifetime makes the second resolve return the same instance.
            Assert.Same(greeter, container.Resolve(typeof(IGreeter), "IGreeter"));
        }

        [Fact]
        public void UnknownTypeNameFailsTheConfiguration()
        {
            var section = ReadSection("<unity><container name=\"Services\"><register type=\"NoSuchType\"/></container></unity>");

            // Reading the section succeeds; the unknown type only fails when Configure resolves
            // it.
            Assert.Throws<ConfigurationErrorsException>(() => section.Containers["Services"].Configure(new UnityContainer()));
        }
    }
}
