// Stand-in for Telerik.Web.Mvc's services (DI, IUrlGenerator, localization, client-side object
// writer, grid HTML builder factory): a small registry of the services a grid is built from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using System.Web.Routing;
using Telerik.Web.Mvc.UI;
using Telerik.Web.Mvc.UI.Html;

namespace Telerik.Web.Mvc
{
    public interface IUrlGenerator
    {
        string Generate(RequestContext requestContext, string url);
    }
}

namespace Telerik.Web.Mvc.Infrastructure
{
    public interface ILocalizationService
    {
        string One(string key);
    }

    public interface ILocalizationServiceFactory
    {
        ILocalizationService Create(string resourceName, CultureInfo culture);
    }

    /// <summary>The service registry; Current holds the default services.</summary>
    public class DI
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        static DI()
        {
            Current = new DI();
            Current.Register<IClientSideObjectWriterFactory>(() => new ClientSideObjectWriterFactory());
            Current.Register<IUrlGenerator>(() => new UrlGenerator());
            Current.Register<ILocalizationServiceFactory>(() => new LocalizationServiceFactory());
            Current.Register<IGridHtmlBuilderFactory>(() => new GridHtmlBuilderFactory());
        }

        public static DI Current { get; set; }

        public void Register<TService>(Func<TService> factory) where TService : class
        {
            _factories[typeof(TService)] = factory;
        }

        public TService Resolve<TService>()
        {
            Func<object> factory;
            return _factories.TryGetValue(typeof(TService), out factory) ? (TService)factory() : default(TService);
        }

        private class UrlGenerator : IUrlGenerator
        {
            public string Generate(RequestContext requestContext, string url)
            {
                return UrlHelper.GenerateContentUrl(url, requestContext.HttpContext);
            }
        }

        /// <summary>Texts are the keys themselves: the grid's resource files are not shipped.</summary>
        private class LocalizationServiceFactory : ILocalizationServiceFactory, ILocalizationService
        {
            public ILocalizationService Create(string resourceName, CultureInfo culture)
            {
                return this;
            }

            public string One(string key)
            {
                return key;
            }
        }

        /// <summary>
        /// Empty here, so no client-side script is written; the library's factory makes the writers
        /// for a component's script.
        /// </summary>
        private class ClientSideObjectWriterFactory : IClientSideObjectWriterFactory
        {
        }

        private class GridHtmlBuilderFactory : IGridHtmlBuilderFactory
        {
        }
    }
}

namespace Telerik.Web.Mvc.UI.Html
{
    public interface IGridHtmlBuilderFactory
    {
    }
}
