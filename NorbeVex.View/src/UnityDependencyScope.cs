namespace NorbeVex.View
{
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;
    using System.Web.Http.Dependencies;

    /// <summary>
    /// Class UnityDependencyScope.
    /// </summary>
    public class UnityDependencyScope : IDependencyScope
    {
        /// <summary>
        /// The container
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// The resolver
        /// </summary>
        private IDependencyResolver resolver;
        /// <summary>
        /// Initializes a new instance of the <see cref="UnityDependencyScope"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="resolver">The resolver.</param>
        public UnityDependencyScope(IUnityContainer container, IDependencyResolver resolver)
        {
            this.container = container;
            this.resolver = resolver;
        }
        /// <summary>
        /// Retrieves a service from the scope.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <returns>
        /// The retrieved service.
        /// </returns>
        public object GetService(System.Type serviceType)
        {
            // Any exception from the container sends the request to the fallback resolver, not
            // only a missing registration but also a failed construction. Whatever the resolver
            // returns or throws is passed on unchanged.
            try
            {
                return container.Resolve(serviceType);
            }
            catch
            {
                return resolver.GetService(serviceType);
            }
        }

        /// <summary>
        /// Retrieves a collection of services from the scope.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <returns>
        /// The retrieved collection of services.
        /// </returns>
        public IEnumerable<object> GetServices(System.Type serviceType)
        {
            // Only a throw reaches the fallback. An empty result from the container is returned as
            // it is and is not merged with the resolver's services.
            try
            {
                return container.ResolveAll(serviceType);
            }
            catch
            {
                return resolver.GetServices(serviceType);
            }
        }

        /// <summary>
        /// Releases the resources used by the resolver.
        /// </summary>
        public void Dispose()
        {
            // Releases the container; the fallback resolver, which every scope shares, is released
            // only by the root resolver. The fields are then null, so a second Dispose or a later
            // lookup throws NullReferenceException.
            container.Dispose();
            if (this is IDependencyResolver)
            {
                resolver.Dispose();
            }
            resolver = null;
            container = null;
        }
    }
}
