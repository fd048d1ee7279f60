namespace NorbeVex.View
{
    using Microsoft.Practices.Unity;
    using System.Web.Http.Dependencies;

    /// <summary>
    /// Class UnityResolver.
    /// </summary>
    public class UnityResolver : UnityDependencyScope, IDependencyResolver
    {
        /// <summary>
        /// The container
        /// </summary>
        private readonly IUnityContainer container;

        /// <summary>
        /// The resolver
        /// </summary>
        private IDependencyResolver resolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityResolver"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="resolver">The resolver.</param>
        public UnityResolver(IUnityContainer container, IDependencyResolver resolver)
            : base(container, resolver)
        {
            // The base class keeps its own private copies. BeginScope reads these fields, so both
            // sets must come from the same arguments.
            this.container = container;
            this.resolver = resolver;
        }

        /// <summary>
        /// Starts a resolution scope.
        /// </summary>
        /// <returns>
        /// The dependency scope.
        /// </returns>
        public IDependencyScope BeginScope()
        {
            // Each scope gets a fresh child container, so its instances end with the scope. Every
            // scope is handed this same fallback resolver.
            return new UnityDependencyScope(container.CreateChildContainer(), resolver);
        }
    }
}
