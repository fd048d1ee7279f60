/*
 * Tests registering and resolving services through ServiceLocator, ServiceContainer and the two
 * DAL containers. The service containers are reached per tenant through GetContainer with
 * UserIdentity.TenantID. Registrations are checked under a name, with no name, and with a lifetime
 * manager. A registration on one SingletonDALContainer is shown to be resolvable through another
 * new instance.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using Microsoft.Practices.Unity;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Services.Serializers;
using NorbeVex.Library;
using NorbeVex.Library.Containers;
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
            // The instance is registered only under this name, and Resolve with that name has to
            // return the very same object.
            ServiceLocator.RegisterInstance(typeof(ISerializer), serializer, "JsonStringSerializer");

            Assert.Same(serializer, ServiceLocator.Resolve<ISerializer>("JsonStringSerializer"));
        }

        [Fact]
        public void ATenantWithAContainerOfItsOwnResolvesWhatItRegisters()
        {
            IPrincipal principal = Thread.CurrentPrincipal;
            // Signs in as a fixed tenant with a new user id. The finally block puts back the
            // previous principal, so the other tests keep their own identity.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity("a0000000-0000-0000-0000-000000000016", Guid.NewGuid().ToString(), "admin"), new string[0]);
            try
            {
                var container = new ServiceContainer();
                // A mapping registered on a new ServiceContainer under a name is resolved by that
                // name, and ServiceLocator is then checked in the same way.
                container.RegisterType(typeof(ISerializer), typeof(JsonStringSerializer), "TenantSerializer");
                Assert.IsType<JsonStringSerializer>(container.Resolve<ISerializer>("TenantSerializer"));

                ServiceLocator.RegisterType(typeof(ISerializer), typeof(JsonStringSerializer), "TenantSerializer");
                Assert.IsType<JsonStringSerializer>(ServiceLocator.Resolve<ISerializer>("TenantSerializer"));
            }
            finally
            {
                Thread.CurrentPrincipal = principal;
            }
        }

        [Fact]
        public void AMappingWithNeitherNameNorLifetimeIsRegistered()
        {
            var container = new ServiceContainer();
            // A null name and no lifetime manager still register the mapping, as the tenant's
            // container shows with IsRegistered.
            container.RegisterType(typeof(ISerializer), typeof(JsonStringSerializer), null);
            Assert.True(container.GetContainer(UserIdentity.TenantID).IsRegistered(typeof(ISerializer)));

            var dal = new DALContainer();
            dal.RegisterType<ISerializer, JsonStringSerializer>(null);
            Assert.True(dal.GetContainer(UserIdentity.TenantID).IsRegistered(typeof(ISerializer)));
        }

        [Fact]
        public void AnInstanceWithALifetimeButNoNameIsRegistered()
        {
            var services = new ServiceContainer();
            // A lifetime manager without a name registers the instance, and resolving it gives
            // back that same object.
            services.RegisterInstance(typeof(IFormatProvider), CultureInfo.InvariantCulture, null, new ContainerControlledLifetimeManager());
            Assert.Same(CultureInfo.InvariantCulture, services.GetContainer(UserIdentity.TenantID).Resolve(typeof(IFormatProvider)));

            var dal = new SingletonDALContainer();
            dal.RegisterInstance(typeof(IFormatProvider), CultureInfo.InvariantCulture, null, new ContainerControlledLifetimeManager());
            Assert.Same(CultureInfo.InvariantCulture, dal.Resolve(typeof(IFormatProvider)));
        }

        [Fact]
        public void TheDalContainerResolvesAMappingUnderItsOwnNameOrNoName()
        {
            // Both DAL container kinds are checked through the IDALContainer interface with the
            // same named mapping.
            foreach (IDALContainer container in new IDALContainer[] { new DALContainer(), new SingletonDALContainer() })
            {
                container.RegisterType(typeof(ISerializer), typeof(JsonStringSerializer), "DalSerializer");
                Assert.IsType<JsonStringSerializer>(container.Resolve<ISerializer>("DalSerializer"));
            }

            // Registered with no name on one SingletonDALContainer and resolved through another
            // new one. This passes only because registrations are shared between instances.
            new SingletonDALContainer().RegisterType(typeof(ISerializer), typeof(BinarySerializer));
            Assert.IsType<BinarySerializer>(new SingletonDALContainer().Resolve<ISerializer>());
        }
    }
}
