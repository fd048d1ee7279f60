using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Services.Serializers;
using NorbeVex.Library;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>The service locator: a service registered under a name of its own, as the authorization server's serializer is, is resolved by that name.</summary>
    public class ServiceLocatorTests
    {
        [Fact]
        public void AServiceRegisteredOnlyUnderItsOwnNameIsResolvedByThatName()
        {
            var serializer = new JsonStringSerializer();
            ServiceLocator.RegisterInstance(typeof(ISerializer), serializer, "JsonStringSerializer");

            Assert.Same(serializer, ServiceLocator.Resolve<ISerializer>("JsonStringSerializer"));
        }
    }
}
